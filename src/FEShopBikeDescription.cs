/*
 * Drives the stat sliders, level text and arrows for bikes and bike parts as the shop's pages
 * scroll. OnSetScrollPos runs on every scroll-position change. It turns the panel on only for the
 * "Bikes" area or an area that is itself a bike. It then blends each slider between the item at
 * the nearest page and its neighbour, and for parts shows the previewed level. The level arrow
 * handlers change a part's showLevel and rerun the same refresh.
 */
using UnityEngine;

public class FEShopBikeDescription : UtilsMonoSceneSingleton<FEShopBikeDescription>
{
	public FEShop shop;
	
	public TFPages pages;
	
	public FEShopBikeSlider[] sliders = new FEShopBikeSlider[4];
	
	public CCText levelText;
	
	public CCText upgradeCost;
	
	public GameObject upgradeContainer;
	public GameObject levelContainer;
	
	public int level;
	public TDQStretch leftArrow;
	public TDQStretch rightArrow;
	
	public Color enabledArrowColor = Color.white;
	public Color disabledArrowColor = Color.gray;
	
	public CCText bikeTierMessage;
	
	public GameObject showAsFitted;
	
	/// <summary>
	/// Remembers the last area refreshed so part levels are reset once on entering an area;
	/// EnsureDefaultItemsSetOnNextOpen nulls it to force that reset.
	/// </summary>
	private ShopItem previousArea;
	
	
	public override void Init()
	{
		pages.setScrollPosEvent += OnSetScrollPos;
	}
	
	public void EnsureDefaultItemsSetOnNextOpen()
	{
		previousArea = null;
	}
	
