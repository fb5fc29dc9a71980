/*
 * When selected in the shop, this object's ShopItem becomes the next area and the shop moves to
 * it.
 */
using UnityEngine;

public class FEShopArea : MonoBehaviour
{
	private void SelectedInShop(FEShop shop)
	{
		shop.SetNextArea(GetComponent<ShopItem>());
		shop.GoToNextArea();
	}
}
