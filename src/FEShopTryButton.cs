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
		TFLevelArea endless = TFLevelManager.Instance.GetArea(1, TFLevelManager.AreaType.endless);
		return endless != null && endless.GetLastUnlockedLevel() != null;
	}

	public void TryBike(UIUser user)
	{
		TFLevelManager.Instance.GoToEndlessLevelTryBike(GetComponent<FEShop>().currentItem as ShopItemBike, 0.0f, 0.5f);
	}
}
