using UnityEngine;

/// <summary>
/// How the bike is flipped in the air. The player's choice of control (swipe, buttons or both) is
/// kept in saved preferences; a new player swipes.
/// </summary>
public class TFBikeRotation : MonoBehaviour
{
	public enum RotationType
	{
		backward,
		forward,
		none
	}

	public enum RotationControl
	{
		Swipe,
		Buttons,
		SwipeAndButtons
	}

	public static RotationControl GetRotationControl()
	{
		return (RotationControl)TDPlayerPrefs.GetInt("RotationControl", (int)RotationControl.Swipe);
	}

	/// <summary>
	/// Moves on to the next control, after the last back to the first.
	/// </summary>
	public static void ToggleRotationType()
	{
		int next = ((int)GetRotationControl() + 1) % ((int)RotationControl.SwipeAndButtons + 1);
		TDPlayerPrefs.SetInt("RotationControl", next);
	}
}
