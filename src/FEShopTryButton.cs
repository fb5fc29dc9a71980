using UnityEngine;

/// <summary>
/// Beside the shop: a bike not owned can be tried out on an endless level, ridden with its parts
/// at level 0.
/// </summary>
public class FEShopTryButton : MonoBehaviour
{
	/// <summary>
	/// A trial needs an endless level open to ride it on.
	/// </summary>
	public bool IsTrialAvaiable()
	{
		TFLevelManager levels = TFLevelManager.Instance;
		for (int i = 1; i <= levels.GetNumLevels(1, TFLevelManager.AreaType.endless); ++i)
		{
			if (levels.GetLevel(1, TFLevelManager.AreaType.endless, i).IsUnlocked())
				return true;
		}
		return false;
	}

	public void TryBike(UIUser user)
	{
		TFLevelManager.Instance.GoToEndlessLevelTryBike(GetComponent<FEShop>().currentItem as ShopItemBike, 0.0f, 0.5f);
	}
}
