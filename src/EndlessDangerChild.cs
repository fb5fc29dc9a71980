/// <summary>
/// Holds the icon that a Danger-tagged object shows in the HUD warning. GetDangerIcon returns it,
/// or null when unset, and EndlessDanger shows the exclamation in that case.
/// </summary>
public class EndlessDangerChild : UnityEngine.MonoBehaviour
{
	public TDBitmap dangerIcon;
	
	private void 
	Start()
	{
	}
	
	public TDBitmap 
	GetDangerIcon()
	{
		if (dangerIcon != null)
		{
			return dangerIcon;
		}
		return null;
	}
}
