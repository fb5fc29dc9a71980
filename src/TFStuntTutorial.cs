using UnityEngine;

/// <summary>
/// Stunt school's lesson: whether the school was entered from a level that needs it. The stunt
/// chosen in the shop is not kept, as nothing here reads it.
/// </summary>
public class TFStuntTutorial : MonoBehaviour
{
	public static bool didEnterStuntSchoolFromClickingOnLevel = false;

	public static void SetStuntInfo(ShopItem item)
	{
	}
}
