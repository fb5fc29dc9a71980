using UnityEngine;

/// <summary>
/// Shows more free games (the adverts' more-apps page) while showMoreGames is set. A screen can
/// lend the button another function with its own label; it takes the place of more games until
/// it is cleared with null.
/// </summary>
public class MoreFreeGamesButton : MonoBehaviour
{
	public bool showMoreGames = true;
	public CCText text;
	// The button's look, hidden while it has nothing to do.
	public GameObject contents;

	private System.Action<UIUser> alternateFunction;
	private string moreGamesText;

	private void Awake()
	{
		moreGamesText = text.Text;
	}

	public void SetAlternateFunction(System.Action<UIUser> function, string alternateText)
	{
		alternateFunction = function;
		text.Text = (function != null) ? alternateText : moreGamesText;
	}

	private void Update()
	{
		bool shown = alternateFunction != null || showMoreGames;
		if (contents.activeSelf != shown)
			contents.SetActive(shown);
		collider.enabled = shown;
	}

	private void OnRelease(UIUser user)
	{
		if (alternateFunction != null)
			alternateFunction(user);
		else if (showMoreGames)
			Advertising.Instance.Show(Advertising.AdvertTypes.MoreApps, "MoreGames");
	}
}
