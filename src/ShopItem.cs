using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One page of the shop. An item with ShopItem children is an area: the shop lists its children
/// when it is entered. A plain item bought with coins stays owned through a saved pref keyed by
/// uniqueID; an in-app item (item set) is owned as the store says.
/// </summary>
public class ShopItem : MonoBehaviour, IComparable<ShopItem>
{
	public string uniqueID = string.Empty;
	public string Title = string.Empty;
	public string Description = string.Empty;
	public TDBitmap bitmap;
	public TDBitmap overlay;
	public Vector2 overlayPos;
	public float overlayScale = 1.0f;
	public int coins;
	public int coins2;
	// A price in real money, as the store shows it; empty for items bought with coins.
	public string cashCost = string.Empty;
	public bool consumable;
	public bool isGap;
	public bool isPremium;
	public int sortvalue;
	public string stampMessage = string.Empty;
	public DateTime timeLimit = DateTime.MinValue;
	public IAPItem item;
	// The full-screen advert location offered on leaving this area; empty for none.
	public string leaveAdvert = string.Empty;
	// The achievement completed by buying this item, -1 for none.
	public int buyAchievement = -1;
	public string purchaseButtonTextID = "ButtonBuy";
	public string ownedButtonTextID = "ButtonOk";

	public int CompareTo(ShopItem other)
	{
		return sortvalue.CompareTo(other.sortvalue);
	}

	/// <summary>
	/// The coin price still to pay: 0 once the item is owned.
	/// </summary>
	public int CurrentCost
	{
		get { return IsUnlocked() ? 0 : coins; }
	}

	public int CurrentCost2
	{
		get { return IsUnlocked() ? 0 : coins2; }
	}

	public virtual bool IsUnlocked()
	{
		if (consumable)
		{
			return false;
		}
		if (item != null)
		{
			return item.Owned;
		}
		// Items with no price are free, so owned from the start.
		return (coins <= 0 && coins2 <= 0) || TDPlayerPrefs.GetInt("ShopItem_" + uniqueID, 0) != 0;
	}

	/// <summary>
	/// Called once the price has been paid.
	/// </summary>
	public virtual void Unlock()
	{
		if (!consumable)
		{
			TDPlayerPrefs.SetInt("ShopItem_" + uniqueID, 1);
		}
		if (buyAchievement >= 0)
		{
			TFAchievementManager.SetProgress(buyAchievement, 100.0f);
		}
	}

	public virtual bool ShouldBeVisible()
	{
		return true;
	}

	public virtual bool IsAvailableToPurchase()
	{
		return true;
	}

	/// <summary>
	/// A priced item is always confirmed before it is paid for.
	/// </summary>
	public bool RequireConfirmation()
	{
		return true;
	}

	/// <summary>
	/// The shop enters this item as its area; an area has nothing to prepare.
	/// </summary>
	public void EnterArea()
	{
	}

	/// <summary>
	/// The shop leaves this area: the item it showed goes quiet.
	/// </summary>
	public void LeaveArea(ShopItem currentItem)
	{
		if (currentItem != null)
		{
			currentItem.StopItemSound();
		}
	}

	public virtual void PlayItemSound()
	{
	}

	public virtual void StopItemSound()
	{
	}

	/// <summary>
	/// The page the shop lands on when it enters this area: the shop's own choice.
	/// </summary>
	public int FindFirstHighlight(MonoBehaviour shop, int page)
	{
		return page;
	}

	/// <summary>
	/// The coin price of what this item sells next, 0 when it sells nothing now.
	/// </summary>
	protected virtual int NextCost()
	{
		return IsAvailableToPurchase() ? CurrentCost : 0;
	}

	/// <summary>
	/// The children that are shop items and should be visible.
	/// </summary>
	IEnumerable<ShopItem> VisibleChildren()
	{
		foreach (Transform c in transform)
		{
			ShopItem child = c.GetComponent<ShopItem>();
			if (child != null && child.ShouldBeVisible())
			{
				yield return child;
			}
		}
	}

	/// <summary>
	/// The number of things under this item (and, with countThis, the item itself) that the coins
	/// the player holds can buy now.
	/// </summary>
	public int GetNumForBadge(bool countThis)
	{
		int cost = NextCost();
		int count = (countThis && cost > 0 && cost <= FEInfoBar.GetCoins()) ? 1 : 0;
		foreach (ShopItem child in VisibleChildren())
		{
			count += child.GetNumForBadge(true);
		}
		return count;
	}

	/// <summary>
	/// The dearest item in this item's tree that the coins the player holds can buy, or best if
	/// none is dearer.
	/// </summary>
	public ShopItem FindMostExpensiveItemWeCanBuy(ShopItem best)
	{
		int cost = NextCost();
		if (cost > 0 && cost <= FEInfoBar.GetCoins() && (best == null || cost > best.NextCost()))
		{
			best = this;
		}
		foreach (ShopItem child in VisibleChildren())
		{
			best = child.FindMostExpensiveItemWeCanBuy(best);
		}
		return best;
	}

	/// <summary>
	/// The children that are not owned; with onlyAvailable, only those that can be bought now.
	/// </summary>
	public int GetNumItemsNotOwned(bool onlyAvailable)
	{
		int count = 0;
		foreach (ShopItem child in VisibleChildren())
		{
			if (!child.IsUnlocked() && (!onlyAvailable || child.IsAvailableToPurchase()))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The confirm question: {0} what is bought, {1} the coin price and, with both, {2} the coins2
	/// price.
	/// </summary>
	public string GetConfirmMessage(bool bothCurrencies)
	{
		return Language.Get(bothCurrencies ? "ShopConfirmEither" : "ShopConfirm");
	}

	public virtual string GetConfirmText()
	{
		return Title;
	}

	public string SuggestPurchaseString()
	{
		return string.Format(Language.Get("SuggestPurchase"), GetConfirmText());
	}

	public virtual FEQuestion.Characters GetSuggestCharacter()
	{
		return FEQuestion.Characters.Mechanic;
	}
}
