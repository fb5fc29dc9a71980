/*
 * Makes a pigeon take off when any trigger is entered. It disables its collider so this happens
 * once, then accelerates right and upward, replaying Flying whenever no animation is playing,
 * until Reset returns it to idle.
 */
using UnityEngine;

public class PigeonScript : MonoBehaviour
{
	bool startled;
	float speed = 1.0f;

	void Start ()
	{

	}
	
	void Update ()
	{
		if(startled)
		{
			speed = Mathf.Lerp(speed, 20.0f, Time.deltaTime * 5.0f);
			
			transform.Translate(Vector3.right * (Time.deltaTime * speed));
			transform.Translate(Vector3.up * (Time.deltaTime * speed/5.0f));
			
			if(!animation.isPlaying)
			{
				animation.Play ("Flying");
			}
		}
	}
	
	void OnTriggerEnter ()
	{
		startled = true;
		
		animation.Play ("Takeoff");
		collider.enabled = false;
	}
	
	public void Reset ()
	{
		startled = false;
		
		animation.Play ("Idle");
		collider.enabled = true;
	}
}
