/*
 * Releasing this button calls the shop's OK handler.
 */
using UnityEngine;

public class FEShopOkButton : MonoBehaviour
{
	public FEShop shop;
	
	private void OnRelease(UIUser user)
	{
		shop.OkButton();
	}
}
