/*
 * Relays touch events to the linked TFThrottle, calling AllowDrag before OnPress and OnDrag
 * because both return early unless dragging was allowed.
 */
using UnityEngine;

public class TFThrottleStart : MonoBehaviour
{
	public TFThrottle throttle;
	
	public void OnPress(UIUser user)
	{
		Vector3 clickPoint = transform.InverseTransformPoint(user.PressedDetails.hit.point);
		throttle.AllowDrag();
		throttle.OnPress(user);
	}
	
	public void OnDrag(UIUser user)
	{
		throttle.AllowDrag();
		throttle.OnDrag(user);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		throttle.OnDragUpdate(user);
	}
	
	public void OnDrop(UIUser user) {
		throttle.OnDrop(user);
	}
}
