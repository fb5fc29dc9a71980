/*
 * When selected in the shop, starts the in-app purchase of item and passes its success and message
 * back to the shop that selected it.
 */
using UnityEngine;

public class FEShopIAP : MonoBehaviour
{
	public IAPItem item;
	
	private FEShop shop;
	
	private void SelectedInShop(FEShop shop)
	{
		this.shop = shop;
		
		if (item.local) {
			shop.HackHidePurchasing();
		}
		
		item.Purchase(PurchaseCompleted);
	}
	
	private void PurchaseCompleted(bool success, string message, IAPItem item)
	{
		shop.PurchaseComplete(success, message);
	}
}
