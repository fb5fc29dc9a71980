using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The advert front: it asks the providers in SortValue order (lowest first) and hands on to the
/// first that has the advert, marking it used so that providers of equal priority take turns.
/// </summary>
public class Advertising : UtilsMonoSingleton<Advertising>
{
	public enum AdvertTypes
	{
		FullScreen,
		MoreApps,
		OfferWall,
		V4VC,
	}

	public enum States
	{
		None,
		Showing,
		FinshedOK,
		FinshedNotOK,
	}

	public enum CloseReasons
	{
		WatchedOK,
		WatchedNotOK,
	}

	public delegate void V4VCCallBack(object userData, bool ok);

	/// <summary>
	/// Raised when a provider reports its advert closed.
	/// </summary>
	public System.Action<CloseReasons> advertClosedEvent = null;

	private List<AdvertProvider> Providers()
	{
		List<AdvertProvider> providers = new List<AdvertProvider>();
		foreach (Object o in Resources.FindObjectsOfTypeAll(typeof(AdvertProvider))) {
			providers.Add((AdvertProvider)o);
		}
		providers.Sort((a, b) => a.SortValue.CompareTo(b.SortValue));
		return providers;
	}

	/// <summary>
	/// No full-screen advert once the no-adverts item is owned; rewarded videos the player asks for
	/// stay.
	/// </summary>
	private static bool Allowed(AdvertTypes type)
	{
		return type != AdvertTypes.FullScreen || !IAPItem.Catalogue().Exists(i => i.Item == IAPItem.Items.NoAdverts && i.Owned);
	}

	public bool IsAvailiable(AdvertTypes type, string location)
	{
		return Allowed(type) && Providers().Find(p => p.IsAvailiable(type, location)) != null;
	}

	public void Show(AdvertTypes type, string location)
	{
		AdvertProvider provider = Providers().Find(p => p.IsAvailiable(type, location));
		if (provider != null && Allowed(type)) {
			provider.SetLastUsed();
			provider.Show(type, location);
		}
	}

	/// <summary>
	/// Returns the reward the first provider with a rewarded advert would give, or 0.
	/// </summary>
	public int IsV4VCAvailiable(string location, bool alsoTryNonV4VC)
	{
		foreach (AdvertProvider provider in Providers()) {
			int reward = provider.IsV4VCAvailiable(location, alsoTryNonV4VC);
			if (reward > 0) {
				return reward;
			}
		}
		return 0;
	}

	/// <summary>
	/// With no provider that has a rewarded advert, the callback is told at once that it failed.
	/// </summary>
	public void ShowV4VC(string location, bool alsoTryNonV4VC, V4VCCallBack callback, object userData)
	{
		AdvertProvider provider = Providers().Find(p => p.IsV4VCAvailiable(location, alsoTryNonV4VC) > 0);
		if (provider != null) {
			provider.SetLastUsed();
			provider.ShowV4VC(location, alsoTryNonV4VC, callback, userData);
		}
		else if (callback != null) {
			callback(userData, false);
		}
	}

	/// <summary>
	/// Showing while any provider shows an advert, otherwise the last result a provider reports.
	/// </summary>
	public States IsShowing()
	{
		States result = States.None;
		foreach (AdvertProvider provider in Providers()) {
			States state = provider.IsShowing();
			if (state == States.Showing) {
				return state;
			}
			if (state != States.None) {
				result = state;
			}
		}
		return result;
	}

	public void AdvertClosed(CloseReasons reason)
	{
		Debug.Log("Advert closed " + reason);
		if (advertClosedEvent != null) {
			advertClosedEvent(reason);
		}
	}

	/// <summary>
	/// Nothing is fetched ahead here: a provider has the advert or not. With show, the full-screen
	/// advert at the location is shown if one is available.
	/// </summary>
	public void CacheFullScreen(string location, bool show)
	{
		if (show) {
			Show(AdvertTypes.FullScreen, location);
		}
	}
}
