using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-app items on sale: the items of the game's catalogue that the store confirms, asked for
/// when first used and again on RetryFetch. Local items (no store price) need no store; they join
/// the list through CheckIfNeedToAddLocalItems.
/// </summary>
public class IAPItems : UtilsMonoSingleton<IAPItems>
{
	public List<IAPItem> validated = new List<IAPItem>();
	// Why the list is empty, for the shop to show.
	public string status = string.Empty;
	// Raised when a fetch has filled the list.
	public System.Action itemsChanged = null;

	private List<IAPItem> catalogue = new List<IAPItem>();

	public override void Init()
	{
		RetryFetch();
	}

	public void RetryFetch()
	{
		validated.Clear();
		catalogue = IAPItem.Catalogue();
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			status = Language.Get("IAPRequiresInternet");
			return;
		}

		List<string> ids = new List<string>();
		foreach (IAPItem item in catalogue)
		{
			if (!item.local)
				ids.Add(item.id);
		}
		List<string> confirmed = Billing.RequestProducts(ids);
		foreach (IAPItem item in catalogue)
		{
			if (confirmed.Contains(item.id))
				validated.Add(item);
		}
		status = (validated.Count > 0) ? string.Empty : Language.Get("NoIAPItems");

		if (itemsChanged != null)
			itemsChanged();
	}

	public void CheckIfNeedToAddLocalItems()
	{
		foreach (IAPItem item in catalogue)
		{
			if (item.local && !validated.Contains(item))
				validated.Add(item);
		}
	}
}
