using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A button as the scenes wire one in the editor: releasing it sends a message to its target.</summary>
public class MessageButton : MonoBehaviour
{
	public GameObject target;
	public string message;
	void OnRelease(UIUser user) { target.SendMessage(message, user); }
}

public class ShopJobsTests : GameTest
{
	/// <summary>A button with a square collider of the given size at (x, y) in its parent.</summary>
	internal static GameObject Button(string name, Transform parent, float x, float y, float size, GameObject target = null, string message = null)
	{
		GameObject button = Make(name, parent, typeof(BoxCollider));
		button.transform.localPosition = new Vector3(x, y, 0f);
		button.GetComponent<BoxCollider>().size = new Vector3(size, size, 1f);
		if (target != null)
		{
			MessageButton wire = button.AddComponent<MessageButton>();
			wire.target = target;
			wire.message = message;
		}
		return button;
	}

	static TFBikeDefinition.BikeStats Level(float power, float grip, int cost) { return new TFBikeDefinition.BikeStats { power = power, grip = grip, cost = cost }; }

	/// <summary>
	/// The scenes the shop runs in. Always loaded, in world units: the GUI, sounds, the info bar,
	/// the pop-up, the question (buttons at x -3, 0, 3), the confirm pop-up (confirm at the centre,
	/// cancel at x -3), one level, and the bikes: 0 (tier 1, the starter), 1 (tier 2, 1000 coins)
	/// and 2 (not sold), each with an engine (levels of power +2, +3 for 100, 250) and tyres (grip
	/// +1, +1 for 120, 180). Scene "Shop", laid out in pixels from the screen's centre: three cards
	/// 300 apart with the centred one at the centre, the part level arrows at (-150, -200) and
	/// (150, -200), the more-games button at (0, -280). Its home lists Bikes and Stunts;
	/// addToShop adds to it as the scene loads.
	/// </summary>
	internal static void ShopScenes(System.Action<FEShop> addToShop = null)
	{
		EngineHost.Build(() => {
			Make("UI", null, typeof(UIUpdate));
			Question();
			FEShopAreYouSure sure = Make("AreYouSure", null, typeof(UtilsShowHide), typeof(FEShopAreYouSure)).GetComponent<FEShopAreYouSure>();
			sure.GetComponent<UtilsShowHide>().startHidden = true;
			sure.popUpHeight = 400;
			sure.confirmText = Text("ConfirmText", sure.transform);
			sure.confirmIcon = Add<TDQStretch>("Icon", sure.transform);
			sure.oneCurrencyButton = Button("Confirm", sure.transform, 0f, 0f, 1f, sure.gameObject, "ConfirmPurchase");
			sure.twoCurrencyButton1 = sure.twoCurrencyButton2 = Make("TwoCurrencies", sure.transform);
			sure.twoCurrencyText1 = sure.twoCurrencyText2 = Text("Prices", sure.twoCurrencyButton1.transform);
			sure.cancelButton = Button("Cancel", sure.transform, -3f, 0f, 1f, sure.gameObject, "CancelPurchase").AddComponent<UtilsMultiTransform>();

			TFLevelArea area = Add<TFLevelArea>("Area", Make("Series", Make("Levels", null, typeof(TFLevelManager)).transform, typeof(TFLevelSeries)).transform);
			area.GetComponentInParent<TFLevelSeries>().seriesNum = 1;
			area.areaType = TFLevelManager.AreaType.freestyle;
			area.seriesTargets = new[] { 1000, 2000, 3000 };
			Add<TFLevelDefinition>("Level", area.transform).targets = new[] { 100, 600, 1000 };
			GameObject bikes = Make("Bikes", null, typeof(TFBikeManager), typeof(TFChallengeMgr));
			for (int id = 0; id < 3; id++)
			{
				TFBikeDefinition bike = Add<TFBikeDefinition>("Bike" + id, bikes.transform);
				bike.id = id;
				bike.tier = id == 0 ? 1 : 2;
				bike.sortValue = new[] { 1, 3, 2 }[id];
				bike.availableInShop = id < 2;
				bike.stats = new TFBikeDefinition.BikeStats { power = 10, cost = id == 0 ? 0 : 1000 };
				bike.parts = new[] {
					new TFBikeDefinition.BikePart { id = TFBikeDefinition.BikePart.Parts.Engine, sort = 1, levels = new[] { Level(2, 0, 100), Level(3, 0, 250) } },
					new TFBikeDefinition.BikePart { id = TFBikeDefinition.BikePart.Parts.Tyres, sort = 2, levels = new[] { Level(0, 1, 120), Level(0, 1, 180) } } };
				foreach (TFBikeDefinition.BikePart part in bike.parts)
				{
					part.bitmap = ScriptableObject.CreateInstance<TDBitmap>();
					part.bitmap.name = part.id.ToString();
				}
			}
		});
		EngineHost.RegisterScene("Shop", () => ShopScene(addToShop));
		EngineHost.Step();
	}

