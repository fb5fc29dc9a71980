using UnityEngine;

/// <summary>
/// The rider's head. Whatever falls on it is reported by its tag to the listeners of
/// ObjectFallOnHeadEvent.
/// </summary>
public class TFRagdollHead : MonoBehaviour
{
	public delegate void ObjectFallOnHead(string objectTag);

	public static event ObjectFallOnHead ObjectFallOnHeadEvent;

	void OnCollisionEnter(Collision collision)
	{
		if (ObjectFallOnHeadEvent != null)
		{
			ObjectFallOnHeadEvent(collision.gameObject.tag);
		}
	}
}
