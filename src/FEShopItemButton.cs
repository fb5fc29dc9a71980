/*
 * Fills one shop page's card from its ShopItem and passes drag input on to the shop's pages.
 * OnSetUpPage runs when a page is set up. It finds the parent FEShop, then sets the stamp,
 * background, tier, lock, costs, badge, image, texts, need marker and any sale or offer text.
 * Update stays enabled only while a sale timer is still running, and counts it down. Releasing the
 * centred card continues the purchase; releasing another card scrolls to it; gap pages ignore
 * presses.
 */
using UnityEngine;

public class FEShopItemButton : MonoBehaviour
{
	// tier
	public CCText cost;
	public CCText cost2;
	public CCText tier;
	public TDQStretch quad;
	public FEBadge badge;
	public CCText title;
	public CCText description;
	
	// stamp
	public GameObject stamp;
	public CCText stampText;
	
	// deal
	public GameObject saleBar;
	public CCText saleText;
	
	// need
	public GameObject needThis;
	
	// container (hide)
	public GameObject showHide;
	
	// backgrounds
	public TDQStretch background;
	public TDBitmap normalBackground;
	public TDBitmap premiumBackground;
	
	// locked
	public GameObject lockedAtCurrentLevel;
	public CCText lockedText;
	
	// unlocking stunt
	public CCText unlockedText;
	
	/// <summary>
	/// Gap items are placeholders: their content is hidden and presses on them are ignored.
	/// </summary>
	private bool isGap;
	
	private UtilsMultiTransform costMT;
	private UtilsMultiTransform cost2MT;
	
	private CCText needThisText;
	
	private FEShop shop;
	private int itemNo;
	
	/// <summary>
	/// MinValue means there is no timed sale; it is taken from the item's timeLimit only when both
	/// sale widgets exist.
	/// </summary>
	private System.DateTime timeToEnd = System.DateTime.MinValue;
	private string offerText = string.Empty;
	
	
	private void Awake()
	{
		if (needThis) { needThisText = needThis.GetComponentInChildren<CCText>(); }
		
		if (cost) { costMT = cost.GetComponent<UtilsMultiTransform>(); }
		if (cost2) { cost2MT = cost2.GetComponent<UtilsMultiTransform>(); }
	}
	
	private void Init()
	{
		// Walks up the parents, stopping at the first FEShop found or at the root.
		for (Transform parent = transform.parent; shop == null && parent != null; parent = parent.parent)
		{
			if (shop == null)
			{
				shop = parent.gameObject.GetComponent<FEShop>();
			}
		}
		
		if (shop == null) {
			Debug.LogError("Shop not found");
		}
	}
	
	private void OnDrag(UIUser user)
	{
		shop.pages.OnDrag(user);
	}
	private void OnDragUpdate(UIUser user)
	{
		shop.pages.OnDragUpdate(user);
	}
	private void OnDrop(UIUser user)
	{
		shop.pages.OnDrop(user);
	}
	
	private void OnPress(UIUser user)
	{
		if (isGap)
			return;
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayBtnClick();
	}
	
	private void OnRelease(UIUser user)
	{
		if (isGap)
			return;
		
		// An exact match means the card is settled in the centre; while the pages sit between
		// cards, a tap scrolls instead.
		if (shop.pages.curPage == itemNo) {
			shop.Continue(FEShop.BuyMethods.Automatic);
		} else {
			shop.pages.ScrollTo(itemNo);
		}
	}
	