	static void ShopScene(System.Action<FEShop> addToShop)
	{
		GameObject root = Make("Shop", null, typeof(FEShop), typeof(FEShopTryButton));
		root.AddComponent<UtilsScene>().startDisabled = true;
		FEShop shop = root.GetComponent<FEShop>();
		shop.items = new List<ShopItem>();
		shop.titleText = Text("Title", root.transform);
		shop.titleSplitLeftText = shop.titleSplitRightText = Text("TitleSplit", root.transform);
		shop.description = Text("Description", root.transform);
		shop.buyText = Text("BuyText", root.transform);
		shop.unlockAllStunts = Make("UnlockAllStunts", root.transform);
		GameObject moreGames = Button("MoreGames", root.transform, 0f, -280f, 60f);
		shop.moreGamesButton = moreGames.AddComponent<MoreFreeGamesButton>();
		shop.moreGamesButton.contents = Make("MoreGamesLook", moreGames.transform);
		shop.moreGamesButton.text = Text("MoreGamesText", shop.moreGamesButton.contents.transform);
		shop.moreGamesButton.text.Text = "More games";

		shop.pages = Add<TFPages>("Pages", root.transform);
		shop.pages.userData = root;
		for (int i = 0; i < 3; i++)
		{
			FEShopItemButton card = Button("Card" + i, shop.pages.transform, 300f * i, 0f, 200f).AddComponent<FEShopItemButton>();
			card.title = Text("CardTitle", card.transform);
			card.cost = Text("CardCost", card.transform);
			card.quad = Add<TDQStretch>("CardPicture", card.transform);
		}

		FEShopBikeDescription bikeDescription = Add<FEShopBikeDescription>("BikeDescription", root.transform);
		bikeDescription.shop = shop;
		bikeDescription.pages = shop.pages;
		bikeDescription.levelContainer = Make("LevelContainer", bikeDescription.transform);
		bikeDescription.levelText = Text("LevelText", bikeDescription.levelContainer.transform);
		bikeDescription.showAsFitted = Make("Fitted", bikeDescription.levelContainer.transform);
		bikeDescription.leftArrow = Add<TDQStretch>("Arrow", Button("LevelDown", bikeDescription.levelContainer.transform, -150f, -200f, 60f, bikeDescription.gameObject, "OnLevelDown").transform);
		bikeDescription.rightArrow = Add<TDQStretch>("Arrow", Button("LevelUp", bikeDescription.levelContainer.transform, 150f, -200f, 60f, bikeDescription.gameObject, "OnLevelUp").transform);
		foreach (TFBikeDefinition.BikeStats.Stats stat in new[] { TFBikeDefinition.BikeStats.Stats.Power, TFBikeDefinition.BikeStats.Stats.Suspension, TFBikeDefinition.BikeStats.Stats.Grip, TFBikeDefinition.BikeStats.Stats.Weight })
		{
			FEShopBikeSlider slider = Make(stat.ToString(), bikeDescription.transform, typeof(TDQStretch), typeof(FEShopBikeSlider)).GetComponent<FEShopBikeSlider>();
			slider.innerBar = Add<TDQStretch>("Bar", slider.transform);
			slider.deltaText = Text("Delta", slider.transform);
			EngineHost.SetField(slider, "textBox", Text("Value", slider.transform));
			bikeDescription.sliders[(int)stat] = slider;
		}

		shop.shopRoot = Add<ShopItem>("Home", root.transform);
		shop.shopRoot.Title = "Shop";
		shop.bikesArea = Make("BikesArea", shop.shopRoot.transform, typeof(ShopItemBikesArea), typeof(FEShopArea)).GetComponent<ShopItemBikesArea>();
		shop.bikesArea.uniqueID = shop.bikesArea.Title = "Bikes";
		shop.bikesArea.sortvalue = 1;
		shop.bikeItemsParent = shop.bikesArea.gameObject;
		shop.stuntsArea = Make("StuntsArea", shop.shopRoot.transform, typeof(ShopItem), typeof(FEShopArea)).GetComponent<ShopItem>();
		shop.stuntsArea.uniqueID = shop.stuntsArea.Title = "Stunts";
		shop.stuntsArea.sortvalue = 0;
		if (addToShop != null) addToShop(shop);
		// Laid out in pixels: the scene's root scales them to world units.
		root.transform.localScale = Vector3.one / 64f;
	}

