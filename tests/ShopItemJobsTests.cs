/*
 * Tests shop item components on their own, without the shop scene. ShopMessages receives the
 * messages the items send by name, and BuildBikes makes a bike manager with two bikes. Purchases
 * go through Unlock and SendMessage as the shop would do them. State that must outlive
 * EngineHost.Reset is checked by building the bikes again. The in-app test shows purchases failing
 * until Billing pays.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Takes the messages a shop item sends the shop, as FEShop would.</summary>
public class ShopMessages : MonoBehaviour
{
	/// <summary>
	/// Records the messages in the order they arrive, so a test can assert the exact sequence.
	/// </summary>
	public readonly List<string> log = new List<string>();
	void SetNextArea(ShopItem area) { log.Add("area " + area.name); }
	void GoToNextArea() { log.Add("go"); }
	void ItemsUpdated(bool changePage) { log.Add("updated"); }
}

public class ShopItemJobsTests : GameTest
{
	/// <summary>The bike manager with bikes 0 and 1, each with an engine of two levels.</summary>
	static void BuildBikes()
	{
		EngineHost.Build(() => {
			Make("Challenges", null, typeof(TFChallengeMgr));
			GameObject bikes = Make("Bikes", null, typeof(TFBikeManager));
			for (int id = 0; id < 2; id++)
			{
				TFBikeDefinition bike = Add<TFBikeDefinition>("Bike" + id, bikes.transform);
				bike.id = id;
				bike.stats = new TFBikeDefinition.BikeStats { power = 10, cost = 1000 };
				TFBikeDefinition.BikePart engine = new TFBikeDefinition.BikePart { id = TFBikeDefinition.BikePart.Parts.Engine };
				// Engine level 1 adds power 2 for 100 coins, and level 2 adds 3 for 250.
				engine.levels = new[] { new TFBikeDefinition.BikeStats { power = 2, cost = 100 }, new TFBikeDefinition.BikeStats { power = 3, cost = 250 } };
				bike.parts = new[] { engine };
			}
		});
		// One frame is stepped after building, before tests query the manager.
		EngineHost.Step();
	}

	[Fact]
	public void BikePartBoughtAndFittedIsSavedPerBikeAndRidden()
	{
		BuildBikes();
		// Bike 0 is expected to be owned without any purchase, though its cost is set to 1000.
		Assert.True(TFBikeManager.Instance.GetBikeByID(0).IsOwned);
		ShopMessages shop = Add<ShopMessages>("Shop");
		ShopItemBike.CreateBikeItems(shop.transform);
		ShopItemBike bike1 = shop.GetComponentsInChildren<ShopItemBike>()[1];
		Assert.Equal(1000, bike1.CurrentCost);

		// Bought as the shop's confirmation does it, then chosen: it is ridden and its parts open.
		bike1.Unlock();
		bike1.SendMessage("SelectedInShop", shop);
		ShopItemBikePart engine = bike1.parts[0];
		// Showing level 2 makes the part offer its second level. UpdateState is needed so
		// CurrentCost reflects it, 250.
		engine.showLevel = 2;
		engine.UpdateState();
		Assert.Equal(250, engine.CurrentCost);
		engine.Unlock();
		engine.SendMessage("SelectedInShop", shop);
		Assert.Equal(new[] { "area Bike1", "go", "updated" }, shop.log);
		Assert.Equal(0, engine.CurrentCost);
		// Power 15 = base 10 + 2 + 3: fitting level 2 also counts level 1's gain.
		Assert.Equal(15f, bike1.definition.fittedStats.power);
		// Bike 0 keeps its own parts, so its power stays 10.
		Assert.Equal(10f, TFBikeManager.Instance.GetBikeByID(0).fittedStats.power);

		EngineHost.Reset();
		BuildBikes();
		TFBikeDefinition ridden = TFBikeManager.Instance.CurrentBike;
		// After the restart the bike last chosen is ridden again, with its fitted engine.
		Assert.Equal(1, ridden.id);
		Assert.Equal(15f, ridden.fittedStats.power);
		Assert.True(TFBikeManager.Instance.GetBikeByID(0).IsOwned);
		AssertNoExceptions();
	}

	[Fact]
	public void InAppItemFromTheUnpaidStoreFailsAndGivesNothing()
	{
		List<IAPItem> catalogue = IAPItem.Catalogue();
		// The non-local coins item is the one sold through the store.
		IAPItem coins = catalogue.Find(i => i.Item == IAPItem.Items.Coins && !i.local);
		IAPItem noAdverts = catalogue.Find(i => i.Item == IAPItem.Items.NoAdverts);
		List<string> results = new List<string>();
		System.Action<bool, string, IAPItem> done = (ok, message, item) => results.Add(item.id + " " + ok + " " + message);

		coins.Purchase(done);
		noAdverts.Purchase(done);
		// Both purchases fail with the store's message, in the order they were made.
		Assert.Equal(new[] { coins.id + " False Purchase cancelled", noAdverts.id + " False Purchase cancelled" }, results);
		Assert.Equal(0, FEInfoBar.GetCoins());
		// A cancelled purchase leaves no adverts still for sale.
		Assert.True(noAdverts.IsAvailiable());

		// Only once the store is made to pay does a purchase give.
		Billing.SetPays(true);
		coins.Purchase(done);
		Assert.True(FEInfoBar.GetCoins() > 0);
		AssertNoExceptions();
	}
}
