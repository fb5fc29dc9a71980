/*
 * Shows a purchase confirmation popup for one shop item and reports the result through a callback.
 * Ask decides which currency the item can be bought with and fills in the text. It then shows
 * either one buy button or two, and opens the popup. The confirm and cancel handlers hide the
 * popup, and once it is hidden the matching PopupClosed method spends the coins, unlocks the item
 * and calls the callback. confirmItem, buyMethod and onPurchase carry state from Ask to those
 * handlers, so Ask must run first; the confirm path clears the item and callback at its end.
 */
using UnityEngine;

public class FEShopAreYouSure : UtilsMonoSceneSingleton<FEShopAreYouSure>
{
	public CCText confirmText;
	public TDQStretch confirmIcon;
	
	public GameObject oneCurrencyButton;
	public GameObject twoCurrencyButton1;
	public GameObject twoCurrencyButton2;
	public CCText twoCurrencyText1;
	public CCText twoCurrencyText2;
	
	public UtilsMultiTransform cancelButton;	
	public int popUpHeight;
	
	/// <summary>
	/// Set by Ask and read by the confirm and close handlers.
	/// </summary>
	private ShopItem confirmItem;
	private System.Action<bool> onPurchase;
	
	private enum BuyMethods
	{
		Either,
		Primary,
		Secondary
	};
	/// <summary>
	/// Either shows two buy buttons; Primary and Secondary choose which currency ConfirmPurchase
	/// checks and spends, and Either falls through to the first currency there.
	/// </summary>
	private BuyMethods buyMethod;
	
	public override void Init()
	{
		
	}
	
