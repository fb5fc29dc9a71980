using UnityEngine;

public class FEOpenShopButton : MonoBehaviour
{
	public IAPItem.Areas area;	// Area to open the shop in
	
    /// <summary>
    /// Pressed release UI interface.
    /// </summary>
    /// <param name='user'>
    /// User.
    /// </param>
	public void OnRelease(UIUser user)
	{
		// Ignored while the info bar is hidden, a popup is animating, or info bar presses are
		// blocked.
		if (!UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible ||
		    UtilsMonoSceneSingleton<FEPopUp>.Instance.Animating ||
		    !UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress)
		{
			return;
		}
		FEShop.OpenIAPShop(area);
	}
}