	private void OnSetScrollPos(TFPages pages, float page)
	{
		if (shop.CurrentArea == null)
		{
			return;
		}
		
		bool setDefaults = false;
		if (previousArea != shop.CurrentArea) {
			previousArea = shop.CurrentArea;
			
			setDefaults = true;
		}
		
		// An area with unique ID "Bikes" lists bikes; any other area that is a bike lists that
		// bike's parts.
		bool showAsBike = (shop.CurrentArea.uniqueID.CompareTo("Bikes") == 0);
		
		ShopItemBike defaultBikeItem = shop.CurrentArea as ShopItemBike;
		bool turnOn = showAsBike || defaultBikeItem != null;
		
		if (gameObject.active != turnOn) {
			gameObject.SetActiveRecursively(turnOn);
		}
		
		if (!turnOn) return;
		
		if (showAsBike)
		{
			UtilsMultiTransform.BroadcastMoveTo("Bikes", false);
			levelContainer.SetActiveRecursively(false);
		}
		else
		{
			UtilsMultiTransform.BroadcastMoveTo("Parts", false);
			levelContainer.SetActiveRecursively(true);
		}
		
		if (bikeTierMessage) {
			bikeTierMessage.Text = string.Empty;
		}
		
		TFBikeDefinition currentBikeDef;
		TFBikeDefinition otherItemBikeDef = null;
		
		TFBikeDefinition.BikePart currentPart = null;
		TFBikeDefinition.BikePart currentPart2 = null;
		
		// The page is fractional while scrolling. For example, page 2.3 rounds to item 2, with
		// item 3 as its neighbour; page 1.7 rounds to 2 and pairs with item 1.
		int currentItemIndex = Mathf.RoundToInt(page);
		ShopItem currentItem = shop.GetItem(currentItemIndex);
		ShopItem currentItem2 = currentItem;
		if (page < currentItemIndex) {
			currentItem2 = shop.GetItem(currentItemIndex-1);
		} else if (page > currentItemIndex) {
			currentItem2 = shop.GetItem(currentItemIndex+1);
		}
		
		ShopItemBikePart partCurrentItem = null;
		ShopItemBikePart partCurrentItem2 = null;
		
		if (showAsBike)
		{
			// In the bike list, the bike compared is the one at the nearest page, which replaces
			// the area cast made above.
			defaultBikeItem = currentItem as ShopItemBike;
			ShopItemBike otherItemBikeItem = currentItem2 as ShopItemBike;
			if (otherItemBikeItem != null) {
				otherItemBikeDef = otherItemBikeItem.definition;
			}
		}
		else
		{
			partCurrentItem = currentItem as ShopItemBikePart;
			if (partCurrentItem != null)
			{
				currentPart = partCurrentItem.definition;
			}
			currentPart2 = currentPart;
			// A neighbour that is not a part falls back to the current part and its level.
			partCurrentItem2 = currentItem2 as ShopItemBikePart ?? partCurrentItem;
			if (partCurrentItem2 != null)
			{
				currentPart2 = partCurrentItem2.definition;
			}
		}
		
		// If the nearest item in the bike list is not a bike, the sliders are left unchanged.
		if (defaultBikeItem == null) return;
		
		currentBikeDef = defaultBikeItem.definition;
		
		if (otherItemBikeDef == null) otherItemBikeDef = currentBikeDef;
		
		TFBikeDefinition.BikeStats delta = null;
		TFBikeDefinition.BikeStats delta2 = null;
		if (currentPart != null) {
			// A delta is the stat change from the part at its previewed showLevel on this bike,
			// added to the fitted stats to give the second slider value.
			delta = currentPart.UpgradeDelta(currentBikeDef, partCurrentItem.showLevel);
		}
		if (currentPart2 != null) {
			delta2 = currentPart2.UpgradeDelta(currentBikeDef, partCurrentItem2.showLevel);
		}
		
		TFBikeDefinition.BikeStats stats1 = currentBikeDef.fittedStats;
		// For parts, both stat sets are this bike's fitted stats, so only the deltas differ
		// between neighbours.
		TFBikeDefinition.BikeStats stats2 = otherItemBikeDef.fittedStats;
		
		// sliders must hold at least NumStats entries, indexed by stat.
		for (int stat = 0; stat < (int)TFBikeDefinition.BikeStats.Stats.NumStats; ++stat)
		{
			TFBikeDefinition.BikeStats.Stats current = (TFBikeDefinition.BikeStats.Stats)stat;
			
			FEShopBikeSlider slider = sliders[stat];
			
			float current1 = stats1.GetStat(current);
			float other1 = stats2.GetStat(current);
				
			float current2 = current1 + (delta != null ? delta.GetStat(current) : 0);
			float other2 = other1 + (delta2 != null ? delta2.GetStat(current) : 0);
			
			// For example, a fraction of 0.3 gives 70% of the nearest item's value and 30% of the
			// neighbour's.
			float fraction = Mathf.Abs(page - currentItemIndex);
			
			slider.CurrentValue = Mathf.Lerp(current1, other1, fraction);
			slider.CurrentValue2 = Mathf.Lerp(current2, other2, fraction);
		}
		
		if (showAsBike) return;
		
		// From here on, the nearest item is treated as a part.
		if (partCurrentItem.showLevel == 0) {
			levelText.Text = Language.Get("PartLevel0");
		}
		else
		{
			levelText.Text = string.Format(Language.Get("PartLevel"), partCurrentItem.showLevel);
		}
		
		// At level 0 and at the highest level selectable for this bike, the arrow is dimmed and
		// its parent's collider is disabled.
		SetArrowVisibility(leftArrow, (partCurrentItem.showLevel > 0));
		
		int maxLevel = currentPart.MaxLevelSelectable(currentBikeDef);
		SetArrowVisibility(rightArrow, (partCurrentItem.showLevel < maxLevel));
		
		// showAsFitted is shown when the previewed level equals the level fitted on the bike.
		bool toShowAsFitted = (partCurrentItem.showLevel == currentPart.FittedLevel(currentBikeDef));
		
		if (showAsFitted.active != toShowAsFitted) {
			showAsFitted.SetActiveRecursively(toShowAsFitted);
		}
		
		// On the first refresh for an area, each part is given its default level, and pages are
		// rebuilt only if any part reports a change.
		if (setDefaults)
		{
			// When we first move to the parts page, reset the selection to the currently selected level
			
			bool changed = false;
			
			for (int i = 0; i < pages.numPages; ++i)
			{
				ShopItemBikePart bikePart = shop.GetItem(i) as ShopItemBikePart;
				if (bikePart != null)
				{
					changed |= bikePart.SetDefaultLevel();
				}
			}
			
			if (changed) {
				pages.ResetPages();
			}
		}
	}
	
	private void SetArrowVisibility(TDQStretch arrow, bool visible)
	{
		arrow.transform.parent.gameObject.GetComponent<BoxCollider>().enabled = visible;
		if (visible) {
			arrow.Color = enabledArrowColor;
		}
		else
		{
			arrow.Color = disabledArrowColor;
		}
	}
	
	public void OnLevelUp()
	{
		ChangeLevel(1);
	}
	public void OnLevelDown()
	{
		ChangeLevel(-1);
	}
	
	/// <summary>
	/// Clamps the nearest part's previewed level to the range 0 to MaxLevelSelectable; for example,
	/// level 3 with a maximum of 3 stays 3 on level up. It then refreshes at the current page and
	/// tells the shop its items changed.
	/// </summary>
	private void ChangeLevel(int dir)
	{
		float page = pages.curPage;
		
		int currentItemIndex = Mathf.RoundToInt(page);
		ShopItem currentItem = shop.GetItem(currentItemIndex);

		ShopItemBikePart partCurrentItem = currentItem as ShopItemBikePart;
		
		int newLvl = partCurrentItem.showLevel + dir;
		newLvl = System.Math.Max(0, newLvl);
		
		ShopItemBike defaultBikeItem = shop.CurrentArea as ShopItemBike;
		newLvl = System.Math.Min(partCurrentItem.definition.MaxLevelSelectable(defaultBikeItem.definition), newLvl);
		
		partCurrentItem.showLevel = newLvl;
		
		partCurrentItem.UpdateState();
		
		OnSetScrollPos(pages, page);
		
		shop.ItemsUpdated(false);
	}
}
