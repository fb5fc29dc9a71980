/*
 * Looks up bike items among this area's direct children, by bike id or by tier; children without a
 * ShopItemBike are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop's area of bikes: its children are the bike items.
/// </summary>
public class ShopItemBikesArea : ShopItem
{
	public ShopItem FindBike(int bikeID)
	{
		// Only direct children are searched, so part items under a bike are never matched.
		foreach (Transform c in transform)
		{
			ShopItemBike bike = c.GetComponent<ShopItemBike>();
			if (bike != null && bike.definition.id == bikeID)
			{
				return bike;
			}
		}
		return null;
	}

	public List<ShopItem> FindTierBikes(int tier)
	{
		List<ShopItem> bikes = new List<ShopItem>();
		foreach (Transform c in transform)
		{
			ShopItemBike bike = c.GetComponent<ShopItemBike>();
			if (bike != null && bike.definition.tier == tier)
			{
				bikes.Add(bike);
			}
		}
		// Bikes come in child order, and the list is empty when none have the tier.
		return bikes;
	}
}
