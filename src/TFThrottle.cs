using UnityEngine;

/// <summary>
/// Rotates a grip as the user drags downward and turns the drag distance into a throttle value. The
/// grip springs back once no drag is held.
/// </summary>
public class TFThrottle : MonoBehaviour
{
	public Camera cam;
	float throttle;
	float totalRotation;
	bool bDragging;
	bool bWaitingForRelease;
	float startDragPoint;
	bool allowDrag;
	public Transform grip;
	public TFThrottleStart throttleStart;
	float dragScale;

	// Use this for initialization
	void Start ()
	{	
		if (cam == null) {
			cam = UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<Camera>();
		}
		throttle = 0.0f;
		totalRotation = 0.0f;
		bDragging = false;
		bWaitingForRelease = false;
		allowDrag = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Each frame this removes totalRotation × deltaTime × 10, capped at what is left. At 60
		// fps that is about a sixth per frame, so the grip eases back and never overshoots.
		if (bDragging == false || bWaitingForRelease == true) {
			if (totalRotation > 0.0f) {
				float newRot = totalRotation * (Time.deltaTime * 10.0f);
				if (newRot > totalRotation) {
					newRot = totalRotation;
				}
				totalRotation -= newRot;
				grip.localRotation = grip.localRotation * Quaternion.Euler(-newRot, 0.0f, 0.0f);
			}
		}
		
	}
	
	public void OnPress(UIUser user) {
		if (allowDrag == false) {
			return;
		}
		
		if (!bDragging) {
			user.StartDrag();
		}
	}
	
	public void OnDrag(UIUser user)
	{
		if (allowDrag == false) {
			return;
		}
		user.Dragging = true;
		bDragging = true;
		
		startDragPoint = user.PressedDetails.hit.point.y;
		
		Vector3 viewportOrigin = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));	// Magic bottom left
		float range = startDragPoint - viewportOrigin.y;
		range = range * 0.8f;	// The range you can pull the throttle
		// Example: a press at y = 2 with the screen bottom at y = -3 gives range 4 and dragScale
		// 0.25, so pulling down 4 units gives throttle 1.
		dragScale = (1.0f / range);
	}
	
	public void OnDragUpdate(UIUser user)
	{
		if (allowDrag == false) {
			return;
		}
		
		if (grip != null && !bWaitingForRelease) {
			float dragChange = startDragPoint - user.HoverDetails.hit.point.y;
			throttle = dragChange * dragScale;
			
			// Throttle is clamped at zero only, so pulling past the range gives values above 1.
			if (throttle < 0.0f) {
				throttle = 0.0f;
			}
			
			// The grip turns 30 degrees per world unit pulled down and, like the throttle, stays at
			// rest when pushed up.
			dragChange = Mathf.Max(0.0f, dragChange) * 30.0f;
			
			// Taken from the turn applied so far, as the grip's euler angles read back wrapped.
			float changeInRotation = dragChange - totalRotation;
			
			// Accumulated so that Update can unwind exactly the rotation the drag applied.
			totalRotation += changeInRotation;
			
			grip.localRotation = grip.localRotation * Quaternion.Euler(changeInRotation, 0.0f, 0.0f);
		}
	}
	
	public void OnDrop(UIUser user) {
		bDragging = false;
		bWaitingForRelease = false;
		// Clearing allowDrag means the next drag must begin through TFThrottleStart again.
		allowDrag = false;
	}
	
	public bool IsDragging() {
		return bDragging;
	}
	
	public float GetThrottle() {
		return throttle;
	}
	
	public void SetThrottle(float newThrottle) {
		throttle = newThrottle;
	}
	
	public void Reset() {
		bDragging = false;
		bWaitingForRelease = false;
		throttle = 0.0f;
		// The grip goes straight back to rest.
		if (totalRotation > 0.0f) {
			grip.localRotation = grip.localRotation * Quaternion.Euler(-totalRotation, 0.0f, 0.0f);
		}
		totalRotation = 0.0f;
		allowDrag = false;
	}
	
	public void AllowDrag() {
		allowDrag = true;
	}
}
