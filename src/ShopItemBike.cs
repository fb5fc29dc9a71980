using UnityEngine;

/// <summary>
/// A bike in the shop, made from the bike manager's bikes. It is also the area of its parts.
/// Choosing an owned bike rides it and opens its parts.
/// </summary>
public class ShopItemBike : ShopItem
{
	public TFBikeDefinition definition;
	public ShopItemBikePart[] parts;

	private AudioObject sound;

	/// <summary>
	/// Makes an item under parent for each bike, with an item under it for each part; once.
	/// </summary>
	public static void CreateBikeItems(Transform parent)
	{
		if (parent.GetComponentsInChildren<ShopItemBike>(true).Length > 0)
		{
			return;
		}
		foreach (TFBikeDefinition bike in TFBikeManager.Instance.allBikes)
		{
			GameObject go = new GameObject("Bike" + bike.id, typeof(ShopItemBike));
			go.transform.parent = parent;
			ShopItemBike item = go.GetComponent<ShopItemBike>();
			item.definition = bike;
			item.uniqueID = go.name;
			item.Title = bike.Name;
			item.bitmap = bike.shopIcon;
			item.sortvalue = bike.sortValue;
			item.coins = bike.stats.cost;
			item.coins2 = bike.stats.cost2;
			item.ownedButtonTextID = "ButtonSelect";

			item.parts = new ShopItemBikePart[bike.parts.Length];
			for (int i = 0; i < bike.parts.Length; i++)
			{
				GameObject partGo = new GameObject(go.name + "P" + (int)bike.parts[i].id, typeof(ShopItemBikePart));
				partGo.transform.parent = go.transform;
				ShopItemBikePart part = partGo.GetComponent<ShopItemBikePart>();
				part.bikeItem = item;
				part.definition = bike.parts[i];
				part.uniqueID = partGo.name;
				part.Title = Language.Get("Part_" + bike.parts[i].id);
				part.bitmap = bike.parts[i].bitmap;
				part.sortvalue = bike.parts[i].sort;
				part.ownedButtonTextID = "ButtonFit";
				part.SetDefaultLevel();
				item.parts[i] = part;
			}
		}
	}

	public override bool IsUnlocked()
	{
		return definition.IsOwned;
	}

	public override void Unlock()
	{
		definition.IsOwned = true;
	}

	public override bool ShouldBeVisible()
	{
		return definition.availableInShop || definition.IsOwned;
	}

	public override void PlayItemSound()
	{
		sound = TFSoundMgr.Instance.PlayFESound(definition.GetEngineSound());
	}

	public override void StopItemSound()
	{
		if (sound)
		{
			sound.Stop();
		}
		sound = null;
	}

	/// <summary>
	/// The shop (FEShop) is told through messages to move into this bike's parts.
	/// </summary>
	private void SelectedInShop(MonoBehaviour shop)
	{
		if (IsUnlocked())
		{
			TFBikeManager.Instance.CurrentBike = definition;
			shop.SendMessage("SetNextArea", this);
			shop.SendMessage("GoToNextArea");
		}
	}
}
