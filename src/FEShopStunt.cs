/*
 * Sends the player to stunt school for a configured series, area and level. This happens either
 * when the entry is selected in the shop or when a static lookup finds the shop entry for a given
 * stunt. The current level is left, the new one set and the loader chosen before the loading
 * screen is entered or navigated to.
 */
using UnityEngine;

public class FEShopStunt : MonoBehaviour
{
	public int series = 1;
	public int level = 1;
	public TFLevelManager.AreaType area = TFLevelManager.AreaType.challenges;
	
	private void SelectedInShop(FEShop shop)
	{
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("StartGameRev", 1.0f, 1.0f);
		
		GoToStuntSchool();
		
		// This overwrites the flag set inside GoToStuntSchool: it is true only when the shop marks
		// the current item as needed.
		string need = shop.IsNeeded(shop.currentItem);
		
		TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = (need != null && need.Length > 0);
	}
	
	private void GoToStuntSchool()
	{
		UtilsMonoSceneSingleton<TFGameMgr>.Instance.LeaveLevel();
		UtilsMonoSceneSingleton<TFLevelManager>.Instance.SetCurrentLevel(series, area, level);
		
		UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.StuntSchool;
		UtilsMonoSceneSingleton<FEInfoBar>.Instance.allowPress = false;
		
		GameObject cur = UtilsMonoSingleton<UtilsHistory>.Instance.CurrentHistory();
		// If the loading screen is already current, it is re-entered directly instead of being
		// navigated to.
		if (cur && cur.name.CompareTo("Loading") == 0)
		{
			UtilsMonoSceneSingleton<FELoadingScreen>.Instance.OnEnter();
		}
		else
		{
			UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("Loading", 0.0f, 0.5f);
		}
		
		TFStuntTutorial.didEnterStuntSchoolFromClickingOnLevel = true;
	}
	
	public static bool GoToStuntSchool(TFStunts.StuntDef stunt)
	{
		// The search includes inactive objects, and the first entry matching stunt, stage and
		// rotation is used.
		Object[] shopStunts = Resources.FindObjectsOfTypeAll(typeof(FEShopStunt));
		
		foreach (Object found in shopStunts)
		{
			FEShopStunt shopStunt = found as FEShopStunt;
			
			ShopItemStunt itemStunt = shopStunt.GetComponent<ShopItemStunt>();
			
			if (itemStunt.stunt == stunt.stunt &&
				itemStunt.stuntStage == stunt.stage &&
				itemStunt.rotation == stunt.rotation)
			{
				shopStunt.GoToStuntSchool();
				return true;
			}
		}
		
		return false;
	}
}
