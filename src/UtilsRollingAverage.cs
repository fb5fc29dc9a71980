using UnityEngine;

public class UtilsRollingAverage {
    /// <summary>
    /// This is a circular buffer of numSamples values. total sums only the samples older than the
    /// newest ignoreLast, and Average divides by numSamples - ignoreLast, so ignoreLast must be
    /// less than numSamples.
    /// </summary>
    public class RAFloat 
    {
        // numSamples = number of samples to take in Average
        // ignoreLast = any sample in the last n won't be included. This allows me to get 
        //              samples from the input while waiting for the frame of the animation
        //              I am interested in getting to be available to me to read
        public RAFloat(int numSamples, int ignoreLast) {
            this.ignoreLast = ignoreLast;
            samples = new float[numSamples];
            index   = 0;
        }

        // number of samples in in the list, not the number in the average
        // because last few samples are not used in the average
        public int Count {
            get { return samples.Length; }
        }

        public void Start(float v) {
            for (int i = 0; i < samples.Length; ++i) {
                samples[i] = v;
            }
            total = v * (samples.Length - ignoreLast);
        }

        public float Average {
            get {
                return total / (samples.Length - ignoreLast);
            }
        }


        /// <summary>
        /// index always points at the oldest slot. It is subtracted from total, and the slot
        /// ignoreLast behind the new one leaves the ignored window and is added. E.g. with n=5,
        /// ignoreLast=2 and index=1, avgIndex=-1+5=4.
        /// </summary>
        public void Add(float v) {
            total -= samples[index];
            samples[index] = v;
            int avgIndex = index - ignoreLast;
            if (avgIndex < 0) {
                avgIndex += samples.Length;
            }
            total += samples[avgIndex];
            ++index;
            if (index >= samples.Length) {
                index = 0;
            }
        }
    
        private int ignoreLast;
        private float [] samples;
        private float total;
        private int index;
    }

    /// <summary>
    /// This is the same buffer as RAFloat, for Vector3 values; the same ignoreLast &lt; numSamples
    /// rule applies.
    /// </summary>
    public class RAVector3
    {
        // numSamples = number of samples to take in Average
        // ignoreLast = any sample in the last n won't be included. This allows me to get 
        //              samples from the input while waiting for the frame of the animation
        //              I am interested in getting to be available to me to read
        public RAVector3(int numSamples, int ignoreLast) {
            this.ignoreLast = ignoreLast;
            samples = new Vector3[numSamples];
            index   = 0;
        }

        public void Start(Vector3 v) {
            for (int i = 0; i < samples.Length; ++i) {
                samples[i] = v;
            }
            total = v * (samples.Length - ignoreLast);
        }

        public Vector3 Average {
            get {
                return total / (samples.Length - ignoreLast);
            }
        }


        public void Add(Vector3 v) {
            total -= samples[index];
            samples[index] = v;
            // This wraps like RAFloat: with n=4, ignoreLast=1 and index=0, avgIndex=3.
            int avgIndex = index - ignoreLast;
            if (avgIndex < 0) {
                avgIndex += samples.Length;
            }
            total += samples[avgIndex];
            ++index;
            if (index >= samples.Length) {
                index = 0;
            }
        }

        private int ignoreLast;
        private Vector3[] samples;
        private Vector3 total;
        private int index;
    }
}
