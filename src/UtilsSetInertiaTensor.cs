using UnityEngine;

public class UtilsSetInertiaTensor : MonoBehaviour {
    public bool set;
    public Vector3 inertiaTensor;
    public Quaternion inertiaTensorRotation;

    // Update is called once per frame
    void Update () {
        // While set, this is reapplied every frame, overriding the tensor the Rigidbody computes
        // itself. A Rigidbody must be attached.
        if (set) {
            rigidbody.inertiaTensor = inertiaTensor;
            rigidbody.inertiaTensorRotation = inertiaTensorRotation;
        }
    }
}
