using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// An item of the game's store catalogue (Resources/IAPCatalogue.txt). Items with a cash price
/// are bought through the platform's billing service; local items (no cash price) are free, paid
/// in coins2 beforehand, or earned through an advert. A bought item gives what it gives to its
/// area: coins, coins2 or fuel.
/// </summary>
[System.Serializable]
public class IAPItem
{
	public enum Areas
	{
		Coins,
		Coins2,
		Petrol,
		// Items offered outside the in-app shop's lists.
		Stunts,
	}

	public enum Items
	{
		Coins,
		Coins2,
		Petrol,
		NoAdverts,
		AllStunts,
		FreePetrol,
		SponsorCoins,
		OfferWall,
		PetrolAdvert,
		WatchVideo,
	}

	public string id;
	public string name;
	public string description;
	// The store's price text; empty for local items.
	public string price;
	// The price in coins2 of a local item, paid through the shop before it is given.
	public int coins2;
	public TDBitmap bitmap;
	public TDBitmap overlay;
	public Vector2 OverlayPos;
	public float OverlayScale = 1.0f;
	public bool local;
	public Items Item;
	public Areas Area;
	public int SortValue;
	public string StampMessage;

	// What one purchase gives, in the units of its area.
	private int gives;

	/// <summary>
	/// The catalogue, one item a line: id|item|area|price|gives|coins2|sort|name|description|stamp
	/// (the stamp a language key or empty). Lines starting with # are comments.
	/// </summary>
	public static List<IAPItem> Catalogue()
	{
		List<IAPItem> items = new List<IAPItem>();
		foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "Resources", "IAPCatalogue.txt")))
		{
			string[] f = line.Split('|');
			if (line.StartsWith("#") || f.Length < 10)
			{
				continue;
			}
			IAPItem item = new IAPItem();
			item.id = f[0];
			item.Item = (Items)Enum.Parse(typeof(Items), f[1]);
			item.Area = (Areas)Enum.Parse(typeof(Areas), f[2]);
			item.price = f[3];
			item.gives = int.Parse(f[4]);
			item.coins2 = int.Parse(f[5]);
			item.SortValue = int.Parse(f[6]);
			item.name = f[7];
			item.description = f[8];
			item.StampMessage = (f[9].Length > 0) ? Language.Get(f[9]) : string.Empty;
			item.local = (item.price.Length == 0);
			items.Add(item);
		}
		return items;
	}

	/// <summary>
	/// Only the no-adverts and all-stunts items are kept once bought; the rest can be bought again.
	/// </summary>
	public bool Consumable
	{
		get { return Item != Items.NoAdverts && Item != Items.AllStunts; }
	}

	public bool Owned
	{
		get { return TDPlayerPrefs.GetInt("IAPOwned_" + id, 0) != 0; }
	}

	/// <summary>
	/// Owned items are not sold again, and advert items only while an advert is there to show.
	/// </summary>
	public bool IsAvailiable()
	{
		if (!Consumable && Owned)
		{
			return false;
		}
		switch (Item)
		{
			case Items.WatchVideo:
			case Items.PetrolAdvert:
			case Items.SponsorCoins:
				return Advertising.Instance.IsV4VCAvailiable(AdvertLocation(Item), false) > 0;
			case Items.OfferWall:
				return Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.OfferWall, Item.ToString());
		}
		return true;
	}

	/// <summary>
	/// The catalogue has no timed offers.
	/// </summary>
	public DateTime OfferEndTime()
	{
		return DateTime.MinValue;
	}

	public static void PreCacheSponsorAdd()
	{
		Advertising.Instance.CacheFullScreen(AdvertLocation(Items.SponsorCoins), false);
	}

	/// <summary>
	/// The advert location the provider configures for an advert item: the shop's video at
	/// EarnCoinsInShop, the sponsor's coins at Show_VideoAndEarnCoins; others by the item's name.
	/// </summary>
	public static string AdvertLocation(Items item)
	{
		switch (item)
		{
			case Items.WatchVideo: return "EarnCoinsInShop";
			case Items.SponsorCoins: return "SBC07A160007F7F6400000014";
		}
		return item.ToString();
	}

	/// <summary>
	/// done(success, message, item). A failed store purchase reports the store's error as text; an
	/// advert not watched or an offer wall opened reports failure with no message.
	/// </summary>
	public void Purchase(Action<bool, string, IAPItem> done)
	{
		switch (Item)
		{
			case Items.WatchVideo:
			case Items.PetrolAdvert:
			case Items.SponsorCoins:
				Advertising.Instance.ShowV4VC(AdvertLocation(Item), false, (userData, ok) => Finish(ok, string.Empty, done), null);
				return;
			case Items.OfferWall:
				Advertising.Instance.Show(Advertising.AdvertTypes.OfferWall, Item.ToString());
				done(false, string.Empty, this);
				return;
		}
		if (local)
		{
			Finish(true, string.Empty, done);
			return;
		}
		Billing.Purchase(id, (paid, error) => Finish(paid, paid ? string.Empty : Language.Get(error), done));
	}

	/// <summary>
	/// The caller hears of the purchase before the item counts as owned, so it can tell a first
	/// purchase from one already made.
	/// </summary>
	private void Finish(bool ok, string message, Action<bool, string, IAPItem> done)
	{
		if (ok && gives > 0)
		{
			if (Area == Areas.Coins)
			{
				FEInfoBar.AwardCoins(gives);
			}
			else if (Area == Areas.Coins2)
			{
				FEInfoBar.AwardCoins2(gives);
			}
			else if (Area == Areas.Petrol)
			{
				FEInfoBar.Instance.AwardPetrol(gives);
			}
		}
		done(ok, message, this);
		if (ok && !Consumable)
		{
			TDPlayerPrefs.SetInt("IAPOwned_" + id, 1);
		}
	}
}
