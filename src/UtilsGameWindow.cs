using UnityEngine;

public class UtilsGameWindow
{
	/// <summary>
	/// The game window's size in pixels.
	/// </summary>
	public static Vector2 Size
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}
}
