public class DestroyOnCollision : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject particlesToSpawn; // Object spawned when this is destroyed.
	
	/// <summary>
	/// Zero means not hit yet. The first rigidbody hit stamps the time and later hits are ignored.
	/// </summary>
	public float collideTime; // The time that a rigidbody collides with this object.
	
	private void
	Update()
	{
		// Destroyed on the first frame 0.15 s after the hit. A hit at 10.0 is destroyed at 10.15
		// or later.
		if (UnityEngine.Time.time >= collideTime + 0.15f && collideTime != 0)
		{
			DestroyIce();
		}
	}
	
	private void
	OnCollisionEnter(UnityEngine.Collision collision)
	{
		if (collision.rigidbody && collideTime == 0)
		{
			collideTime = UnityEngine.Time.time;
		}
	}
	
	private void
	DestroyIce()
	{
		if (particlesToSpawn)
		{
			UnityEngine.Object.Instantiate(particlesToSpawn, transform.position, particlesToSpawn.transform.rotation);
		}
		
		UnityEngine.Object.Destroy(gameObject);
	}
}
