/*
 * Gives a colour with its alpha replaced; the caller's copy stays unchanged.
 */
using UnityEngine;

public class UtilsColor
{
	public static Color ReplaceAlpha(Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}
}
