using UnityEngine;

/// <summary>
/// Special offers are made to players who have not bought yet: a purchase is remembered, and a
/// purchase with money apart from one with coins.
/// </summary>
public class FESpecialOffer : MonoBehaviour
{
	public static void PurchaseMade(bool iap)
	{
		TDPlayerPrefs.SetInt(iap ? "SpecialOfferIAPMade" : "SpecialOfferPurchaseMade", 1);
	}
}
