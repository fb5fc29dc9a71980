/*
 * Releasing this button continues the shop purchase with the configured currency method.
 */
using UnityEngine;

public class FEShopBuyButton : MonoBehaviour
{
	public FEShop shop;
	
	public FEShop.BuyMethods method = FEShop.BuyMethods.Primary;
	
	private void OnRelease(UIUser user)
	{
		shop.Continue(method);
	}
}