	/// <summary>The titles on the cards shown, left to right, the one at the centre in brackets.</summary>
	internal static string Cards()
	{
		List<FEShopItemButton> cards = new List<FEShopItemButton>();
		foreach (Object card in Object.FindObjectsOfType(typeof(FEShopItemButton))) cards.Add((FEShopItemButton)card);
		cards.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		return string.Join(" ", cards.ConvertAll(c => Mathf.Abs(c.transform.position.x) < 0.01f ? "[" + c.title.Text + "]" : c.title.Text));
	}

	internal static void EnterShop()
	{
		UtilsHistory.Instance.GoTo("Shop");
		EngineHost.StepSeconds(1f);
	}

	/// <summary>Into the bikes, then into the parts of the bike whose card is at bikeX.</summary>
	static void EnterBikeParts(float bikeX)
	{
		EnterShop();
		Tap(780f, 320f);
		Tap(480f, 320f);
		Tap(bikeX, 320f);
		Tap(480f, 320f);
	}

	static string Shown(string name) { GameObject go = GameObject.Find(name); return go ? go.GetComponent<CCText>().Text : "(hidden)"; }
	/// <summary>The value or the change (Delta) that a stat's bar shows.</summary>
	static string Bar(string stat, string text) { GameObject go = GameObject.Find(stat).transform.Find(text).gameObject; return go.activeSelf ? go.GetComponent<CCText>().Text : "(hidden)"; }
	static string Saved() { return string.Join(" ", System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"))); }

	[Fact]
	public void EnteringTheShopListsTheVisibleItemsSortedOnTheLandingPage()
	{
		ShopScenes(shop => Make("Closed", shop.shopRoot.transform, typeof(ShopItem)).SetActive(false));
		TFBikeManager.Instance.allBikes[1].stats.cost2 = 5;
		EnterShop();
		Assert.Equal("[Stunts] Bikes", Cards());
		Assert.Equal("Shop", Shown("Title"));
		Tap(780f, 320f);
		Tap(480f, 320f);
		// Bike 2 is not sold; the bikes land on the first one for sale.
		Assert.Equal("Bike 1 [Bike 2]", Cards());
		Assert.Equal("Bikes", Shown("Title"));
		Assert.Equal("1000", GameObject.Find("Card1").GetComponent<FEShopItemButton>().cost.Text);
		AssertNoExceptions();
	}

	[Fact]
	public void BuyingABikePartAsksSpendsTheCoinsSavesTheLevelAndFitsIt()
	{
		ShopScenes();
		FEInfoBar.AwardCoins(300);
		EnterBikeParts(180f);
		Assert.Equal("[Engine] Tyres", Cards());
		Tap(630f, 320f - 200f);
		Tap(480f, 320f);
		Assert.Equal(string.Format(Language.Get("ShopConfirm"), SpecialChars.MakeRed("Engine Level 1"), SpecialChars.CoinDyslexic(true) + SpecialChars.MakeYellow("100")), Shown("ConfirmText"));
		Assert.Equal("300", Shown("Coins"));
		Tap(480f, 320f);
		Assert.Equal("200", Shown("Coins"));
		Assert.Contains("i\tBikeOwned_0P" + (int)TFBikeDefinition.BikePart.Parts.Engine + "\t1", Saved());
		Assert.Equal("Fit", Shown("BuyText"));
		Assert.True(GameObject.Find("Fitted"));
		Assert.Equal("12", Bar("Power", "Value"));
		AssertNoExceptions();
	}

	[Fact]
	public void APartCannotBeBoughtBeforeABike()
	{
		// A player who was given bike 1 (tier 2) but has no tier 1 bike.
		TDPlayerPrefs.SetInt("Bike1", 1);
		TDPlayerPrefs.SetInt("BikeCurrent", 1);
		ShopScenes();
		FEInfoBar.AwardCoins(300);
		EnterBikeParts(780f);
		Tap(630f, 120f);
		Tap(480f, 320f);
		Assert.Equal(Language.Get("ShopNeedBikeFirst"), Shown("QuestionText"));
		Assert.Equal("300", Shown("Coins"));
		Assert.DoesNotContain("BikeOwned_1P", Saved());
		AssertNoExceptions();
	}

	[Fact]
	public void APurchaseTheCoinsCannotPayIsRefused()
	{
		ShopScenes();
		FEInfoBar.AwardCoins(500);
		EnterShop();
		Tap(780f, 320f);
		Tap(480f, 320f);
		Tap(480f, 320f);
		Tap(480f, 320f);
		Assert.Equal(Language.Get("NotEnoughCoins"), Shown("QuestionText"));
		Assert.Equal("500", Shown("Coins"));
		Assert.DoesNotContain("Bike1\t", Saved());
		AssertNoExceptions();
	}

	[Fact]
	public void BikeDescriptionShowsTheStatChangeOfThePartUnderThePagesAndItsLevelUpAndDown()
	{
		ShopScenes();
		EnterBikeParts(180f);
		Assert.Equal("Standard", Shown("LevelText"));
		Assert.Equal("10", Bar("Power", "Value"));
		Assert.Equal("(hidden)", Bar("Power", "Delta"));
		Tap(630f, 120f);
		Assert.Equal("Level 1", Shown("LevelText"));
		Assert.Equal("↑2", Bar("Power", "Delta"));
		// Level 2 can't be picked before level 1 is owned.
		Tap(630f, 120f);
		Assert.Equal("Level 1", Shown("LevelText"));
		Tap(330f, 120f);
		Assert.Equal("Standard", Shown("LevelText"));
		Assert.Equal("(hidden)", Bar("Power", "Delta"));
		Tap(780f, 320f);
		Tap(630f, 120f);
		Assert.Equal("Engine [Tyres]", Cards());
		Assert.Equal("↑1", Bar("Grip", "Delta"));
		Assert.Equal("(hidden)", Bar("Power", "Delta"));
		AssertNoExceptions();
	}

	[Fact]
	public void AutoUpgradeSpendsAsFarAsTheCoinsGo()
	{
		ShopScenes();
		FEInfoBar.AwardCoins(300);
		EnterBikeParts(180f);
		// Engine 1 (100), then tyres 1 (120); the next levels (250, 180) cost more than the 80 left.
		Assert.Equal("Auto upgrade", Shown("MoreGamesText"));
		Tap(480f, 40f);
		Assert.Contains(SpecialChars.MakeYellow("220"), Shown("QuestionText"));
		Tap(480f, 320f);
		Assert.Equal("80", Shown("Coins"));
		Assert.Contains("i\tBikeFitted_0P" + (int)TFBikeDefinition.BikePart.Parts.Tyres + "\t1", Saved());
		Assert.Equal("12", Bar("Power", "Value"));
		Assert.Equal("More games", Shown("MoreGamesText"));
		AssertNoExceptions();
	}
}
