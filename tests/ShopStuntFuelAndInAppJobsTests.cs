/*
 * Tests the stunt shop, the in-app shop, fuel and the purchase nag on top of
 * ShopJobsTests.ShopScenes. Scenes adds a loading screen, the game, a fuel button and an in-app
 * shop scene. The in-app shop is laid out in pixels, scaled by 1/64 as the Shop scene is. Taps are
 * screen pixels, and the assertions place world (0, 0) at (480, 320) with 64 pixels per unit and y
 * upward. For example, the fuel button at world (-3, 3) is tapped at (480 - 192, 320 + 192) =
 * (288, 512).
 */
using UnityEngine;
using Xunit;

public class ShopStuntFuelAndInAppJobsTests : GameTest
{
	/// <summary>
	/// Returns the text of the first object found with this name, and fails if none is active.
	/// </summary>
	static CCText Text(string name) { return GameObject.Find(name).GetComponent<CCText>(); }

	/// <summary>A stunt for sale in the shop's stunts area, its stunt school at series 1's freestyle level 1.</summary>
	static void Stunt(FEShop shop, string title, TFStunts.Stunts stunt, int coins, int sort)
	{
		GameObject go = Make(title, shop.stuntsArea.transform, typeof(ShopItemStunt), typeof(FEShopStunt));
		ShopItemStunt item = go.GetComponent<ShopItemStunt>();
		item.Title = title;
		item.stunt = stunt;
		item.coins = coins;
		// Sort values order the stunts' cards from left to right.
		item.sortvalue = sort;
		go.GetComponent<FEShopStunt>().area = TFLevelManager.AreaType.freestyle;
	}

	/// <summary>
	/// The shop's scenes with the loading screen, the game and the in-app shop, a pop-up in the
	/// always-loaded scenes: its intro and status texts, its OK button at (0, -3), three cards 300
	/// pixels apart and the fuel button (an open-shop button on the info bar at (-3, 3)).
	/// </summary>
	static void Scenes(System.Action<FEShop> addToShop = null)
	{
		ShopJobsTests.ShopScenes(addToShop);
		// Loaded by the start's scene loader, not opened alone as in the editor.
		UtilsLoadScene.AddLoadedScene("ShopIAP");
		UtilsLoadScene.AddLoadedScene("Shop");
		// Loads the registered Shop scene alongside the objects already built.
		Application.LoadLevelAdditive("Shop");
		EngineHost.Build(() => {
			Make("Loading", null, typeof(FELoadingScreen), typeof(UtilsScene)).GetComponent<UtilsScene>().startDisabled = true;
			Make("Game", null, typeof(TFGameMgr));
			// At world (-3, 3), which is tapped at (288, 512).
			ShopJobsTests.Button("FuelButton", null, -3f, 3f, 1f).AddComponent<FEOpenShopButton>().area = IAPItem.Areas.Petrol;
			GameObject root = Make("ShopIAP", null, typeof(FEShop), typeof(UtilsScene));
			root.GetComponent<UtilsScene>().startDisabled = true;
			FEShop shop = root.GetComponent<FEShop>();
			// Marks this shop as the in-app one. The tests expect it to show its intro, status and
			// OK button rather than a title.
			shop.IAP = true;
			shop.items = new System.Collections.Generic.List<ShopItem>();
			shop.introText = Text("Intro", root.transform);
			shop.buyText = Text("IAPBuyText", root.transform);
			shop.hideIfDisplayingStatus = Make("List", root.transform);
			shop.statusMessage = Text("Status", root.transform);
			// -192 pixels is -3 world units after the 1/64 scale, tapped at (480, 128).
			shop.okButton = ShopJobsTests.Button("Ok", root.transform, 0f, -192f, 64f);
			shop.okButton.AddComponent<FEShopOkButton>().shop = shop;
			shop.pages = Add<TFPages>("Pages", shop.hideIfDisplayingStatus.transform);
			shop.pages.userData = root;
			for (int i = 0; i < 3; i++)
			{
				FEShopItemButton card = ShopJobsTests.Button("IAPCard" + i, shop.pages.transform, 300f * i, 0f, 200f).AddComponent<FEShopItemButton>();
				card.title = Text("CardTitle", card.transform);
				card.cost = Text("CardCost", card.transform);
				card.cost2 = Text("CardCost2", card.transform);
				card.quad = Add<TDQStretch>("CardPicture", card.transform);
			}
			root.transform.localScale = Vector3.one / 64f;
		});
		EngineHost.Step();
	}

