using UnityEngine;

public class TFTrigger : MonoBehaviour
{
	TFRider rider;

	// Use this for initialization
	void Start ()
	{
		// Looked up once. If no TFRider exists at this point, this trigger never reports.
		rider = FindObjectOfType (typeof(TFRider)) as TFRider;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// Weights!
		if (name.Equals ("Weight") && transform.parent != null && transform.parent.name.Contains ("Leg Lower"))
			return;

		// Only non-trigger colliders count, and only while the rider is checking. The hit is
		// reported under this object's name.
		if (rider != null && rider.GetCheckingForCollision () && !collider.isTrigger) {

			rider.CollisionTriggered(gameObject.name, collider.gameObject);
		}
	}
}
