/// <summary>
/// Shows a HUD warning for the nearest object tagged "Danger" that lies ahead of "Steve".
/// SetDangerObjectList gathers the tagged objects at Start and on each level reset, and
/// SetDangerObject picks the closest one to the right of Steve, showing its icon or falling back to
/// the exclamation text. Each frame, Update eases the warning's height toward the danger's
/// on-screen height and shows its distance beyond the camera's right edge. The warning is visible
/// only when that distance is between 0 and 100. When the danger comes inside that edge, it is
/// dropped and the next one is chosen.
/// </summary>
public class EndlessDanger : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Smoothed HUD height carried between frames; Update lerps it toward the target height.
	/// </summary>
	private float HUDyPos = 384;
	
	public CCText distanceText;
	public UnityEngine.Transform circle; // moving steve
	public CCText exclamation;
	
	private UnityEngine.Transform dangerObject;
	private UnityEngine.Transform steve;
	public UnityEngine.GameObject[] dangers;
	
	private UnityEngine.Camera cam;
	private UnityEngine.Vector3 camPoint;
	private UnityEngine.Camera HUDCamera; // so we can get the world space coordinates of danger alert
	
	// danger icon
	public TDQStretch dangerIconObj;
	private TDBitmap dangerIcon;
	
	private void 
	Start()
	{
		// Hidden until a danger is chosen and within range.
		transform.localScale = UnityEngine.Vector3.zero;
		steve = UnityEngine.GameObject.Find("Steve").transform;
		cam = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetCurrentGameCamera();
		SetDangerObjectList();
	}
	
	private void 
	Update()
	{
		// The HUD camera is found by name on first need and then cached.
		if (!HUDCamera)
		{
			HUDCamera = UnityEngine.GameObject.Find("GUI_Camera").GetComponent<UnityEngine.Camera>();
		}
		
		if (dangerObject)
		{
			// constant GUI position calc
			UnityEngine.Vector3 dangersScreenPos = cam.WorldToScreenPoint(dangerObject.transform.position);
			// Keeps the marker within the middle 70% of the screen; with a pixelHeight of 1000, y
			// stays in 150..850.
			dangersScreenPos = new UnityEngine.Vector3(dangersScreenPos.x, UnityEngine.Mathf.Clamp(
			                                            dangersScreenPos.y, 
			                                            cam.pixelHeight * 0.15f, 
			                                            cam.pixelHeight * 0.85f),
			                                            dangersScreenPos.z);
			dangersScreenPos = HUDCamera.ScreenToWorldPoint(dangersScreenPos);
			
			// Exponential easing: at 30 fps it closes about 6.7% of the remaining gap each frame.
			HUDyPos = UnityEngine.Mathf.Lerp(HUDyPos, dangersScreenPos.y, UnityEngine.Time.deltaTime * 2f);
			transform.position = new UnityEngine.Vector3(transform.position.x, HUDyPos, transform.position.z);
			
			camPoint = cam.ScreenToWorldPoint(new UnityEngine.Vector3(cam.pixelWidth, transform.position.y, 0));
			// Still at or beyond the right edge of the game camera's view, so the warning stays
			// active.
			if (dangerObject.position.x >= camPoint.x)
			{
				// Both y values are zeroed, so this is the x gap only; "F0" rounds it, turning
				// 42.6 into "43m".
				float dangerDist = UnityEngine.Vector2.Distance( new UnityEngine.Vector2(camPoint.x, 0), new UnityEngine.Vector2(dangerObject.position.x, 0));
				distanceText.Text = dangerDist.ToString("F0") + "m";
				
				if (dangerDist < 100 && dangerDist > 0)
				{
					transform.localScale = UnityEngine.Vector3.one;
				}
				else
				{
					transform.localScale = UnityEngine.Vector3.zero;
				}
			}
			else
			{
				// The danger is now in view, so the old target is dropped before picking the next
				// one.
				dangerObject = null;
				transform.localScale = UnityEngine.Vector3.zero;
				SetDangerObject();
			}
		}
	}
	
	private void 
	OnEnable()
	{
		TFGameMgr.ResetLevelEvent += SetDangerObjectList;
	}
	
	private void 
	OnDisable()
	{
		TFGameMgr.ResetLevelEvent -= SetDangerObjectList;
	}
	
	public void 
	SetDangerObjectList()
	{
		// Refreshed on level reset, which also drops the current target and picks the nearest one
		// ahead.
		dangers = UnityEngine.GameObject.FindGameObjectsWithTag("Danger");
		// Clearing first means dangerObject stays null if nothing lies ahead, and Update then does
		// nothing.
		dangerObject = null;
		SetDangerObject();
	}
	
	public void 
	SetDangerObject()
	{
		if (steve == null || dangers == null)
		{
			return;
		}
		
		UnityEngine.GameObject closestObject = null;
		// Starting at infinity lets the first candidate always win.
		float closestDist = float.PositiveInfinity;
		foreach(UnityEngine.GameObject go in dangers)
		{
			// Only x decides which dangers count as ahead, but the ranking uses full 3D distance
			// from Steve.
			if (steve.position.x < go.transform.position.x) // make sure danger object is to the right
			{
				float curDist = UnityEngine.Vector3.Distance(steve.position, go.transform.position);
				if (curDist < closestDist)
				{
					closestObject = go;
					closestDist = curDist;
				}
			}
		}
		if (closestObject)
		{
			EndlessDangerChild dangerChildObj = closestObject.GetComponent<EndlessDangerChild>();
			if (dangerChildObj)
			{
				dangerIcon = dangerChildObj.GetDangerIcon();
				dangerIconObj.Bitmap = dangerIcon;
				// danger icon
				if (dangerIcon == null)
				{
					exclamation.enabled = true;
				}
				else
				{
					exclamation.enabled = false;
				}

			}
			else // no danger child object script
			{
				UnityEngine.Debug.LogError(closestObject.name + " has no EndlessDangerChild script but is tagged as Danger.");
			}
			// The object becomes the target even without the child script; in that case the icon
			// keeps its previous value.
			dangerObject = closestObject.transform;
		}
	}
}