	[Fact]
	public void StuntIsBoughtUnlockedAndItsStuntSchoolEntered()
	{
		Scenes(shop => Stunt(shop, "No Hander", TFStunts.Stunts.NoHander, 200, 0));
		((TFLevelDefinition)Resources.FindObjectsOfTypeAll(typeof(TFLevelDefinition))[0]).levelScene = "StuntSchool";
		EngineHost.RegisterScene("StuntSchool", () => Make("StuntSchoolTrack", null, typeof(UtilsDestroyOnLevelChange)));
		TDPlayerPrefs.SetInt("Stunt_PlayerLevel", 2);
		// The stunt costs 200, so 100 coins are left after buying it.
		FEInfoBar.AwardCoins(300);
		ShopJobsTests.EnterShop();
		// Stunts is the centred card on the landing page, so this tap enters the stunts area.
		Tap(480f, 320f);
		Assert.Equal("[No Hander]", ShopJobsTests.Cards());
		// Tapping the centred stunt buys it, unlocks it and sends the player through the loading
		// screen to its stunt school.
		Tap(480f, 320f);
		Assert.Equal("100", FEInfoBar.Instance.coinsText.Text);
		Assert.True(TFStunts.IsStuntUnlocked(TFStunts.Stunts.NoHander, 1));
		Assert.Equal("Loading", Current());
		Assert.Equal(FELoadingScreen.Loaders.StuntSchool, FELoadingScreen.Instance.loader);
		Assert.True(GameObject.Find("StuntSchoolTrack"));
		AssertNoExceptions();
	}

