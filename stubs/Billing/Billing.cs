// Stand-in for the platform's billing (in-app purchase) service behind IAPItem: it confirms the
// products it is asked about and answers unpaid — every purchase is cancelled — unless a test's own
// call sets it to pay.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Billing
{
	/// <summary>The error a cancelled purchase reports.</summary>
	public const string Canceled = "PurchaseCanceled";

	static bool pays;

	static Billing() { EngineHost.OnReset += () => pays = false; }

	/// <summary>The products the store sells out of those asked about: every one.</summary>
	public static List<string> RequestProducts(IEnumerable<string> productIds) { return new List<string>(productIds); }

	/// <summary>done(paid, error): paid with an empty error, or unpaid with Canceled.</summary>
	public static void Purchase(string productId, Action<bool, string> done) { done(pays, pays ? string.Empty : Canceled); }

	/// <summary>For a test: the store takes the payment of every purchase from now on.</summary>
	public static void SetPays(bool value) { pays = value; }
}
