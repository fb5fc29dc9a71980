/*
 * When a page is set up, passes its page number as the series to every listed area button.
 */
using System.Collections.Generic;
using UnityEngine;

#region class FESeriesParent

public class FESeriesParent : MonoBehaviour
{
	public List<FEAreaButton> areaButtons = new List<FEAreaButton>();
	
	void	OnSetUpPage( TFPages.SetupPage page )
	{
		foreach( FEAreaButton button in areaButtons )
			button.SetSeries(page.page);
	}

}
#endregion
