using UnityEngine;
using System;

/// <summary>
/// An advert in a pop-up for one in-app item of an area (fuel, in the out-of-fuel pop-up): the
/// first one on sale. Its buy button buys the item, paying its coins2 first; any other button
/// closes. It answers one button only after each Interact.
/// </summary>
public class FEIAPAdvert : MonoBehaviour
{
	public IAPItem.Areas area = IAPItem.Areas.Petrol;
	public CCText title;
	public CCText description;
	public GameObject buyButton;

	private IAPItem item;
	private bool interactive = false;

	public void Init()
	{
		interactive = false;
	}

	public bool CanShow()
	{
		item = null;
		IAPItems.Instance.CheckIfNeedToAddLocalItems();
		foreach (IAPItem i in IAPItems.Instance.validated)
		{
			if (i.Area == area && i.IsAvailiable() && (item == null || i.SortValue < item.SortValue))
				item = i;
		}
		return item != null;
	}

	public void Show()
	{
		title.Text = item.name;
		description.Text = item.description;
	}

	public void Interact()
	{
		interactive = true;
	}

	public void ButtonPressed(GameObject pressed, Action close)
	{
		if (!interactive)
			return;

		if (pressed == buyButton)
		{
			// Unaffordable: the info bar says so and the advert stays up.
			if (item.coins2 > 0 && !(FEInfoBar.Instance.CanWeAfford2(item.coins2, "NK") && FEInfoBar.Instance.SpendCoins2(item.coins2)))
				return;
			interactive = false;
			item.Purchase((ok, message, bought) => close());
		}
		else
		{
			interactive = false;
			close();
		}
	}
}