	public void OnSetUpPage(TFPages.SetupPage page)
	{
		Init();
		
		itemNo = page.page;
		// This local shop, taken from the page's user data, is the one used throughout this
		// method; the field found by Init serves the input handlers.
		FEShop shop = (page.userData as GameObject).GetComponent<FEShop>();
		ShopItem item = shop.items[page.page];
		
		Debug.Log("Set " + itemNo + " " + item.name + ", " + item.Title + ", " + item.Description);
		
		isGap = item.isGap;
		if (showHide != null) {
			showHide.SetActive(!isGap);
			if (isGap) return;
		}
		
		if (stamp != null)
		{
			bool hasMessage = item.stampMessage != null && item.stampMessage.Length > 0;
			stamp.SetActive(hasMessage);
			stampText.gameObject.SetActive(hasMessage);
			
			if (hasMessage) {
				stampText.Text = item.stampMessage;
			}
		}
		
		if (normalBackground != null && background != null)
		{
			if (item.isPremium)
			{
				background.Bitmap = premiumBackground;
				title.Color = Color.white;
			}
			else
			{
				background.Bitmap = normalBackground;
				title.Color = Color.black;
			}
		}
		
		Color quadColor = Color.white;
		
		if (tier != null)
		{
			ShopItemBike bike = item as ShopItemBike;
			
			if (bike != null && bike.IsUnlocked())
			{
				tier.gameObject.SetActive(true);
				tier.Text = string.Format(Language.Get("MissionsOf"), UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetNumCompletedChallenges(false, bike.definition.id), UtilsMonoSceneSingleton<TFChallengeMgr>.Instance.GetNumChallenges());
			}
			else {
				tier.gameObject.SetActive(false);
			}
			
			// A bike with a best message gets the premium background even if the item is not
			// premium.
			if (bike != null && bike.definition.bestMessage.Length > 0 && background != null && premiumBackground != null) {
				background.Bitmap = premiumBackground;
				title.Color = Color.white;
			}
		}
		
		ShopItemStunt itemStunt = item as ShopItemStunt;
		if (itemStunt != null && itemStunt.stunt != TFStunts.Stunts.max && lockedAtCurrentLevel != null)
		{
			if (!TFStunts.IsStuntUnlocked(itemStunt.stunt, itemStunt.stuntStage)
				&& !TFStunts.IsStuntAvailableForPurchase(itemStunt.stunt, itemStunt.stuntStage))
			{
				lockedAtCurrentLevel.SetActive(true);
				lockedText.gameObject.SetActive(true);
				lockedText.Text = string.Format(Language.Get("Title_StuntLockedUntilLevel"), TFStunts.GetLevelNeededForStunt(itemStunt.stunt, itemStunt.stuntStage));
				unlockedText.gameObject.SetActive(false);
			}
			else
			{
				lockedAtCurrentLevel.SetActive(false);
			}
		}
		else if (lockedAtCurrentLevel != null) {
			lockedAtCurrentLevel.SetActive(false);
		}
		
		
		// A cash price takes precedence over coin prices and hides the second cost.
		bool hasCashCost = (item.cashCost != null && item.cashCost.Length > 0);
		cost.gameObject.SetActiveRecursively(hasCashCost || item.CurrentCost > 0);
		
		int numCosts = 0;
		
		if (hasCashCost) {
			cost.Text = item.cashCost;
			cost.gameObject.SetActive(true);
			if (cost2 != null) {
				cost2.gameObject.SetActive(false);
			}
		}
		else {
			cost.gameObject.SetActive(item.CurrentCost > 0);
			if (item.CurrentCost > 0) {
				cost.Text = item.CurrentCost.ToString();
				numCosts++;
			}
			if (cost2 != null) {
				cost2.gameObject.SetActive(item.CurrentCost2 > 0);
			}
			if (cost2 != null && item.CurrentCost2 > 0) {
				cost2.Text = item.CurrentCost2.ToString();
				numCosts++;
			}
			// numCosts ends as the number of coin costs minus one, floored at zero: one cost gives
			// layout 0 and two costs give layout 1 for both cost labels.
			if (numCosts > 0) numCosts--;
		}
		
		if (costMT != null) {
			costMT.MoveTo(numCosts);
		}
		if (cost2MT != null) {
			cost2MT.MoveTo(numCosts);
		}
		
		if (badge)
		{
			badge.Number = item.GetNumForBadge(false);
		}
		
		quad.Bitmap = item.bitmap;
		
		if (quad.Bitmap != null) {
			quad.SizeMode = TDQStretch.SizeModes.Scale;
			quad.Size = Vector2.one;
			quad.SizeMode = TDQStretch.SizeModes.Absolute;
		}
		
		quad.Color = quadColor;
		
		quad.AnchorVector = Vector3.one * 0.5f;
		
		Vector2 size = quad.Size;
		
		// Caps the image's longer side at 300; for example, 600x400 is scaled by 0.5 to 300x200.
		if (size.x > 300 || size.y > 300)
		{
			float factor = 300/Mathf.Max(size.x, size.y);
			quad.Size = size * factor;
		}
		
		title.Text = item.Title;
		
		if (description) {
			description.Text = item.Description;
		}
		
		if (needThis)
		{
			string need = shop.IsNeeded(item);
			bool isNeeded = need != null && need.Length > 0;
			needThis.SetActive(isNeeded);
			
			if (isNeeded && needThisText) {
				needThisText.Text = need;
			}
		}
		
		timeToEnd = System.DateTime.MinValue;
		
		if (saleBar && saleText) {
			timeToEnd = item.timeLimit;
		}
		
		string idToCheck = item.uniqueID;
		// Items that link another item use that item's ID, in upper case, for the server offer
		// keys.
		if (item.item != null && item.item.id != null) {
			idToCheck = item.item.id.ToUpper();
		}
		
		offerText = ServerStats.GetString("OfferID_" + idToCheck, string.Empty);
		
		int offerNum = ServerStats.GetInt("OfferNum_" + idToCheck, 0);
		// Offer text can be a language key, and is formatted with offerNum. When there is no offer
		// text but offerNum is positive, the OfferExtraFree string is used instead.
		if (offerText.Length > 0)
		{
			if (Language.ContainsKey(offerText))
				offerText = Language.Get(offerText);
			
			offerText = string.Format(offerText, offerNum);
		}
		else if (offerNum > 0) {
			offerText = string.Format(Language.Get("OfferExtraFree"), offerNum);
		}
		
		if (offerText != null && offerText.Length > 0 && saleText != null && saleBar != null)
		{
			saleText.Text = offerText;
			saleBar.SetActive(true);
		}
		
		// Update runs once now to set the sale bar, and afterwards stays enabled only if the timer
		// is still running.
		bool wantUpdate = timeToEnd > System.DateTime.UtcNow;
		
		Update();
		
		enabled = wantUpdate;
	}
	
	private void Update()
	{
		if (saleBar && saleText)
		{
			bool wantShow = false;
			
			if (timeToEnd > System.DateTime.UtcNow)
			{
				wantShow = true;
				
				int secondsLeft = (int)((timeToEnd - System.DateTime.UtcNow).TotalSeconds);
				
				if (secondsLeft < 0) {
					secondsLeft = 0;
				}
				
				string time = string.Empty;
				
				// Under a minute shows seconds, such as 45s. Otherwise it shows hours and minutes,
				// dropping leftover seconds: 3725 seconds gives 62 minutes, which becomes 1 hour 2
				// minutes and is shown as 1:02.
				if (secondsLeft < 60) {
					time = secondsLeft.ToString()+"s";
				}
				else {
					int minutes = secondsLeft / 60;
					secondsLeft -= (minutes * 60);
					
					int hours = minutes / 60;
					minutes -= (hours * 60);
					
					time = hours.ToString()+":"+minutes.ToString("D2");
				}
				
				saleText.Text = string.Format(Language.Get("RemainingTime"), time);
			}
			else if (offerText != null && offerText.Length > 0) {
				wantShow = true;
			}
			
			saleBar.SetActive(wantShow);
		}
	}
}
