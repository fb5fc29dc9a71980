using UnityEngine;

/// <summary>
/// On the root of a level's scene: hidden while the front end shows, shown again for another run
/// of the same level, and destroyed when another level is loaded.
/// </summary>
public class UtilsDestroyOnLevelChange : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Unload()
	{
		Destroy(gameObject);
	}
}