	public void Ask(ShopItem currentItem, System.Action<bool> onPurchase)
	{
		GetComponent<UtilsShowHide>().Show();
		
		this.onPurchase = onPurchase;
		
		confirmItem = currentItem;
		
		// A first-currency cost of zero or less means the item can only be bought with the second
		// currency.
		if (currentItem.CurrentCost > 0)
		{
			if (currentItem.CurrentCost2 > 0)
			{
				// A server value of 1, which is also the default when the value is unset, offers
				// both currencies without checking balances. Otherwise the comparisons are strict:
				// with costs 100 and 50 and balances 150 and 30, only the first balance exceeds
				// its cost, so the result is Primary. A first balance that is not above its cost
				// gives Secondary, whatever the second balance is.
				if (ServerStats.GetInt("AllwaysShowShopConfirm", 1) == 1)
				{
					buyMethod = BuyMethods.Either;
				}
				else if (FEInfoBar.GetCoins() > currentItem.CurrentCost)
				{
					if (FEInfoBar.GetCoins2() > currentItem.CurrentCost2)
					{
						buyMethod = BuyMethods.Either;
					}
					else
					{
						buyMethod = BuyMethods.Primary;
					}
				}
				else
				{
					buyMethod = BuyMethods.Secondary;
				}
			}
			else
			{
				buyMethod = BuyMethods.Primary;
			}
		}
		else
		{
			buyMethod = BuyMethods.Secondary;
		}
		
		// The displayed prices come from the coins and coins2 fields, while the currency choice
		// above uses CurrentCost and CurrentCost2.
		string coins = SpecialChars.CoinDyslexic(true) + SpecialChars.MakeYellow(currentItem.coins.ToString());
		string coins2 = SpecialChars.Coin2Dyslexic() + SpecialChars.MakeRed(currentItem.coins2.ToString());
		
		switch (buyMethod)
		{
		case BuyMethods.Either:
			// The Either message takes three format arguments; the single-currency messages take
			// two and show only the price that will be charged.
			confirmText.Text = string.Format(currentItem.GetConfirmMessage(true),
				SpecialChars.MakeRed(currentItem.GetConfirmText()), coins, coins2);
			
			twoCurrencyText1.Text = SpecialChars.CoinSoup() + SpecialChars.MakeYellow(currentItem.coins.ToString());
			twoCurrencyText2.Text = SpecialChars.CoinSoup() + SpecialChars.MakeRed(currentItem.coins2.ToString());
			break;
		case BuyMethods.Primary:
			confirmText.Text = string.Format(currentItem.GetConfirmMessage(false),
				SpecialChars.MakeRed(currentItem.GetConfirmText()), coins);
			break;
		case BuyMethods.Secondary:
			confirmText.Text = string.Format(currentItem.GetConfirmMessage(false),
				SpecialChars.MakeRed(currentItem.GetConfirmText()), coins2);
			break;
		}
		
		bool showOneCurrencyButton1 = (buyMethod != BuyMethods.Either);
		
		oneCurrencyButton.SetActive(showOneCurrencyButton1);
		twoCurrencyButton1.SetActive(!showOneCurrencyButton1);
		twoCurrencyButton2.SetActive(!showOneCurrencyButton1);
		
		// The cancel button uses layout position 0 with the single buy button and position 1 with
		// two buttons.
		cancelButton.MoveTo((showOneCurrencyButton1 ? 0 : 1));
		
		confirmIcon.Bitmap = currentItem.bitmap;
		
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popUpHeight, gameObject);
	}
	
	public void CancelPurchase()
	{
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(PopupClosedCancelPurchase);
	}
	
	public void PopupClosedCancelPurchase(System.Object userData)
	{
		GetComponent<UtilsShowHide>().Hide(false);
		
		if (onPurchase != null) {
			onPurchase(false);
		}
	}
	
	/// <summary>
	/// If the balance check fails, the popup stays open and nothing is spent or reported. When it
	/// passes, the popup is hidden and the spending happens later, in PopupClosedConfirmPurchase.
	/// </summary>
	public void ConfirmPurchase()
	{
		bool canAfford = false;
		if (buyMethod == BuyMethods.Secondary) {
			canAfford = UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford2(confirmItem.CurrentCost2, "NK");
		} else {
			canAfford = UtilsMonoSceneSingleton<FEInfoBar>.Instance.CanWeAfford(confirmItem.CurrentCost, "NC");
		}
		
		if (canAfford)
		{
			UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(PopupClosedConfirmPurchase);
			
			PlayConfirmSound();
		}
	}
	
	/// <summary>
	/// Each two-currency button fixes the currency before confirming.
	/// </summary>
	public void ConfirmPurchasePrimary()
	{
		buyMethod = BuyMethods.Primary;
		ConfirmPurchase();
	}
	public void ConfirmPurchaseSecondary()
	{
		buyMethod = BuyMethods.Secondary;
		ConfirmPurchase();
	}
	
	/// <summary>
	/// Parts and bikes each play their own sound; other items play none.
	/// </summary>
	private void PlayConfirmSound()
	{
		ShopItemBikePart part = confirmItem.GetComponent<ShopItemBikePart>();
		if (part != null)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("Upgrade", 1.0f, 1.0f);
		}
		
		ShopItemBike bike = confirmItem.GetComponent<ShopItemBike>();
		if (bike != null)
		{
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("BuyBikeRev", 1.0f, 1.0f);
		}
	}
	
	public void PopupClosedConfirmPurchase(System.Object userData)
	{
		GetComponent<UtilsShowHide>().Hide(false);
		
		bool purchased = false;
		// An item that is already unlocked is not charged again, but the callback still reports
		// true.
		if (!confirmItem.IsUnlocked())
		{
			if (buyMethod == BuyMethods.Secondary) {
				purchased = UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins2(confirmItem.CurrentCost2);
			} else {
				purchased = UtilsMonoSceneSingleton<FEInfoBar>.Instance.SpendCoins(confirmItem.CurrentCost);
			}
			
			if (purchased)
			{
				FESpecialOffer.PurchaseMade(false);
				
				confirmItem.Unlock();
			}
		}
			
		if (onPurchase != null) {
			// Success is reported when this call spent the coins or the item was already unlocked.
			onPurchase(purchased || confirmItem.IsUnlocked());
		}
		
		// After this, a further confirm needs a new Ask.
		onPurchase = null;
		confirmItem = null;
	}
}
