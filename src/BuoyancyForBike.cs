/*
 * Floats the rigidbody on a surface that bobs around waterLevel, pushing up only while the body
 * sits below that surface.
 */
using UnityEngine;

public class BuoyancyForBike : MonoBehaviour {
	
	public float waterLevel;
	const float bounceDamp = 0.5f;
	const float bobSpeed = 1f;
	private Vector3 up = new Vector3(0f, 1f, 0f);
	
	void FixedUpdate() {
		float mass = 120;
		
		float objectPositionOffset = Mathf.Cos((Time.time + 50) * bobSpeed);
		objectPositionOffset/= 2;
		// The surface moves between waterLevel - 0.5 and waterLevel + 0.5, so a positive value
		// means the body is below it.
		float forceFactor = waterLevel + objectPositionOffset - transform.position.y;
		if (forceFactor > 0) { 
			
			float upwardForce = -Physics.gravity.y * mass * ((forceFactor - rigidbody.velocity.y) * bounceDamp); 
			rigidbody.AddForce(up * upwardForce); 
		}
	}
}
