using UnityEngine;

public class FECommonBackground : MonoBehaviour
{
	/// <summary>
	/// Screens drawn over the shared background scene call this as they enter: it shows the
	/// scene's content again if it is hidden.
	/// </summary>
	public static void Show()
	{
		if (UtilsScene.IsSceneLoaded("CommonBackground"))
		{
			UtilsScene.GetLoadedScene("CommonBackground").RenableRecursivelyDisabledGameObjects();
		}
	}
}
