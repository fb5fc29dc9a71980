using UnityEngine;

/// <summary>
/// A stunt stage in the shop, or a flip when stunt is max. It can be bought once the player's
/// level makes it available; choosing it buys it (the shop's FEShopStunt beside it then opens
/// stunt school).
/// </summary>
public class ShopItemStunt : ShopItem
{
	public TFStunts.Stunts stunt = TFStunts.Stunts.max;
	public int stuntStage = 1;
	public TFBikeRotation.RotationType rotation = TFBikeRotation.RotationType.none;

	public override bool IsUnlocked()
	{
		if (stunt == TFStunts.Stunts.max)
		{
			return TFStunts.IsRotationUnlocked(rotation);
		}
		return TFStunts.IsStuntUnlocked(stunt, stuntStage);
	}

	public override void Unlock()
	{
		if (stunt == TFStunts.Stunts.max)
		{
			TFStunts.UnlockRotation(rotation);
		}
		else
		{
			TDPlayerPrefs.SetInt(TFStunts.GetStuntKey(stunt, stuntStage), 1);
		}
		if (buyAchievement >= 0)
		{
			TFAchievementManager.SetProgress(buyAchievement, 100.0f);
		}
	}

	public override bool IsAvailableToPurchase()
	{
		return stunt == TFStunts.Stunts.max || IsUnlocked() || TFStunts.IsStuntAvailableForPurchase(stunt, stuntStage);
	}

	public override FEQuestion.Characters GetSuggestCharacter()
	{
		return FEQuestion.Characters.Coach;
	}

	private void SelectedInShop()
	{
		if (!IsUnlocked() && FEInfoBar.Instance.CanWeAfford(CurrentCost, "NC") && FEInfoBar.Instance.SpendCoins(CurrentCost))
		{
			Unlock();
		}
	}
}
