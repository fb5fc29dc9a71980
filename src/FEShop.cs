/*
 * Runs a front-end shop screen in one of two modes, chosen by the IAP flag. In the normal mode,
 * the items are the visible ShopItem children of the current area; moving between areas slides the
 * whole transform out by width and back in. In IAP mode, items are built at runtime from the
 * validated IAPItems for the chosen IAPArea and shown in a popup. In both modes, ItemsUpdated
 * chooses a start page in TFPages, and OnSetScrollPos keeps currentItem, the description and the
 * buy button in step with the scroll position. Static entry points find the non-IAP instance, set
 * openData, openedOnArea and movingBackFrom, and then navigate to "Shop", where OnEnter reads
 * them. Purchases go through Continue and the confirmation dialogs, and end in
 * PurchaseOrFitCompletedContinue, which updates openData's needed items and fires its callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FEShop : MonoBehaviour 
{
	/// <summary>
	/// Horizontal slide distance for area transitions. GoToNextArea slides to defaultPos.x - 2500,
	/// then SwitchArea jumps to defaultPos.x + 2500 and slides back to defaultPos.
	/// </summary>
	private const float width = 2500;
	public TFPages pages;
	/// <summary>
	/// Current page list: the index in this list equals the TFPages page number. SetArea and
	/// IAPItemsChanged rebuild it.
	/// </summary>
	public List<ShopItem> items;
	public CCText description;
	public CCText buyCost;
	public CCText buyText;
	public TDQStretch buyBG;
	public TDQStretch buyIcon;
	public CCText introText;
	public CCText titleText;
	public CCText titleSplitLeftText;
	public CCText titleSplitRightText;

	/// <summary>
	/// Shown whenever the status message is hidden, and hidden whenever it is shown (see
	/// ShowStatus).
	/// </summary>
	public GameObject hideIfDisplayingStatus;
	public CCText statusMessage;
	/// <summary>
	/// Selects popup mode. FindShop ignores instances with this set, so the static helpers always
	/// act on the normal shop.
	/// </summary>
	public bool IAP;

	public GameObject backButton;
	public GameObject okButton;
	/// <summary>
	/// Captured in Start. ShowStatus tweens the ok button back to this position, or to 600 units
	/// below it.
	/// </summary>
	public Vector3 okButtonLocalPos;

	public TDQStretch confirmIcon;
	public TDQStretch confirmCoin;
	public TDBitmap coinBitmap;
	public TDBitmap coin2Bitmap;
	public CCText confirmText;

	/// <summary>
	/// Popup heights used by ShowStatus for the default layout, the layout with the ok button, and
	/// the status-only layout.
	/// </summary>
	public float popUpHeight = 700;
	public float heightOk = 550;
	public float heightStatus = 350;
	public float statusYWithOk = 300;

	public GameObject popupContents;

	public ShopItem shopRoot;
	public GameObject bikeItemsParent;
	public ShopItemBikesArea bikesArea;
	public ShopItem stuntsArea;
	/// <summary>
	/// Active only in the stunts area, when some stunts are not owned and an AllStunts IAP item
	/// exists.
	/// </summary>
	public GameObject unlockAllStunts;

	// variables used when opening shop from other screens, selects an item to display first
	public ShopItem currentItem = null;
	private List<AutoBuyPart> autoBuyParts = new List<AutoBuyPart>();

	// explicitly state what the default value will be, this prevents an error in the
	//  editor when the default value is set automatically.
	public int defaultBuyIndex = 1; 

	public CCText bestBike;
	public MoreFreeGamesButton moreGamesButton;
	public MoreFreeGamesButton mainMenuMoreGamesButton;
	/// <summary>
	/// Static item that the next page choice in ItemsUpdated scrolls to, if the item is in the
	/// list. It is set before navigation by the open helpers and by SwitchAreaBack, and cleared
	/// once a page is chosen.
	/// </summary>
	private static ShopItem movingBackFrom = null;

	/// <summary>
	/// One part level an automatic purchase would buy, with its cost.
	/// </summary>
	private class AutoBuyPart
	{
		public TFBikeDefinition.BikePart part;
		public int level;
		public int cost;
	}

	public ShopItem CurrentArea { get { return currentArea; } }
	private IAPItem.Areas IAPArea;
	private GoTween okTween;
	/// <summary>
	/// Target area for a pending slide. It must be set through SetNextArea before GoToNextArea, and
	/// it is applied when the slide-out tween completes.
	/// </summary>
	private ShopItem nextArea = null;
	/// <summary>
	/// One-shot observer, invoked and then cleared when the IAP popup finishes hiding.
	/// </summary>
	public static Action onIAPClosed = null;
	private ShopItem currentArea;
	/// <summary>
	/// Area that OnEnter opens on; OnEnter falls back to shopRoot when it is null. OnBack leaves
	/// the screen instead of climbing to a parent area when the current area is this one. OnLeave
	/// clears it.
	/// </summary>
	private ShopItem openedOnArea;
	/// <summary>
	/// Set by a successful purchase and passed to the leave-advert decision in OnLeave.
	/// </summary>
	private bool anythingBought = false;
	private Vector3 defaultBestBikeScale;
	private Vector3 defaultPos;
	/// <summary>
	/// Auto-upgrade prices in the primary and secondary currency, computed by UpdateAutoBuy and
	/// read by the AutoUpgrade prompts and their confirm handlers. A value of 0 means no
	/// auto-upgrade is offered in that currency.
	/// </summary>
	private int total;
	private int total2;
	/// <summary>
	/// Context of the current open request (needed items, requested parts, callbacks). It is null
	/// when the shop was opened plainly.
	/// </summary>
	private OpenShopData openData;

	/// <summary>
	/// Max is a count marker; the switches below do not handle it.
	/// </summary>
	public enum ShopAreas
	{
		Home,
		Stunts,
		Bikes,
		Max
	}

	/// <summary>
	/// Stores the resting position before any tween moves the transform, because every slide
	/// returns to defaultPos.
	/// </summary>
	private void Awake()
	{
		defaultPos = transform.position;
		if (bestBike)
			defaultBestBikeScale = bestBike.transform.localScale;

		if (pages)
			pages.shouldSkipPage = ShouldSkipPage;
	}

	/// <summary>
	/// Marks gap items as pages to skip. Pages past the end of items are left untouched.
	/// </summary>
	private void ShouldSkipPage( TFPages pages, int page )
	{
		if (items.Count > page)
			pages.shouldSkip = items[page].isGap;
	}

	public void SetNextArea(ShopItem area)
	{
		nextArea = area;
	}

	/// <summary>
	/// Slides the screen left by width over 0.3s with ease-in. SwitchArea swaps the contents when
	/// the tween finishes.
	/// </summary>
	public void GoToNextArea()
	{
		Vector3 target = defaultPos;
		target.x -= width;
		TFSoundMgr.Instance.PlayFESound( "General_SlideForward",  1.0f, 1.0f );
		Go.to(transform, 0.3f, new GoTweenConfig()
						.localPosition(target, false)
						.setEaseType(GoEaseType.QuadIn)
						.onComplete(SwitchArea));
	}

	/// <summary>
	/// Swaps the area while the screen is off screen, then brings it in from the right, so the move
	/// reads as one continuous slide left.
	/// </summary>
	private void SwitchArea( AbstractGoTween tween )
	{
		SetArea(nextArea);
		Vector3 newPos = defaultPos;
		newPos.x += width;
		transform.localPosition = newPos;
		Go.to(transform, 0.3f, new GoTweenConfig()
						.localPosition(defaultPos, false)
						.setEaseType(GoEaseType.QuadOut));
	}

	/// <summary>
	/// Records the area being left before switching, so ItemsUpdated in SetArea scrolls to that
	/// child in the parent. The new area then enters from the left.
	/// </summary>
	private void SwitchAreaBack( AbstractGoTween tween )
	{
		movingBackFrom = currentArea;
		SetArea(nextArea);
		Vector3 newPos = defaultPos;
		newPos.x -= width;
		transform.localPosition = newPos;
		Go.to(transform, 0.3f, new GoTweenConfig()
						.localPosition(defaultPos, false)
						.setEaseType(GoEaseType.QuadOut));
	}

	/// <summary>
	/// Shows the more-games button everywhere except the bikes area. Then it rebuilds items from
	/// the active direct children of root that pass ShouldBeVisible, sorts them, picks a page, and
	/// recomputes auto-upgrade. root must be non-null, because root.Title is read without a check.
	/// </summary>
	private void SetArea( ShopItem root )
	{
		if (root == bikesArea)
		{
			moreGamesButton.showMoreGames = false;
			if (mainMenuMoreGamesButton)
				mainMenuMoreGamesButton.gameObject.SetActive(true);
		}
		else
		{
			moreGamesButton.showMoreGames = true;
			if (mainMenuMoreGamesButton)
				mainMenuMoreGamesButton.gameObject.SetActive(false);
		}

		ShowBestBike(false, true);
		FEShopBikeDescription.Instance.EnsureDefaultItemsSetOnNextOpen();
		// LeaveArea and EnterArea run only on a real change, so re-entering the same area does not
		// fire them again.
		if (currentArea != root)
		{
			if (currentArea != null)
			{
				currentArea.LeaveArea(currentItem);
			}

			if (root)
			{
				root.EnterArea();
			}
		}
		currentArea = root;
		titleText.Text = root.Title;

		items.Clear();
		foreach( Transform c in root.transform )
		{
			if (c.gameObject && c.gameObject.active)
			{
				ShopItem item = c.GetComponent<ShopItem>();
				if (item != null && item.ShouldBeVisible())
					items.Add(item);
			}
		}
		// List.Sort without a comparer uses ShopItem's own ordering, which sets the page order.
		items.Sort();				
		ItemsUpdated();

		bool showUnlockAllStunts = false;
		if (currentArea == stuntsArea)
		{
			showUnlockAllStunts = (currentArea.GetNumItemsNotOwned(false) > 0 && GetAllStuntsIAP() != null);

			// Persisted flag: the achievement back-fill runs once per stored preferences, the
			// first time the stunts area is shown.
			if (TDPlayerPrefs.GetInt("CheckForNewStuntAchievements", 0)==0)
			{
				TDPlayerPrefs.SetInt("CheckForNewStuntAchievements", 1);
				CheckForNewStuntAchievements();
			}
		}
		unlockAllStunts.SetActive(showUnlockAllStunts);

		UpdateAutoBuy(0);
	}

	/// <summary>
	/// Subscribed in OnEnter and removed in OnLeave. The recompute is deferred by a short wait in a
	/// coroutine.
	/// </summary>
	private void OnCoinsChange()
	{
		StartCoroutine(UpdateAutoBuyDelayed(0));
	}

	/// <summary>
	/// Always recomputes in calculate-only mode (spend 0), whatever value is passed.
	/// </summary>
	IEnumerator UpdateAutoBuyDelayed(int spend)
	{
		yield return new WaitForSeconds(0.01f);
		UpdateAutoBuy(0);
	}

	/// <summary>
	/// With spend 0 it only calculates total and total2 and sets the alternate button. With spend
	/// &gt; 0 it also unlocks and fits the part levels that a budget equal to spend can buy. In the
	/// bikes area, the button offers a trial of an unowned bike. Elsewhere it first prices
	/// openData's requested parts, and falls back to a cheapest-first plan over the current bike's
	/// parts.
	/// </summary>
	private void UpdateAutoBuy(int spend)
	{
		if (!moreGamesButton)
			return;

		total = 0;
		total2 = 0;
		autoBuyParts.Clear();
		// Non-null only when the current area is itself a bike, whose children are its parts.
		ShopItemBike bike = currentArea as ShopItemBike;

		if (currentArea == bikesArea)
		{
			FEShopTryButton tryButton = GetComponent<FEShopTryButton>();
			ShopItemBike bikeItem = currentItem as ShopItemBike;
			// Expects currentItem to be a ShopItemBike whenever the bikes area is shown.
			if (bikeItem.definition.IsOwned == false && tryButton.IsTrialAvaiable())
			{
				moreGamesButton.SetAlternateFunction(tryButton.TryBike, Language.Get("ButtonLearn"));
			}
			else
			{
				moreGamesButton.SetAlternateFunction(null, string.Empty);
			}
		}
		else
		{
			moreGamesButton.SetAlternateFunction(null, string.Empty);

			bool anyWithNoResetCost = false;
			bool anyWithNoUnderlyingCost = false;
			if (openData != null && openData.orThisEnabled == false && openData.parts != null && openData.parts.Count > 0)
			{
				TFBikeDefinition currentBike = TFBikeManager.Instance.CurrentBike;
				foreach (OpenShopPart shopPart in openData.parts)
				{
					int level = shopPart.part.MaxLevelOwned(currentBike);
					// Prices every missing level between the owned level and the requested one.
					// For example, owned 2 and requested 4 adds Cost(3)+Cost(4), and the same for
					// Cost2.
					while (level < shopPart.level)
					{
						++level;
						if (shopPart.part.Cost(level) > 0)
							total += shopPart.part.Cost(level);
						else
							anyWithNoResetCost = true;
						if (shopPart.part.Cost2(level) > 0)
							total2 += shopPart.part.Cost2(level);
						else
							anyWithNoUnderlyingCost = true;
					}
				}
				// A currency total is kept only if every missing level has a positive price in
				// that currency. Otherwise it is set to 0, and that currency is not offered.
				if (anyWithNoResetCost)
				{
					total = 0;
				}
				if (anyWithNoUnderlyingCost)
				{
					total2 = 0;
				}
				if (total > 0 || total2 > 0)
				{
					moreGamesButton.SetAlternateFunction(AutoUpgrade, Language.Get("AutoUpgrade"));
				}
			}

			// Reached when no requested-parts plan has a price. It plans the cheapest-first
			// upgrade of an unlocked bike's parts instead.
			if (total <= 0 && total2 <= 0)
			{
				if (bike != null)
				{
					
					Dictionary<TFBikeDefinition.BikePart, int> levels = new Dictionary<TFBikeDefinition.BikePart, int>();
					foreach( ShopItem item in items )
					{
						ShopItemBikePart part = item as ShopItemBikePart;
						if (part != null)
						{
							if (part.bikeItem.IsUnlocked())
							{
								levels.Add(part.definition, part.definition.MaxLevelOwned(part.bikeItem.definition));
							}
						}
					}
					
					// Budget: the current coin balance when calculating, or the amount already
					// spent when applying.
					int available = FEInfoBar.GetCoins();
					if (spend > 0)
					{
						available = spend;
					}
					bool purchased = true;
					// Each pass buys the single cheapest next level among all parts, and stops
					// when that level costs more than what remains. For example, with 500 coins
					// and next costs A=100 and B=150: it buys A (400 left), then B (250 left). If
					// A's next level costs 300 and B's costs 400, it stops with total 250.
					while( purchased )
					{
						int lowestCost = int.MaxValue;
						TFBikeDefinition.BikePart lowestPart = null;
						purchased = false;
						foreach( KeyValuePair<TFBikeDefinition.BikePart, int> kvp in levels )
						{
							// A next level exists only while the part's levels array is longer
							// than the current level. The next level's price is Cost(level+1).
							if (kvp.Key.levels.Length > kvp.Value && kvp.Key.Cost(kvp.Value+1) < lowestCost)
							{
								lowestPart = kvp.Key;
								lowestCost = kvp.Key.Cost(kvp.Value+1);
							}
						}
						if (lowestPart != null && available >= lowestCost)
						{
							total += lowestCost;
							available -= lowestCost;
							purchased = true;
							levels[lowestPart]++;
							Debug.Log("Include " + lowestPart.bitmap.name + " level " + levels[lowestPart] + " for " + lowestCost);
							// Parts are unlocked and fitted only in applying mode, using the same
							// order the calculation chose.
							if (spend > 0)
							{
								lowestPart.Unlock(bike.definition, levels[lowestPart]);
								lowestPart.Fit(bike.definition, levels[lowestPart]);
							}
						}
					}
					if (total > 0)
					{
						moreGamesButton.SetAlternateFunction(AutoUpgradeMax, Language.Get("AutoUpgrade"));
					}
				}

				// After applying, each part item resets its shown level and state.
				// ItemsUpdated(false) then keeps the current page.
				if (spend > 0)
				{
					foreach( ShopItem item in items )
					{
						ShopItemBikePart part = item as ShopItemBikePart;
						if (part != null)
						{
							part.SetDefaultLevel();
							part.UpdateState();
						}
					}
					ItemsUpdated(false);
				}
			}
		}
	}

	/// <summary>
	/// Sets full progress on the purchase achievement of every unlocked stunt item that has one
	/// (achievement id 0 or more). Transform enumeration includes inactive children.
	/// </summary>
	private void CheckForNewStuntAchievements()
	{
		if (currentArea != null)
		{
			foreach( Transform c in currentArea.transform )
			{
				ShopItem item = c.GetComponent<ShopItem>();
				if (item != null && item.buyAchievement >= 0 && item.IsUnlocked())
				{
					TFAchievementManager.SetProgress(item.buyAchievement, 100.0f);
				}
			}
		}
	}

	/// <summary>
	/// When the scene was not loaded through UtilsLoadScene, it waits for "AllLoaded" and then
	/// opens itself. It also hooks scroll updates and stores the ok button's resting position.
	/// </summary>
	private void Start()
	{
		if (!UtilsLoadScene.LoadedByUtilsLoadScene(name))
		{
			UtilsScene.CallWhenLoaded(new string[]{"AllLoaded"}, EnterScreenFromEditor, null);
		}

		if (pages)
		{
			pages.setScrollPosEvent += OnSetScrollPos;
		}

		if (okButton)
		{
			okButtonLocalPos = okButton.transform.localPosition;
		}
	}

	private void EnterScreenFromEditor(object userData)
	{
		if (IAP)
		{
			OpenIAPShop(IAPItem.Areas.Coins);
		}
		else
		{
			UtilsHistory.Instance.GoTo("Shop");
		}
	}

	/// <summary>
	/// Bike items are created under bikeItemsParent before the lookup, so the lookup can run before
	/// the shop has ever been opened.
	/// </summary>
	public static ShopItem GetBike( int bikeID )
	{
		FEShop shop = FindShop();

		ShopItemBike.CreateBikeItems(shop.bikeItemsParent.transform);
		return shop.bikesArea.FindBike(bikeID);
	}

	public static List<ShopItem> GetTierBikes( int tier )
	{
		FEShop shop = FindShop();

		ShopItemBike.CreateBikeItems(shop.bikeItemsParent.transform);
		return shop.bikesArea.FindTierBikes(tier);
	}

	/// <summary>
	/// Matches direct children of the stunts area on both stunt and stage. Returns null if none
	/// matches.
	/// </summary>
	public static ShopItem GetStunt( TFStunts.StuntDef stunt )
	{
		FEShop shop = FEShop.FindShop();
		string key = TFStunts.GetStuntKey(stunt.stunt, stunt.stage);
		foreach( Transform c in shop.stuntsArea.transform )
		{
			ShopItemStunt item = c.GetComponent<ShopItemStunt>();
			if (item && item.stunt == stunt.stunt && item.stuntStage == stunt.stage)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Activates the shop root's GameObject, then searches it from the top.
	/// </summary>
	public static ShopItem FindMostExpensiveItemWeCanBuy()
	{
		FEShop shop = FindShop();
		shop.shopRoot.gameObject.SetActive(true);
		return shop.shopRoot.FindMostExpensiveItemWeCanBuy(null);
	}

	/// <summary>
	/// Returns the first normal (non-IAP) shop among the loaded objects, or null if there is none.
	/// FindObjectsOfType returns active objects only.
	/// </summary>
	private static FEShop FindShop()
	{
		UnityEngine.Object[] shops = FindObjectsOfType(typeof(FEShop));
		foreach( UnityEngine.Object obj in shops )
		{
			FEShop shop = obj as FEShop;
			if (shop.IAP == false)
			{
				return shop;
			}
		}
		return null;
	}

	/// <summary>
	/// Clears any open request and chooses the area the next OnEnter opens on. Max leaves
	/// openedOnArea unchanged.
	/// </summary>
	static public void SetShopRoot( ShopAreas root )
	{
		FEShop shop = FindShop();
		shop.openData = null;

		switch (root)
		{
			case ShopAreas.Home:
			{
				shop.openedOnArea = shop.shopRoot;
				break;
			}
			case ShopAreas.Stunts:
			{
				shop.openedOnArea = shop.stuntsArea;
				break;
			}
			case ShopAreas.Bikes:
			{
				shop.openedOnArea = shop.bikesArea.GetComponent<ShopItem>();
				break;
			}
		}
	}

	public static int GetNumForBadge()
	{
		FEShop shop = FindShop();
		ShopItemBike.CreateBikeItems(shop.bikeItemsParent.transform);
		return shop.shopRoot.GetNumForBadge(false);
	}

	
	/// <summary>
	/// SetShopRoot clears openData, so openData must be assigned after that call. The matching
	/// stunt becomes movingBackFrom, so the first page shown is that stunt.
	/// </summary>
	private void DoOpenStuntShop( OpenShopData data )
	{
		SetShopRoot(ShopAreas.Stunts);
		TFStunts.StuntDef stunt = data.stunt;
		openData = data;
		// find the stunt & move to it
		foreach( Transform c in stuntsArea.transform )
		{
			ShopItemStunt item = c.GetComponent<ShopItemStunt>();
			if (item && item.stunt == stunt.stunt && item.stuntStage == stunt.stage)
			{
				movingBackFrom = item;
				break;
			}
		}
		
		UtilsHistory.Instance.GoTo("Shop", 0.0f, 0.5f);
	}
	
	/// <summary>
	/// In IAP mode it shows the popup and builds the items from IAP data. Otherwise it creates the
	/// bike items and enters openedOnArea, or shopRoot when that is null. It also resets the
	/// auto-upgrade state, runs the one-shot callOnOpen, and pre-caches the leave advert.
	/// </summary>
	private void OnEnter()
	{
		if (IAP == false)
		{
			FEInfoBar.Instance.Visible = true;
		}
		FEInfoBar.coinsChanged += OnCoinsChange;

		total = 0;
		total2 = 0;
		if (moreGamesButton)
		{
			moreGamesButton.SetAlternateFunction(null, string.Empty);
		}

		if (openData != null && openData.callOnOpen != null)
		{
			openData.callOnOpen();
			// Cleared after one call, so returning to the shop does not repeat it.
			openData.callOnOpen = null;
		}

		anythingBought = false;
		TFSoundMgr.Instance.PlayMusic("MainTheme", false);
		pages.ResetPages();
		if (IAP)
		{
			IAPItem.PreCacheSponsorAdd();
			FEPopUp.Instance.Show(popUpHeight, gameObject, null, null);
			IAPItemsChanged();
		}
		else 
		{
			if (openedOnArea == null)
				openedOnArea = shopRoot;

			ShopItemBike.CreateBikeItems(bikeItemsParent.transform);
			SetArea(openedOnArea);
			FECommonBackground.Show();
		}

		CacheLeaveAdvert();

		// if we don't do this, we'll end up showing the status of the first item
		OnSetScrollPos(pages, pages.curPage);
	}

	/// <summary>
	/// Asks with a single Ok button, which reports answer 1. Setting data.answer to 1 is what lets
	/// GoToShop go on and open the bikes area with bike 0 as the needed item.
	/// </summary>
	public static void AskToBuyFirstBike(FEShop.NeededPurchasedDelegate neededCallback)
	{
		UIUser uiuser = FindObjectOfType(typeof(UIUser)) as UIUser;
		
		FEShop.OpenShopData openData = new OpenShopData();
		openData.root = FEShop.ShopAreas.Bikes;
		openData.user = uiuser;
		openData.needed = new List<ShopItem>();
		
		ShopItem shopItem = FEShop.GetBike(0);		// bikeid
		openData.needed.Add(shopItem);
		openData.neededCallback = neededCallback;
		openData.neededUserData = uiuser;
		// Must match the button index that the question reports, or GoToShop returns without
		// opening.
		openData.answer = 1;

		FEQuestion.Instance.Ask(Language.Get("NeedABike"), Language.Get("Ok"), string.Empty, new FEQuestion.QuestionCallBack(FEShop.GoToShop), openData, true, FEQuestion.Characters.Coach);
	}

	/// <summary>
	/// Answer 2 is the second (confirm) button. spend stores the price before the reset: the first
	/// UpdateAutoBuy call re-runs the cheapest-first plan with that amount as budget and applies
	/// it. After total is cleared, the second call recalculates for the new state.
	/// </summary>
	private void ConfirmAutoUpgradeMax( int answer, object userData )
	{
		if (answer == 2)
		{
			bool spent = false;
			int spend = total;

			if (total > 0 && FEInfoBar.Instance.CanWeAfford(total, "NC"))
				spent = FEInfoBar.Instance.SpendCoins(total);

			if (spent)
			{
				UpdateAutoBuy(spend);
				total = 0;
				UpdateAutoBuy(0);
				FESpecialOffer.PurchaseMade(false);
				PurchaseOrFitCompletedContinue();
			}
		}
	}

	/// <summary>
	/// Asks the mechanic to confirm spending total coins on the cheapest-first upgrade plan.
	/// </summary>
	void AutoUpgradeMax( UIUser user )
	{
		if (total > 0)
		{
			string message = string.Format(Language.Get("AutoUpgradeConfirmMaxSpend"), SpecialChars.CoinDyslexic(false) + SpecialChars.MakeYellow(total.ToString()));
			FEQuestion.Instance.Ask(message, Language.Get("Cancel"), Language.Get("ButtonOk"), ConfirmAutoUpgradeMax, null, true, FEQuestion.Characters.Mechanic);
		}
	}

	/// <summary>
	/// The primary currency takes precedence. The secondary-currency prompt is used only when total
	/// is 0, and it goes through the longer Ask overload.
	/// </summary>
	void AutoUpgrade( UIUser user )
	{
		string message = string.Empty;
		if (total > 0)
		{
			message = string.Format(Language.Get("AutoUpgradeConfirm"), SpecialChars.CoinDyslexic(false) + SpecialChars.MakeYellow(total.ToString()));
			FEQuestion.Instance.Ask(message, Language.Get("Cancel"), Language.Get("ButtonOk"), ConfirmAutoUpgrade, null, true, FEQuestion.Characters.Mechanic);
		}
		else if (total2 > 0)
		{
			message = string.Format(Language.Get("AutoUpgradeConfirm"), SpecialChars.CoinDyslexic(false) + SpecialChars.MakeRed(total2.ToString()));
			FEQuestion.Instance.Ask(message, Language.Get("Cancel"), Language.Get("ButtonOk"), string.Empty, ConfirmAutoUpgrade, null, true, FEQuestion.Characters.Mechanic, true);
		}
	}

	/// <summary>
	/// After spending, it unlocks each missing level of every requested part on the current bike.
	/// It then fits the requested level, unless betterAllowed is set and the fitted level already
	/// reaches it.
	/// </summary>
	private void ConfirmAutoUpgrade( int answer, object userData )
	{
		if (answer == 2)
		{
			bool spent = false;

			if (total > 0)
			{
				if (FEInfoBar.Instance.CanWeAfford(total, "NC"))
					spent = FEInfoBar.Instance.SpendCoins(total);
			}
			else if (total2 > 0)
			{
				if (FEInfoBar.Instance.CanWeAfford2(total2, "NK"))
					spent = FEInfoBar.Instance.SpendCoins2(total2);
			}

			if (spent)
			{
				TFBikeDefinition currentBike = TFBikeManager.Instance.CurrentBike;
				foreach (OpenShopPart shopPart in openData.parts)
				{
					int level = shopPart.part.MaxLevelOwned(currentBike);
					while (level < shopPart.level)
					{
						++level;
						Debug.Log("Unlock " + shopPart.part.bitmap.name + " " + level);
						shopPart.part.Unlock(currentBike, level);
					}
					// Example: requested 3 with betterAllowed and fitted 4 keeps level 4. With
					// betterAllowed false, it fits level 3.
					if (shopPart.betterAllowed == false || (shopPart.part.FittedLevel(currentBike) < shopPart.level))
					{
						Debug.Log("Fit " + shopPart.part.bitmap.name + " " + shopPart.level);
						shopPart.part.Fit(currentBike, shopPart.level);
					}
				}
				FESpecialOffer.PurchaseMade(false);
				PurchaseOrFitCompletedContinue();
			}
		}
	}	

	/// <summary>
	/// Pre-caches the full-screen advert that leaving may show. It does nothing when the id is null
	/// or empty.
	/// </summary>
	private void CacheLeaveAdvert()
	{
		// cache leave advert if we may show that!
		string id = GetAdvertID();

		if (id != null && id.Length > 0)
		{
			Advertising.Instance.CacheFullScreen(id, false);
		}
	}

	/// <summary>
	/// In IAP mode it hides the popup, and OnIAPClosed runs when the hide completes.
	/// </summary>
	private void OnBeginLeave()
	{
		if (IAP)
		{
			FEPopUp.Instance.Hide(OnIAPClosed);
		}
	}

	/// <summary>
	/// The static observer is cleared after the call, so each registration fires at most once.
	/// </summary>
	private void OnIAPClosed( object userData )
	{
		// inform observers
		if (onIAPClosed!=null)
		{
			onIAPClosed();
		}
		onIAPClosed = null;
	}

	/// <summary>
	/// Uses the area's leaveAdvert only when the server stat enables it. In IAP mode it is replaced
	/// by a fixed id per currency area, and it stays empty for any other IAP area.
	/// </summary>
	private string GetAdvertID()
	{
		string id = string.Empty;

		if (currentArea != null && ServerStats.GetInt("ShowAdLeavingNonIAPShop", 0) != 0)
		{
			id = currentArea.leaveAdvert;
		}
		if (IAP)
		{
			if (IAPArea == IAPItem.Areas.Coins)
				id = "ShopLeaveCoins";
			else if (IAPArea == IAPItem.Areas.Coins2)
				id = "ShopLeaveCoins2";
			else if (IAPArea == IAPItem.Areas.Petrol)
				id = "ShopLeavePetrol";
		}

		Debug.Log("GetAdvertID=" + id);
		return id;
	}

	/// <summary>
	/// Fires cantAfford only when the current item is still needed and neither positive cost fits
	/// the balance. For example, cost 500 with 300 coins and no secondary cost fires the callback.
	/// </summary>
	private void ConsiderCantAfford()
	{
		// if what we're buying is still awaiting purchase
		// fire the cant afford message
		if (IsNeeded(currentItem) == null)
			return;

		if (openData == null || openData.cantAfford == null)
			return;

		bool canAfford = false;
		if (currentItem.CurrentCost > 0 && currentItem.CurrentCost <= FEInfoBar.Instance.Coins)
			canAfford = true;
		if (currentItem.CurrentCost2 > 0 && currentItem.CurrentCost2 <= FEInfoBar.Instance.Coins2)
			canAfford = true;

		if (canAfford == false)
			openData.cantAfford(currentItem);
	}

	/// <summary>
	/// The cant-afford check runs before openData may be cleared. The request is dropped, and the
	/// advert considered, only when the history's last move direction is negative.
	/// </summary>
	private void OnLeave()
	{
		ConsiderCantAfford();
		FEInfoBar.coinsChanged -= OnCoinsChange;

		string id = GetAdvertID();

		if (currentArea != null)
		{
			currentArea.LeaveArea(currentItem);
		}

		IAPItems.Instance.itemsChanged -= IAPItemsChanged;
		openedOnArea = null;

		if (UtilsHistory.Instance.LastMoveDirection < 0)
			openData = null;

		if (UtilsHistory.Instance.LastMoveDirection < 0)
		{
			Debug.Log("Leave Shop");
			FEInfoBar.Instance.ConsiderAdvert(id, anythingBought);
		}
	}

	/// <summary>
	/// Uses the FEShop on the loaded "ShopIAP" scene. The intro text key is "Shop" followed by the
	/// area name.
	/// </summary>
	public static void OpenIAPShop( IAPItem.Areas area )
	{
		FEShop shop = UtilsScene.GetLoadedScene("ShopIAP").GetComponent<FEShop>();
		shop.introText.Text = Language.Get("Shop" + area.ToString());
		shop.DoOpenIAPShop(area);
	}

	/// <summary>
	/// Destroys the item GameObjects, not just the list entries. This suits the generated IAP
	/// items.
	/// </summary>
	private void DeleteItems()
	{
		foreach( ShopItem item in items )
			Destroy(item.gameObject);
		items.Clear();
	}

	/// <summary>
	/// userData carries the area boxed as its enum value. It is unboxed through int here.
	/// </summary>
	private void RetryOpenIPAQn( int answer, object userData )
	{
		if (answer == 2)
		{
			IAPItem.Areas area = (IAPItem.Areas)(int)userData;
			DoOpenIAPShop(area);
		}
	}
	
	/// <summary>
	/// Requires network reachability and at least one validated IAP item; otherwise it offers a
	/// retry. If the popup is already the current history entry, it rebuilds only when the area
	/// changed. Otherwise it subscribes to item changes and pops the screen up, and OnEnter builds
	/// the items.
	/// </summary>
	private void DoOpenIAPShop( IAPItem.Areas area )
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			FEQuestion.Instance.Ask(Language.Get("IAPRequiresInternet"), Language.Get("Cancel"), Language.Get("Retry"), RetryOpenIPAQn, area, true, FEQuestion.Characters.None);
			return;
		}

		if (IAPItems.Instance.validated.Count <= 0)
		{			
			IAPItems.Instance.RetryFetch();
			FEQuestion.Instance.Ask(Language.Get("NoIAPItems"), Language.Get("Cancel"), Language.Get("Retry"), RetryOpenIPAQn, area, true, FEQuestion.Characters.None);
			return;
		}

		// Check if already on this area
		if (UtilsHistory.Instance.CurrentHistory() == gameObject)
		{			
			if (IAPArea != area)
			{
				IAPArea = area;
				DeleteItems();
				pages.ResetPages();
				IAPItemsChanged();
			}
		}
		else
		{
			DeleteItems();
			// Removed again in OnLeave.
			IAPItems.Instance.itemsChanged += IAPItemsChanged;
			IAPArea = area;
			
			UtilsHistory.Instance.PopUp("ShopIAP", 0.0f, 0.5f);
		}
	}

	/// <summary>
	/// Hides the status, the normal contents and the ok button, so a question dialog can take the
	/// popup.
	/// </summary>
	public void HideReadyForQuestion()
	{
		statusMessage.gameObject.SetActive(false);
		hideIfDisplayingStatus.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
	}

	public void HackHidePurchasing()
	{
		statusMessage.Text = string.Empty;
	}

	/// <summary>
	/// The okButton parameter shadows the field, so this.okButton is the GameObject. There are
	/// three layouts: ok button with tall popup, status only, or default contents with intro and
	/// back restored.
	/// </summary>
	public void ShowStatus( bool show, string message, bool okButton )
	{
		Debug.Log("ShowStatus " + show + ", " + message + ", " + okButton);
		statusMessage.gameObject.SetActive(show);
		hideIfDisplayingStatus.gameObject.SetActive(!show);
		if (show)
		{
			statusMessage.Text = message;
		}

		if (this.okButton)
		{
			// move ok button off screen so that it does look nice
			Vector3 pos = okButtonLocalPos;
			// Moves the button 600 units down when it is not needed.
			if (!okButton)
				pos.y -= 600;
			// Stops any running ok-button tween first, so two tweens do not drive the same
			// position.
			if (okTween != null)
				okTween.destroy();
			okTween = Go.to(this.okButton.transform, 0.5f, new GoTweenConfig().localPosition(pos, false).setEaseType(GoEaseType.QuartInOut));

			this.okButton.gameObject.SetActive(okButton);
		}

		// Choose popup height
		if (okButton)
		{
			FEPopUp.Instance.TweenHeightTo(heightOk);
			statusMessage.transform.localPosition = new Vector3(0.0f, statusYWithOk, 0.0f);
		}
		else if (show)
		{
			statusMessage.transform.localPosition = Vector3.zero;
			FEPopUp.Instance.TweenHeightTo(heightStatus, null);
		}
		else
		{
			FEPopUp.Instance.TweenHeightTo(popUpHeight, null);
			if (introText)
				introText.gameObject.SetActive(true);
			if (backButton)
				backButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds the popup items from the validated IAP list, keeping those available in the current
	/// IAPArea. Each becomes a new child GameObject with ShopItem and FEShopIAP. The button label
	/// depends on the item type: accept, earn, watch, or buy by default. If nothing is validated,
	/// the store status text is shown instead.
	/// </summary>
	private void IAPItemsChanged()
	{
		if (IAPItems.Instance.validated.Count > 0)
		{
			IAPItems.Instance.CheckIfNeedToAddLocalItems();
			ShowStatus(false, string.Empty, false);

			DeleteItems();
			foreach( IAPItem item in IAPItems.Instance.validated )
			{
				if (item.IsAvailiable() && item.Area == IAPArea)
				{
					GameObject go = new GameObject(item.id, typeof(ShopItem), typeof(FEShopIAP));
					go.transform.parent = transform;

					ShopItem shopItem = go.GetComponent<ShopItem>();
					shopItem.Description = item.description;
					shopItem.Title = item.name;
					shopItem.bitmap = item.bitmap;
					shopItem.overlay = item.overlay;
					shopItem.overlayPos = item.OverlayPos;
					shopItem.overlayScale = item.OverlayScale;
					shopItem.timeLimit = item.OfferEndTime();
					shopItem.consumable = item.Consumable;
					shopItem.cashCost = item.price;
					shopItem.coins2 = item.coins2;
					shopItem.purchaseButtonTextID = "ButtonBuy";
					shopItem.sortvalue = item.SortValue;
					shopItem.stampMessage = item.StampMessage;
					shopItem.item = item;
					if (item.Item == IAPItem.Items.FreePetrol ||
						item.Item == IAPItem.Items.SponsorCoins)
					{
						shopItem.purchaseButtonTextID = "ButtonAccept";
					}
					if (item.Item == IAPItem.Items.OfferWall || 
							item.Item == IAPItem.Items.PetrolAdvert)
					{
						shopItem.purchaseButtonTextID = "ButtonEarn";
					}
					if (item.Item == IAPItem.Items.WatchVideo)
					{
						shopItem.purchaseButtonTextID = "ButtonWatch";
					}

					items.Add(shopItem);

					FEShopIAP shopIap = go.GetComponent<FEShopIAP>();
					shopIap.item = item;
				}
			}
			items.Sort();
			ItemsUpdated();
		}
		else
		{
			ShowStatus(true, IAPItems.Instance.status, false);
		}
	}

	public void ItemsUpdated()
	{
		ItemsUpdated(true);
	}

	/// <summary>
	/// Keeps the current page when changePage is false and that page still exists. Otherwise it
	/// walks to the first purchasable item: a non-local IAP, an IAP with coins2, or a priced normal
	/// item. When item 0 is NoAdverts it walks to the second. If none is found, it falls back to
	/// the last NoAdverts page, or 0. FindFirstHighlight, then movingBackFrom, may override the
	/// choice.
	/// </summary>
	public void ItemsUpdated( bool changePage )
	{
		pages.ResetPages();
		pages.numPages = items.Count;
		int newPage = Mathf.RoundToInt(pages.curPage);
		int countCoinsAvailable = 1;
		FEShopIAP shopIap = items.Count > 0 ? items[0].GetComponent<FEShopIAP>() : null;
		if (shopIap != null && shopIap.item.Item == IAPItem.Items.NoAdverts)
		{
			// we have no-advert item on first screen, so we will 
			// keep showing pack with coins as the first item that can be 
			// purchased with coins until there are two items affordable at once
			countCoinsAvailable = 2;
		}

		// Example: [NoAdverts, free local, pack A, pack B] starts the count at 2. Index 0 records
		// lastPage=0, index 1 is skipped, index 2 brings the count to 1, and index 3 brings it to
		// 0, so page 3 is chosen.
		if (changePage || newPage > items.Count - 1)
		{
			int lastPage = 0;
			for (newPage = 0; newPage < items.Count; ++newPage)
			{
				shopIap = items[newPage].GetComponent<FEShopIAP>();
				if (shopIap != null)
				{
					if (shopIap.item.Item == IAPItem.Items.NoAdverts)
					{
						lastPage = newPage;
					}
					else if (shopIap.item.local == false || shopIap.item.coins2 > 0)
					{
						--countCoinsAvailable;
						if (countCoinsAvailable == 0)
							break;
					}
				}
				else
				{
					if (items[newPage].CurrentCost > 0 || items[newPage].CurrentCost2 > 0)
					{
						--countCoinsAvailable;
						if (countCoinsAvailable == 0)
							break;
					}
				}
			}
			if (newPage == items.Count)
			{
				newPage = lastPage;
			}
			if (currentArea != null)
			{
				newPage = currentArea.FindFirstHighlight(this, newPage);
			}
			if (movingBackFrom != null && items.Contains(movingBackFrom))
			{
				newPage = items.FindIndex( p=> p==movingBackFrom );
			}
			movingBackFrom = null;
		}
		pages.SetScrollPos(newPage);
	}

	/// <summary>
	/// Returns 1 when the item has any positive cost or a cash price; otherwise -1.
	/// </summary>
	float CanBuy( ShopItem item )
	{
		return (item.CurrentCost > 0 || item.CurrentCost2 > 0 || (item.cashCost!=null && item.cashCost.Length>0)) ? 1 : -1;
	}

	/// <summary>
	/// Empty text hides the buy button. Locked buyable items show the purchase label; everything
	/// else shows the owned label.
	/// </summary>
	string ContinueText( ShopItem item )
	{	
		if (item.IsAvailableToPurchase() == false)
			return string.Empty;
		
		if (CanBuy(item) == 1 && item.IsUnlocked() == false)
		{
			return item.purchaseButtonTextID;
		}
		else
		{
			return item.ownedButtonTextID;			
		}
	}

	/// <summary>
	/// Coin cost as text when positive; otherwise the cash price string.
	/// </summary>
	string LearnFor(ShopItem item)
	{
		if (item.CurrentCost > 0)
			return "" + item.CurrentCost;
		return item.cashCost;
	}

	/// <summary>
	/// Clamps the index into range. An empty items list still fails, because the index then becomes
	/// -1.
	/// </summary>
	public ShopItem GetItem( int index )
	{
		index = Mathf.Max(0, index);
		index = Mathf.Min(items.Count-1, index);
		return items[index];
	}

	/// <summary>
	/// page is fractional while scrolling. pct is 1 on a page and 0 half way between pages; for
	/// example, page 2.25 gives newPage 2 and pct 0.5. The neighbour being approached decides the
	/// fades: button text fades only if its label differs, and the background fades only if the
	/// neighbour has no button.
	/// </summary>
	private void OnSetScrollPos( TFPages pages, float page )
	{
		int newPage = Mathf.RoundToInt(page);
		if (newPage >= 0 && newPage < items.Count)
		{
			PlayNewItemSound(currentItem, items[newPage]);
			currentItem = items[newPage];
			float pct = 1.0f-Mathf.Abs(page - newPage)*2;
			// Pages outside the range TFPages shows are fully transparent.
			if (newPage < pages.minPage || newPage >= pages.minPage+pages.numPages)
			{
				pct = 0.0f;
			}
			if (description != null)
			{
				description.Color = UtilsColor.ReplaceAlpha(description.Color, pct);
				description.Text = (items[newPage].Description);
			}
			string continueText = ContinueText(items[newPage]);
			string continueTextAlt = continueText;
			if (page < newPage && newPage > 0)
			{
				continueTextAlt = ContinueText(items[newPage-1]);
			}
			else if (page > newPage && newPage < items.Count-1)
			{
				continueTextAlt = ContinueText(items[newPage+1]);
			}
			float buyTextAlpha = 1.0f;
			if (continueText != null && continueText.CompareTo(continueTextAlt)!=0)
			{
				buyTextAlpha = pct;
			}
			float buyBGAlpha = 1.0f;
			if (continueText == null || continueText.Length == 0)
			{
				buyBGAlpha = 0.0f;
			}
			else
			{
				float diff = Mathf.Abs(page - newPage)*2;
				if (continueTextAlt == null || continueTextAlt.Length==0)
				{
					buyBGAlpha = Mathf.Lerp(1.0f, 0.0f, diff);
				}
				else
				{
					buyBGAlpha = 1.0f;
				}
			}
			if (buyBG)
			{
				buyBG.Color = UtilsColor.ReplaceAlpha(buyBG.Color, buyBGAlpha);
				buyBG.gameObject.SetActive(buyBGAlpha != 0.0f);
			}
			if (description != null)
			{
				description.Color = UtilsColor.ReplaceAlpha(description.Color, pct);
			}
			buyText.Color = UtilsColor.ReplaceAlpha(buyText.Color, buyTextAlpha);
			buyText.Text = Language.Get(continueText);
			if (buyIcon)
			{
				buyIcon.Color = UtilsColor.ReplaceAlpha(buyIcon.Color, buyTextAlpha);
			}

			// special case for bike, we compare it with the bike selected and display a message accordingly
			ShopItemBike bikeItem = currentItem as ShopItemBike;
			
			string bestMessage = string.Empty;
			bool showAsDoubleTitle = currentArea==bikesArea;
			showAsDoubleTitle = false;
			if (titleText)
				titleText.gameObject.SetActive(!showAsDoubleTitle);
			if (titleSplitLeftText)
			{
				titleSplitLeftText.gameObject.SetActive(showAsDoubleTitle);
				titleSplitRightText.gameObject.SetActive(showAsDoubleTitle);
			}
			if (bikeItem != null)
			{
				// Recomputed on every bike page, so the trial button follows the bike being
				// viewed.
				UpdateAutoBuy(0);
				titleSplitLeftText.Text = Language.Get("BikeNRideTier");
				titleSplitRightText.Text = bikeItem.definition.tier.ToString();

				if (bikeItem.definition.bestMessage.Length > 0 &&
				    bikeItem.definition.id == 9)
					bestMessage = string.Format(Language.Get(bikeItem.definition.bestMessage),bikeItem.definition.tier);
			}
			ShowBestBike( (bestMessage.Length > 0), false, bestMessage);
		}

	}

	/// <summary>
	/// Only Automatic is handled differently in Continue; Primary and Secondary take the same path
	/// there.
	/// </summary>
	public enum BuyMethods
	{
		Automatic,
		Primary,
		Secondary,
	}

	/// <summary>
	/// In IAP mode, items with no secondary cost start a store purchase by messaging the item, and
	/// show "Purchasing". Otherwise the scroll snaps to the nearest page. Stunts and locked priced
	/// items that need confirmation first require a tier-1 bike, unless that is what is being
	/// bought. Automatic buys the player can afford clear cantAfford and ask for confirmation.
	/// Other priced items ask, or only run the affordability check, depending on a server stat.
	/// </summary>
	public void Continue( BuyMethods method )
	{
		// IAP items priced in the secondary currency take the in-game coin path below.
		if (IAP && currentItem.CurrentCost2<=0)
		{
			ShowStatus(true, Language.Get("Purchasing"), false);

			currentItem.gameObject.SendMessage("SelectedInShop", this, SendMessageOptions.DontRequireReceiver);
			if (introText)
				introText.gameObject.SetActive(false);
			if (backButton)
				backButton.gameObject.SetActive(false);
		}
		else
		{
			pages.SetScrollPos(Mathf.RoundToInt(pages.curPage));

			if (currentItem is ShopItemStunt)
			{
				ShopItemStunt stunt = currentItem as ShopItemStunt;
				if (BaseBikeOwned() == false && !IsPurchasingFirstBike())
				{
					FEQuestion.Instance.Ask(Language.Get("ShopNeedBikeBeforeStunt"), Language.Get("Ok"), null, null);
				}
				else if (TFStunts.IsStuntAvailableForPurchase(stunt.stunt, stunt.stuntStage))
				{
					TFStuntTutorial.SetStuntInfo(currentItem);
					PurchaseOrFitCompleted();
				}
			}
			else
			{
				// if upgrading a bike part, make sure we're purchasing a bike were currently happy with
				// to avoid accidentally purchasing something we can't use
				if (!currentItem.IsUnlocked() && (currentItem.coins > 0 || currentItem.coins2 > 0) && currentItem.RequireConfirmation())
				{
					if (BaseBikeOwned() == false && !IsPurchasingFirstBike())
					{
						if (currentItem is ShopItemBike)
						{
							FEQuestion.Instance.Ask(Language.Get("ShopNeedBaseBike"), Language.Get("Ok"), null, null);
						}
						else
						{
							FEQuestion.Instance.Ask(Language.Get("ShopNeedBikeFirst"), Language.Get("Ok"), null, null);
						}
					}
					else
					{
						int coins = FEInfoBar.GetCoins();
						int coins2 = FEInfoBar.GetCoins2();
						bool answerNoMoney = false;
						if (method == BuyMethods.Automatic)
						{
							if (currentItem.CurrentCost > 0 && currentItem.CurrentCost <= coins)
								answerNoMoney = true;
							if (currentItem.CurrentCost2 > 0 && currentItem.CurrentCost2 <= coins2)
								answerNoMoney = true;
						}
						if (answerNoMoney == false)
						{
							bool doCoinPurchase = true;
							if (doCoinPurchase)
							{
								if (ServerStats.GetInt("AllwaysShowShopConfirm", 1)==1)
								{
									FEShopAreYouSure.Instance.Ask(currentItem, ConfirmPurchaseComplete);
								}
								else
								{
									if (currentItem.CurrentCost2 > 0)
										FEInfoBar.Instance.CanWeAfford2(currentItem.CurrentCost2, "NK");
									else if (currentItem.CurrentCost > 0)
										FEInfoBar.Instance.CanWeAfford(currentItem.CurrentCost, "NC");
								}
							}
						}
						else
						{
							// clear the callback to cancel the request to purchase that item
							if (openData != null)
								openData.cantAfford = null;
							// opens the appropriate question
							FEShopAreYouSure.Instance.Ask(currentItem, ConfirmPurchaseComplete);
						}
					}
				}
				else
				{
					PurchaseOrFitCompleted();
				}
			}
		}
	}

	/// <summary>
	/// Same condition as in ConsiderCantAfford, without the affordability test.
	/// </summary>
	private void CallCantAfford()
	{
		if (IsNeeded(currentItem) != null && openData != null && openData.cantAfford != null)
			openData.cantAfford(currentItem);
	}

	/// <summary>
	/// A tier-1 bike counts as the first bike, so buying one is allowed without owning a base bike.
	/// </summary>
	private bool IsPurchasingFirstBike()
	{
		ShopItemBike shopBike = currentItem as ShopItemBike;
		if (shopBike != null)
		{
			return shopBike.definition.tier == 1;
		}
		return false;
	}

	/// <summary>
	/// True if any tier-1 bike is owned. Every tier-1 entry is assumed to be a ShopItemBike.
	/// </summary>
	public bool BaseBikeOwned()
	{
		List<ShopItem> bikes = GetTierBikes(1);
		foreach( ShopItem item in bikes )
		{
			ShopItemBike shopBike = item as ShopItemBike;
			if (shopBike.definition.IsOwned)
				return true;
		}
		return false;
	}

	public void ConfirmPurchaseComplete( bool purchased )
	{
		if (purchased)
			PurchaseOrFitCompleted();
	}

	/// <summary>
	/// The components on the item's GameObject handle SelectedInShop. The shared bookkeeping then
	/// runs.
	/// </summary>
	public void PurchaseOrFitCompleted()
	{
		currentItem.gameObject.SendMessage("SelectedInShop", this, SendMessageOptions.DontRequireReceiver);

		PurchaseOrFitCompletedContinue();
	}

	/// <summary>
	/// With a needed list, the bought item is removed from it. An "or" request clears the whole
	/// list, and the callback fires once the list is empty. Without a needed list, any purchase
	/// fires the callback. moreNeeded is cleared before that call, so the callback can call
	/// SetMoreNeeded to ask for a page refresh.
	/// </summary>
	public void PurchaseOrFitCompletedContinue()
	{
		TFLevelManager.Instance.ResetLevelStats();

		if (openData != null)
		{
			if (openData.needed != null)
			{
				// remove purchased item from needed list
				if (openData.needed.Contains(currentItem))
				{
					openData.needed.Remove(currentItem);
					
					if (openData.orThisEnabled)
					{
						openData.needed.Clear();
					}
					
					if (openData.needed.Count == 0 && openData.neededCallback != null)
					{
						openData.neededCallback(openData.neededUserData);
					}
					
					pages.ResendOnSetUpPage();
				}
			}
			else
			{
				moreNeeded = true;
				if (openData.neededCallback != null)
				{
					moreNeeded = false;
					openData.neededCallback(openData.neededUserData);
				}
				if (moreNeeded)
				{
					pages.ResendOnSetUpPage();
				}
			}
		}
	}

	/// <summary>
	/// Returns the label to show when the item is still required, or null. For requested parts, it
	/// gives the needed label when the fitted level falls short, or differs while better is not
	/// allowed. For example, fitted 2 and requested 3 gives a label; fitted 4 and requested 3 with
	/// betterAllowed gives null.
	/// </summary>
	public string IsNeeded( ShopItem item  )
	{
		if (openData != null)
		{
			if (openData.needed != null && openData.needed.Contains(item))
			{
				return (openData.orThisEnabled && openData.needed[0] != item) ? Language.Get("ItemNeededOr") : Language.Get("ItemNeeded");		
			}
			else
			{
				ShopItemBikePart shopPart = item as ShopItemBikePart;
				if (shopPart != null && shopPart.bikeItem.definition == openData.bike)
				{
					// openData.parts must be non-null when openData.bike matches this part's bike.
					foreach( OpenShopPart osp in openData.parts )
					{
						if (osp.part == shopPart.definition)
						{
							int fittedLevel = shopPart.definition.FittedLevel(shopPart.bikeItem.definition);
							if (fittedLevel != osp.level)
							{
								if (fittedLevel < osp.level || osp.betterAllowed == false)
								{
									if (shopPart.showLevel == osp.level)
										return Language.Get("ItemNeeded");
									else
										return string.Format(Language.Get("ItemLevelNeeded"), osp.level);
								}
							}
							
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Stops the previous item's sound only when the two items are siblings in the same area. The
	/// new item's sound always starts.
	/// </summary>
	private void PlayNewItemSound( ShopItem prevItem, ShopItem newItem  )
	{
		if (prevItem!=newItem && prevItem!=null && newItem!=null && prevItem.transform.parent==newItem.transform.parent)
		{
			prevItem.StopItemSound();
		}
		if (newItem!=null)
			newItem.PlayItemSound();
	}

	/// <summary>
	/// Store purchase result. Success shows the message, resets the purchase-prompt tracking and
	/// closes the popup. A failure of a store item, or of an item with no IAP data, shows the
	/// message with an ok button. A local item with no message quietly returns to the item list.
	/// </summary>
	public void PurchaseComplete( bool success, string message )
	{
		if (success)
		{
			anythingBought = true;
			ShowStatus(true, message!=null && message.Length>0 ? message : Language.Get("PurchaseComplete"), false);
			FESpecialOffer.PurchaseMade(IAP);
			TDPlayerPrefs.SetInt("SuggestBuyJumpTally", 0);
			ResetWhatWeKnowWeCanAfford();
			UtilsHistory.Instance.GoBack();
		}
		else
		{
			IAPItem iapItem = null;
			if (currentItem != null)
			{
				FEShopIAP shopItem = currentItem.GetComponent<FEShopIAP>();
				if (shopItem != null)
				{
					iapItem = shopItem.item;
				}
			}
			if (iapItem==null || iapItem.local==false)
			{
				ShowStatus(true, message!=null && message.Length>0 ? message : Language.Get("PurchaseCanceled"), true);
			}
			else
			{
				if (message!=null && message.Length>0)
				{
					ShowStatus(true, message, true);
				}
				else
				{
					ShowStatus(false, string.Empty, false);
				}
			}
		}
	}

	public void OkButton()
	{
		ShowStatus(false, string.Empty, false);
	}

	/// <summary>
	/// When the current area has a parent ShopItem and is not the area the shop opened on, it
	/// slides right and enters the parent. SwitchAreaBack then scrolls to the area just left.
	/// Otherwise it leaves the shop screen.
	/// </summary>
	public void OnBack()
	{
		// if backing from a substory, that story becomes our area (substory inception)
		ShopItem area = currentArea.transform.parent.GetComponent<ShopItem>();
		if (area != null && currentArea != openedOnArea)
		{
			SetNextArea(area);
			Vector3 target = defaultPos;
			target.x = width;
			TFSoundMgr.Instance.PlayFESound( "General_SlideBack", 1.0f, 1.0f );
			Go.to(transform, 0.3f, new GoTweenConfig()
							.localPosition(target, false)
							.setEaseType(GoEaseType.QuadIn)
							.onComplete(SwitchAreaBack));
		}
		else
		{
			UtilsHistory.Instance.GoBack(0.0f, 0.5f);
		}
	}

	/// <summary>
	/// Static flag read by PurchaseOrFitCompletedContinue when there is no needed list. Callbacks
	/// set it through SetMoreNeeded.
	/// </summary>
	private static bool moreNeeded;

	public static void SetMoreNeeded()
	{
		moreNeeded = true;
	}


	public class OpenShopData
	{
		public delegate bool CantAffordNeededItemDelegate( ShopItem item );

		public UIUser user;
		public ShopAreas root;					// shoproot to open to
		public TFStunts.StuntDef stunt;			// OR stunt to open to
		public TFBikeDefinition bike;			// OR specified bike upgrades
		public List<OpenShopPart> parts;			// and parts
		public int partlevel;					// and part level
		public List<ShopItem> needed;			// One or more items required
		public NeededPurchasedDelegate neededCallback; // called when one of/all the listed items is purchased
		public object neededUserData;
		public CantAffordNeededItemDelegate cantAfford;	// called when user backs out because he can't afford
		public Action callOnOpen;				// called when the shop screen opens
		public bool orThisEnabled;				// if true then not all neededs are required
		/// <summary>
		/// Question button index that GoToShop accepts. The default 2 matches the second,
		/// confirming button.
		/// </summary>
		public int answer = 2;
	}

	public class OpenShopPart
	{
		public TFBikeDefinition.BikePart part;
		public int level;
		/// <summary>
		/// When true, a higher fitted level also satisfies the request.
		/// </summary>
		public bool betterAllowed = false;
	}

	/// <summary>
	/// Forces answer 2 so that a direct call passes the answer check in the callback form.
	/// </summary>
	static public void GoToShop( OpenShopData openWhere )
	{
		openWhere.answer = 2;
		GoToShop( 2, openWhere );
	}

	public delegate void NeededPurchasedDelegate(object userData);
	
	/// <summary>
	/// Question callback: every answer except data.answer is ignored. If a ShopButton exists it is
	/// pressed first, and the open is delayed by 0.5s.
	/// </summary>
	public static void GoToShop( int answer, object userData )
	{
		OpenShopData data = userData as OpenShopData;
		if (answer != data.answer)
			return;

		FEShop shop = FindShop();
		shop.openData = data;

		GameObject shopButton = GameObject.FindGameObjectWithTag("ShopButton");
		if (shopButton)
		{
			shopButton.SendMessage("OnPress", data.user);
			shop.StartCoroutine(DelayedOpenBikeShop(data, 0.5f));
		}
		else
		{
			shop.StartCoroutine(DelayedOpenBikeShop(data, 0));
		}
	}

	/// <summary>
	/// Opens on the item's parent area and scrolls to the item. Any previous request context is
	/// dropped.
	/// </summary>
	public static void OpenOnItem( ShopItem item )
	{
		FEShop shop = FindShop();
		shop.openData = null;
		shop.openedOnArea = item.transform.parent.GetComponent<ShopItem>();

		movingBackFrom = item;
		UtilsHistory.Instance.GoTo("Shop", 0.0f, 0.5f);
	}

	/// <summary>
	/// Question callback form: opens only on answer 2, with the ShopItem passed as userData.
	/// </summary>
	private static void OpenOnItem( int answer, object userData )
	{
		if (answer == 2)
		{
			ShopItem item = userData as ShopItem;
			OpenOnItem( item );
		}
	}

	/// <summary>
	/// Disables UI updates during the delay, then opens according to data.root. For a requested
	/// bike that is also the current bike and has parts, it opens inside the bike, on the first
	/// requested part or on its first part. Otherwise it scrolls to the bike in the bikes list.
	/// </summary>
	private static IEnumerator DelayedOpenBikeShop( OpenShopData data, float delay )
	{
		LayerMask restore = data.user.layerMask;

		UIUpdate.Instance.Disable();
		yield return new WaitForSeconds(delay);
		UIUpdate.Instance.Enable();

		FEShop shop = FindShop();
		// Assigned again, because openData may have been changed during the delay.
		shop.openData = data;

		switch (data.root)
		{
			case ShopAreas.Home:
			{
				shop.openedOnArea = shop.shopRoot;
				UtilsHistory.Instance.GoTo("Shop", 0.0f, 0.5f);
				break;
			}
			case ShopAreas.Stunts:
			{
				shop.DoOpenStuntShop(data);
				break;
			}
			case ShopAreas.Bikes:
			{
				ShopItemBike.CreateBikeItems(shop.bikeItemsParent.transform);
				shop.openedOnArea = shop.bikesArea.GetComponent<ShopItem>();
				// if it is specified, jump to the bike and upgrades
				if (data.bike != null)
				{
					foreach( Transform c in shop.bikesArea.transform )
					{
						ShopItemBike bikeItem = c.GetComponent<ShopItemBike>();
						if (bikeItem && bikeItem.definition == data.bike)
						{
							if (data.parts!=null && TFBikeManager.Instance.CurrentBike == data.bike)
							{
								if (data.parts.Count > 0)
								{
									shop.openedOnArea = bikeItem;
									foreach( ShopItemBikePart part in bikeItem.parts )
									{
										if (part.definition == data.parts[0].part)
											movingBackFrom = part;
									}
								}
								else
								{
									shop.openedOnArea = bikeItem;
									movingBackFrom = bikeItem.parts[0];
								}
							}
							else
							{
								movingBackFrom = bikeItem;
							}
						}
					}
				}
				UtilsHistory.Instance.GoTo("Shop", 0.0f, 0.5f);
				break;
			}
		}
	}

	/// <summary>
	/// First validated AllStunts item, or null if the store did not validate one.
	/// </summary>
	public IAPItem GetAllStuntsIAP()
	{
		foreach( IAPItem item in IAPItems.Instance.validated )
		{
			if (item.Item == IAPItem.Items.AllStunts)
				return item;
		}
		return null;
	}

	/// <summary>
	/// Shows the store description and price, and asks whether to buy.
	/// </summary>
	public void OnUnlockAllStunts()
	{
		IAPItem item = GetAllStuntsIAP();
		if (item != null)
		{
			// present user info and invite to purchase
			string prompt = string.Format(Language.Get("BuyAllStunts"), item.description, SpecialChars.MakeYellow(item.price));
			FEQuestion.Instance.Ask(prompt, Language.Get("Cancel"), Language.Get("ButtonBuy"), ConfirmPurchase, item);			
		}
	}

	/// <summary>
	/// Replaces the prompt with a "Purchasing" question with no buttons. The three-argument
	/// PurchaseComplete receives the result.
	/// </summary>
	public void ConfirmPurchase( int answer, object userData )
	{
		if (answer == 2)
		{
			IAPItem item = userData as IAPItem;
			FEQuestion.Instance.Ask(Language.Get("Purchasing"), string.Empty, null, null);
			item.Purchase(PurchaseComplete);
		}
	}

	/// <summary>
	/// Failure text kept until the purchasing question has closed, then shown by PurchasingDone.
	/// </summary>
	string purchaseDoneMessage;
	public void PurchasingDone( int answer, object userData )
	{
		FEQuestion.Instance.Ask(purchaseDoneMessage, Language.Get("Ok"), null, null);
	}

	public void PurchasingCompleted( int answer, object userData )
	{
		ItemsUpdated();
	}

	/// <summary>
	/// On success, all stunts are unlocked when the item reports not owned, and the list is
	/// refreshed after the question closes. On failure, the message is shown once the question has
	/// closed.
	/// </summary>
	public void PurchaseComplete( bool success, string message, IAPItem item )
	{		
		if (success)
		{
			if (item.Owned == false)
			{
				TFStunts.UnlockAll();
				unlockAllStunts.SetActive(false);
				TFMetrics.BuyUnlockAllStunts();
			}
			FEQuestion.Instance.Close(PurchasingCompleted, null);
		}
		else
		{
			// need to clean up the question!
			purchaseDoneMessage = message;
			FEQuestion.Instance.Close(PurchasingDone, item);
		}
	}

	/// <summary>
	/// Most expensive affordable item at the last check. ConsiderPurchasePrompt prompts only when
	/// something dearer becomes affordable.
	/// </summary>
	public static ShopItem lastAffordable = null;
	public static void ResetWhatWeKnowWeCanAfford()
	{
		lastAffordable = FEShop.FindMostExpensiveItemWeCanBuy();
		TDPlayerPrefs.SetInt("SuggestBuyJumpTally", 0);
	}

	private static int countPurchasePromptCalls = 0;

	/// <summary>
	/// Returns false on the first call of the process. Each later call raises a persisted tally.
	/// Once the tally passes the threshold (preference, default from the server, else 10), and a
	/// dearer item than lastAffordable is now affordable, it suggests that item and raises the
	/// threshold. Example: threshold 10 is checked from the 11th tally.
	/// </summary>
	public static bool  ConsiderPurchasePrompt()
	{
		++countPurchasePromptCalls;
		if (countPurchasePromptCalls <= 1)
			return false;

		// the min cost item we can afford
		ShopItem nowAffordable = FEShop.FindMostExpensiveItemWeCanBuy();
		if (nowAffordable == null)
			return false;

		bool didJump = false;
		int jumpTally = TDPlayerPrefs.GetInt("SuggestBuyJumpTally", 0) + 1;
		TDPlayerPrefs.SetInt("SuggestBuyJumpTally", jumpTally);

		int countLong = TDPlayerPrefs.GetInt("SuggestBuyLongCount", ServerStats.GetInt("SuggestBuyLongCount", 10));
		bool passedLa = lastAffordable != null;
		// With the server check off, a missing lastAffordable does not block the prompt.
		if (ServerStats.GetInt("SuggestBuyCheckLA", 0)==0)
		{
			passedLa = true;
		}
		if (jumpTally > countLong && passedLa)
		{
			if (lastAffordable == null || nowAffordable.CurrentCost > lastAffordable.CurrentCost)
			{
				// is sufficiently expensive to be worth mentioning?
				FEQuestion.Instance.Ask(nowAffordable.SuggestPurchaseString(), Language.Get("Mechanic_Ignore"), Language.Get("ButtonOk"), OpenOnItem, nowAffordable, true, nowAffordable.GetSuggestCharacter());
				didJump = true;
				IncrementInterval( "SuggestBuyLongCount", 200.0f );
			}
		}
		lastAffordable = nowAffordable;
		return didJump;
	}

	/// <summary>
	/// Threshold = min(max, threshold + increment), truncated to int; then the increment is
	/// multiplied by the scale. Example: 10, increment 5, scale 2 and max 200 give 15 with
	/// increment 10, then 25 with increment 20.
	/// </summary>
	public static void IncrementInterval( string id, float defaultMax )
	{
		int countLong = TDPlayerPrefs.GetInt(id, ServerStats.GetInt(id, 0));
		float countLongInc = TDPlayerPrefs.GetFloat(id + "Inc", ServerStats.GetFloat(id+"Inc", 0.0f));
		float countLongScale = ServerStats.GetFloat(id+"Scale", 1.0f);
		float countLongMax = ServerStats.GetFloat(id+"Max", defaultMax);

		countLong = (int)Mathf.Min(countLongMax,countLong + countLongInc);
		countLongInc *= countLongScale;

		TDPlayerPrefs.SetFloat(id + "Inc", countLongInc);
		TDPlayerPrefs.SetInt(id, countLong);
	}

	/// <summary>
	/// Instant mode sets the scale at once. Otherwise it tweens only on a change of state: 0.5s
	/// bounce to show, 0.1s linear to hide. The text is set only when showing.
	/// </summary>
	public void ShowBestBike( bool show, bool instant, string message = "" )
	{
		if (bestBike != null)
		{
			Vector3 scale = show ? defaultBestBikeScale : Vector3.zero;
			if (instant)
			{
				bestBike.transform.localScale = scale;
			}
			else
			{
				if (currentShowState != show)
				{
					Go.to(bestBike.transform, show ? 0.5f : 0.1f, new GoTweenConfig().scale(scale, false).setEaseType(show ? GoEaseType.BounceOut : GoEaseType.Linear));
				}
			}
			currentShowState = show;
			if (show)
			{
				bestBike.Text = message;
			}
		}
	}

	/// <summary>
	/// Last requested visibility, used to skip repeat tweens.
	/// </summary>
	private bool currentShowState = false;
}
