using UnityEngine;

/// <summary>
/// One part of a bike in the shop, showing one level of it (showLevel, stepped by the bike
/// description's arrows). A level not owned is bought at its cost; an owned one is fitted.
/// </summary>
public class ShopItemBikePart : ShopItem
{
	public ShopItemBike bikeItem;
	public TFBikeDefinition.BikePart definition;
	public int showLevel;

	/// <summary>
	/// Shows the fitted level again; true when that changed the level shown.
	/// </summary>
	public bool SetDefaultLevel()
	{
		int fitted = definition.FittedLevel(bikeItem.definition);
		bool changed = (showLevel != fitted);
		showLevel = fitted;
		UpdateState();
		return changed;
	}

	/// <summary>
	/// Prices the item at the level shown; the stock level 0 costs nothing.
	/// </summary>
	public void UpdateState()
	{
		coins = (showLevel > 0) ? definition.Cost(showLevel) : 0;
		coins2 = definition.Cost2(showLevel);
	}

	public override bool IsUnlocked()
	{
		return definition.IsLevelOwned(bikeItem.definition, showLevel);
	}

	public override void Unlock()
	{
		definition.Unlock(bikeItem.definition, showLevel);
	}

	/// <summary>
	/// Parts are bought only for a bike that is owned.
	/// </summary>
	public override bool IsAvailableToPurchase()
	{
		return bikeItem.IsUnlocked();
	}

	/// <summary>
	/// What the part sells next is the level above the highest owned one.
	/// </summary>
	protected override int NextCost()
	{
		int next = definition.MaxLevelOwned(bikeItem.definition) + 1;
		return (IsAvailableToPurchase() && next <= definition.levels.Length) ? definition.Cost(next) : 0;
	}

	public override string GetConfirmText()
	{
		return Title + " " + string.Format(Language.Get("PartLevel"), showLevel);
	}

	/// <summary>
	/// Fits the level shown once it is owned; the shop (FEShop) then redraws its pages.
	/// </summary>
	private void SelectedInShop(MonoBehaviour shop)
	{
		if (IsUnlocked())
		{
			definition.Fit(bikeItem.definition, showLevel);
			shop.SendMessage("ItemsUpdated", false);
		}
	}
}
