/// <summary>
/// Characters that the game's fonts draw as currency icons, and the colour markup of CCText.
/// Soup and Dyslexic are the two fonts; each has its own coin glyph.
/// </summary>
public class SpecialChars
{
	const string coinSoup = "\uE000";
	const string coinDyslexic = "\uE001";
	const string coin2Dyslexic = "\uE002";

	public static string CoinSoup()
	{
		return coinSoup;
	}

	/// <summary>
	/// With space, a space follows the glyph.
	/// </summary>
	public static string CoinDyslexic(bool space = false)
	{
		return space ? coinDyslexic + " " : coinDyslexic;
	}

	public static string Coin2Dyslexic()
	{
		return coin2Dyslexic;
	}

	public static string MakeRed(string text)
	{
		return "<color=red>" + text + "</color>";
	}

	public static string MakeYellow(string text)
	{
		return "<color=yellow>" + text + "</color>";
	}
}
