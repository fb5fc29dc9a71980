using UnityEngine;

/// <summary>
/// Whether runs cost fuel, kept in saved preferences; fuel is on for a new player.
/// </summary>
public class TFBikePetrol : MonoBehaviour
{
	public static bool UsingFuel()
	{
		return TDPlayerPrefs.GetInt("UsingFuel", 1) != 0;
	}

	public static void ToggleFuel()
	{
		TDPlayerPrefs.SetInt("UsingFuel", UsingFuel() ? 0 : 1);
	}
}
