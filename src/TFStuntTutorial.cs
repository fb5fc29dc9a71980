using UnityEngine;

/// <summary>
/// Stunt school's lesson: the stunt chosen in the shop, and whether the school was entered from a
/// level that needs it.
/// </summary>
public class TFStuntTutorial : MonoBehaviour
{
	public static bool didEnterStuntSchoolFromClickingOnLevel = false;

	static TFStunts.StuntDef stuntInfo = null;

	public static void SetStuntInfo(ShopItem item)
	{
		ShopItemStunt stunt = item as ShopItemStunt;
		stuntInfo = new TFStunts.StuntDef(stunt.stunt, stunt.stuntStage, stunt.rotation);
	}
}
