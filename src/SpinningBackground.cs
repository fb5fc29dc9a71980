/*
 * Rotates its transform about z at speed degrees per second, using either unscaled real time or
 * game time. When copyRotation is set, it instead copies the rotation of another spinner tagged
 * CommonBackgroundSpinner, so several backgrounds turn in step.
 */
using System;
using UnityEngine;

public class SpinningBackground : MonoBehaviour
{
    public bool realTime = true;
    public float speed = 3.0f;
    public float timeOffset;
    public bool turnClockwise = true;
    public bool randomiseOffset;
    public bool copyRotation;

    private float lastTime;
    private SpinningBackground spinningBackground;

    void Start()
    {
        if (randomiseOffset)
        {
            // Replaces the inspector value with a random value between 0 and that value.
            timeOffset = UnityEngine.Random.Range(0, timeOffset);
        }
    }

    void OnEnable()
    {
        // Real time keeps the background turning even when Time.timeScale is zero.
        if (realTime)
        {
            lastTime = Time.realtimeSinceStartup;
        }
        else
        {
            lastTime = Time.time;
        }
    }

    void Update()
    {
        // Searches on each frame until a tagged spinner other than this one is found; when several
        // match, the last one found is used.
        if (copyRotation && !spinningBackground)
        {
            GameObject[] commonSpinners = GameObject.FindGameObjectsWithTag("CommonBackgroundSpinner");
            foreach (GameObject commonSpinner in commonSpinners)
            {
                SpinningBackground spinner = commonSpinner.GetComponent<SpinningBackground>();
                if(spinner && spinner!=this)
                {
                    spinningBackground = spinner;
                }
            }
        }

        if (spinningBackground)
        {
            transform.localRotation = spinningBackground.transform.localRotation;
        }
        else
        {
            float currentTime;
            if (realTime)
            {
                currentTime = Time.realtimeSinceStartup + timeOffset;
            }
            else
            {
                currentTime = Time.time + timeOffset;
            }

            // Time elapsed since the previous frame on the chosen clock, so the rotation rate does
            // not depend on frame rate.
            float deltaTime = currentTime - lastTime;
            lastTime = currentTime;

			spinningBackground = null;
						
			if(turnClockwise)
			{
				transform.Rotate(Vector3.back * deltaTime * speed);
			}
			else if(!turnClockwise)
			{
				transform.Rotate(Vector3.forward * deltaTime * speed);
			}
		}
	}
}
