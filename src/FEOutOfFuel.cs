/*
 * Out-of-fuel panel kept as a scene singleton; Init must hide it and set up the advert before use.
 * Show reveals the panel, forces the info bar on and opens the advert in the shared popup. A
 * button press passes Close to the advert, and the popup's hide completion runs CloseFinished to
 * hide the panel again.
 */
using UnityEngine;
using System;

public class FEOutOfFuel : UtilsMonoSceneSingleton<FEOutOfFuel>
{
	public FEIAPAdvert advert;
	public GameObject visibility;
	public float popupHeight;
	
	public override void Init() {
		visibility.SetActive( false );
		advert.Init();
	}
	
	public bool Show() {
		// Returns false and changes nothing while history operations are pending.
		if(UtilsHistory.HistoryHasQueuedOperations()) {
			return false;
		}
		
		visibility.SetActive( true );

		// Saved so CloseFinished can restore the bar's earlier state.
		restoreInfoBarVisibility = FEInfoBar.Instance.Visible;
		FEInfoBar.Instance.Visible = true;

		if ( advert.CanShow() )
		{
			advert.Show();
			advert.Interact();
			FEPopUp.Instance.Show( popupHeight, visibility );
			return true;
		}
		// No advert to show, so the panel and info bar are undone at once.
		CloseFinished(null);
		return false;
	}
	

	bool restoreInfoBarVisibility = false;
	void CloseFinished(object userData) {
		visibility.SetActive( false );
		FEInfoBar.Instance.Visible = restoreInfoBarVisibility;
	}	

	void OnButton(UIUser user) {
		if (advert != null) 
		{
			advert.ButtonPressed(user.Pressed, new System.Action(Close));
		}
	}
  
	void Close() {
		FEPopUp.Instance.Hide( new FEPopUp.HideCompleted( CloseFinished ), null );
	}
}