	[Fact]
	public void InAppShopNeedsTheInternetListsItsItemsTheUnpaidStoreCancelsAndAVideoPays()
	{
		Scenes();
		PhiGame.Init();
		// Without a network, opening the in-app shop only asks a question.
		EngineHost.Reachability = NetworkReachability.NotReachable;
		FEShop.OpenIAPShop(IAPItem.Areas.Coins);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Language.Get("IAPRequiresInternet"), Text("QuestionText").Text);
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// The question's centre button sits at the screen centre. With the network back, tapping
		// it opens the shop.
		Tap(480f, 320f);
		Assert.Equal("ShopIAP", Current());
		Assert.Equal("Get more coins", Text("Intro").Text);
		Assert.Equal("Pile of coins [Bag of coins] Sack of coins", ShopJobsTests.Cards());
		// The unpaid store cancels the centred bag of coins, and the status replaces the list.
		Tap(480f, 320f);
		Assert.Equal("Purchase cancelled", Text("Status").Text);
		Assert.Equal("0", FEInfoBar.Instance.coinsText.Text);
		// Back at the list, two cards left is the shop's video: watching it pays the catalogue's 100 coins.
		Tap(480f, 128f);
		// Each tap at 180 = 480 - 300 pixels brings the card on the left to the centre.
		Tap(180f, 320f);
		Tap(180f, 320f);
		Assert.Equal("No adverts [Free coins] Pile of coins", ShopJobsTests.Cards());
		Tap(480f, 320f);
		Assert.Equal("Purchase complete", Text("Status").Text);
		Assert.Equal("100", FEInfoBar.Instance.coinsText.Text);
		AssertNoExceptions();
	}

	[Fact]
	public void FuelButtonOpensTheInAppShopOnFuel()
	{
		Scenes();
		// (288, 512) is the fuel button's world (-3, 3) at 64 pixels per unit from the centre.
		Tap(288f, 512f);
		Assert.Equal("ShopIAP", Current());
		Assert.Equal("Fill up your fuel", Text("Intro").Text);
		Assert.Equal("[Full tank] Free fuel", ShopJobsTests.Cards());
		AssertNoExceptions();
	}

	[Fact]
	public void OutOfFuelPopUpShowsItsAdvertSellsTheFuelAndCloses()
	{
		Scenes();
		FEOutOfFuel outOfFuel = null;
		EngineHost.Build(() => {
			outOfFuel = Add<FEOutOfFuel>("OutOfFuel");
			outOfFuel.popupHeight = 500f;
			outOfFuel.visibility = Make("OutOfFuelContents", outOfFuel.transform);
			outOfFuel.advert = Add<FEIAPAdvert>("Advert", outOfFuel.visibility.transform);
			outOfFuel.advert.title = Text("AdvertTitle", outOfFuel.advert.transform);
			outOfFuel.advert.description = Text("AdvertText", outOfFuel.advert.transform);
			outOfFuel.advert.buyButton = ShopJobsTests.Button("Buy", outOfFuel.advert.transform, 0f, -2f, 1f, outOfFuel.gameObject, "OnButton");
		});
		FEInfoBar.Instance.EmptyTanks();
		FEInfoBar.AwardCoins2(2);
		// Hidden first, so the assertion below shows that Show brings the info bar back.
		FEInfoBar.Instance.Visible = false;
		Assert.True(outOfFuel.Show());
		EngineHost.StepSeconds(1f);
		Assert.Equal("Full tank", Text("AdvertTitle").Text);
		// The price is 2 cash, the same 2 awarded above.
		Assert.Equal("Fill up for 2 cash", Text("AdvertText").Text);
		Assert.True(FEInfoBar.Instance.Visible);
		// The buy button sits at world (0, -2), which is (480, 320 - 128) on screen.
		Tap(480f, 192f);
		// Buying fills the tank to 5 and spends both cash, then the pop-up and the info bar hide.
		Assert.Equal(5, TDPlayerPrefs.GetInt("Petrol", 0));
		Assert.Equal(0, FEInfoBar.GetCoins2());
		Assert.False(outOfFuel.visibility.activeSelf || FEInfoBar.Instance.Visible);
		EngineHost.Reachability = NetworkReachability.NotReachable;
		IAPItems.Instance.RetryFetch();
		outOfFuel.advert.area = IAPItem.Areas.Coins2;
		// With no network and the advert moved to Coins2, Show returns false and shows nothing.
		Assert.False(outOfFuel.Show());
		Assert.False(outOfFuel.visibility.activeSelf || FEInfoBar.Instance.Visible);
		AssertNoExceptions();
	}

	[Fact]
	public void PurchaseNagOpensTheShopOnTheDearestStuntTheCoinsBuy()
	{
		Scenes(shop => {
			Stunt(shop, "No Hander", TFStunts.Stunts.NoHander, 200, 0);
			Stunt(shop, "No Footer", TFStunts.Stunts.NoFooter, 250, 1);
		});
		TDPlayerPrefs.SetInt("Stunt_PlayerLevel", 3);
		// 210 coins buy No Hander (200) but not No Footer (250).
		FEInfoBar.AwardCoins(210);
		// Called after each jump: quiet while no dearer item comes within reach, then it nags.
		for (int i = 0; i < 12; i++) Assert.False(FEShop.ConsiderPurchasePrompt());
		FEInfoBar.AwardCoins(50);
		// The extra 50 make 260, enough for No Footer, so the nag fires and names it.
		Assert.True(FEShop.ConsiderPurchasePrompt());
		EngineHost.StepSeconds(1f);
		Assert.Equal("You can afford No Footer now! Take a look?", Text("QuestionText").Text);
		// Yes opens the shop in the stunts area with the named stunt centred.
		Tap(480f, 320f);
		Assert.Equal("Shop", Current());
		Assert.Equal("No Hander [No Footer]", ShopJobsTests.Cards());
		Assert.Equal("Stunts", Text("Title").Text);
		AssertNoExceptions();
	}
}
