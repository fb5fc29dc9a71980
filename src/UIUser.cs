using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the pointer (the mouse, or the first finger) into UI messages, each sent with this UIUser.
/// Every frame it casts through Cameras, in list order, against colliders in layerMask; the first
/// hit is what the finger is over. The object touched gets OnPress, then OnRelease if the finger
/// comes up over it, or OnCancel as soon as the finger leaves it. A drag begins when a handler calls
/// StartDrag or the finger moves more than dragThreshold pixels: the pressed object gets OnDrag, and
/// only if a handler sets Dragging does it keep getting OnDragUpdate each frame, then OnDragRelease
/// and OnDrop when the finger lifts, wherever it is. Nothing is sent while UIUpdate is disabled.
/// </summary>
public class UIUser : MonoBehaviour
{
	/// <summary>
	/// What a cast found: the hit (empty when nothing was hit) and the screen position.
	/// </summary>
	public class Details
	{
		public RaycastHit hit;
		public Vector3 position;
	}

	public List<Camera> Cameras = new List<Camera>();
	public LayerMask layerMask;

	const float dragThreshold = 10.0f;

	private GameObject pressed;
	private Camera pressedCamera;
	private Camera overCamera;
	private bool pressing;
	private bool wasDown;
	private bool dragging;
	private bool dragRequested;
	private bool dragTried;
	private Vector3 position;
	private Details pressedDetails = new Details();
	private Details overDetails = new Details();
	private Details hoverDetails = new Details();

	public LayerMask LayerMask { get { return layerMask; } set { layerMask = value; } }

	/// <summary>
	/// The object the current press began on, until it is released or cancelled.
	/// </summary>
	public GameObject Pressed { get { return pressed; } }

	/// <summary>
	/// An OnDrag handler sets this to take the drag; it is cleared by each new press.
	/// </summary>
	public bool Dragging { get { return dragging; } set { dragging = value; } }

	/// <summary>
	/// The hit and position when the press began.
	/// </summary>
	public Details PressedDetails { get { return pressedDetails; } }

	/// <summary>
	/// This frame's cast: what the finger is over now, if anything.
	/// </summary>
	public Details OverDetails { get { return overDetails; } }

	/// <summary>
	/// This frame's position and a hit point that follows the finger during a press: off the pressed
	/// object the point lies on the pressed camera's ray at the pressed hit's distance.
	/// </summary>
	public Details HoverDetails { get { return hoverDetails; } }

	public Vector3 Position { get { return position; } }

	/// <summary>
	/// Asks for the press to become a drag now instead of after the finger has moved.
	/// </summary>
	public void StartDrag()
	{
		dragRequested = true;
	}

	/// <summary>
	/// Whether finger index (or, without touches, the mouse as index 0) is down.
	/// </summary>
	public bool GetPositionValid(int index)
	{
		if (Input.touchCount > 0)
		{
			return index < Input.touchCount && Input.GetTouch(index).phase != TouchPhase.Ended && Input.GetTouch(index).phase != TouchPhase.Canceled;
		}
		return index == 0 && Input.GetMouseButton(0);
	}

	public Vector3 GetPosition(int index)
	{
		if (index < Input.touchCount)
		{
			return Input.GetTouch(index).position;
		}
		return Input.mousePosition;
	}

	void Update()
	{
		bool down = GetPositionValid(0);
		bool downBefore = wasDown;
		wasDown = down;
		position = GetPosition(0);
		// While input is off a press is dropped without messages, and a finger that is still down
		// must lift before it can press again.
		if (UIUpdate.Exists() && !UIUpdate.Instance.enabled)
		{
			pressing = false;
			pressed = null;
			dragging = false;
			return;
		}
		if (!pressing && (!down || downBefore))
		{
			return;
		}
		Cast();
		if (!pressing)
		{
			Press();
		}
		if (!down)
		{
			Release();
		}
		else if (dragging)
		{
			Send("OnDragUpdate");
		}
		else if (pressed != null)
		{
			if (!dragTried && (dragRequested || Vector2.Distance(position, pressedDetails.position) > dragThreshold))
			{
				dragTried = true;
				Send("OnDrag");
			}
			if (!dragging && HitObject(overDetails) != pressed)
			{
				Send("OnCancel");
				pressed = null;
			}
		}
	}

	void Cast()
	{
		overDetails.position = hoverDetails.position = position;
		overDetails.hit = new RaycastHit();
		overCamera = null;
		foreach (Camera cam in Cameras)
		{
			if (cam != null && cam.isActiveAndEnabled && cam.pixelRect.Contains(position)
				&& Physics.Raycast(cam.ScreenPointToRay(position), out overDetails.hit, Mathf.Infinity, layerMask))
			{
				overCamera = cam;
				break;
			}
		}
		hoverDetails.hit = overDetails.hit;
		if (pressed != null && pressedCamera != null && HitObject(overDetails) != pressed)
		{
			hoverDetails.hit = new RaycastHit();
			hoverDetails.hit.distance = pressedDetails.hit.distance;
			hoverDetails.hit.point = pressedCamera.ScreenPointToRay(position).GetPoint(pressedDetails.hit.distance);
		}
	}

	void Press()
	{
		pressing = true;
		pressed = HitObject(overDetails);
		pressedCamera = overCamera;
		pressedDetails.hit = overDetails.hit;
		pressedDetails.position = position;
		dragging = dragRequested = dragTried = false;
		Send("OnPress");
	}

	void Release()
	{
		pressing = false;
		if (dragging)
		{
			Send("OnDragRelease");
			Send("OnDrop");
		}
		else
		{
			Send(HitObject(overDetails) == pressed ? "OnRelease" : "OnCancel");
		}
		pressed = null;
		dragging = false;
	}

	void Send(string message)
	{
		if (pressed != null)
		{
			pressed.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	static GameObject HitObject(Details details)
	{
		return details.hit.collider != null ? details.hit.collider.gameObject : null;
	}
}
