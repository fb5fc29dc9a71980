/*
 * Turns one button into either a shop button or a Play button for the freestyle group. UpdateState
 * cross-fades the shop and play visuals using the scroll map's GroupVisibility, and records which
 * group a release should start, if any. OnRelease starts that group's first level, or opens the
 * shop when no group is recorded.
 */
using UnityEngine;

public class FEMapShopButton : MonoBehaviour
{
	public CCText[] shopTexts;

	public TDQuad[] shopQuads;
	public CCText playText;
	
	private FEMapGroup showingPlay;
	
	public void UpdateState(FEMapGroup mapGroup)
	{
		float shopAlpha = 1.0f;
		float playAlpha = 0f;

		// Play is armed only for a freestyle group while the map is zoomed in. Otherwise a release
		// opens the shop.
		if (mapGroup != null && mapGroup.area == TFLevelManager.AreaType.freestyle)
		{
			// Show
			showingPlay = UtilsMonoSceneSingleton<FEScrollMap>.Instance.CurrentZoomInState ? mapGroup : null;

			playAlpha = UtilsMonoSceneSingleton<FEScrollMap>.Instance.GroupVisibility;
			shopAlpha = 1 - playAlpha;
		}
		else
		{
			showingPlay = null;
		}

		if (playText.Color.a != playAlpha)
		{
			playText.Color = UtilsColor.ReplaceAlpha(playText.Color, playAlpha);
		}

		// Only the first shop text's alpha is checked, so shopTexts needs at least one entry. All
		// texts and quads are then set together.
		if (shopTexts[0].Color.a != shopAlpha)
		{
			foreach (CCText t in shopTexts)
			{
				t.Color = UtilsColor.ReplaceAlpha(t.Color, shopAlpha);
			}

			foreach (TDQuad q in shopQuads)
			{
				q.Color = UtilsColor.ReplaceAlpha(q.Color, shopAlpha);	
			}
		}
	}
	
    /// <summary>
    /// Pressed release UI interface.
    /// </summary>
    /// <param name='user'>
    /// User.
    /// </param>
	void OnRelease(UIUser user)
	{
		if (showingPlay != null)
		{
			// Make sure we are playing normal challenge
			FELevelStadium.PlayUserChallenge = null;

			UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, showingPlay.series, showingPlay.area, 1, false);
		}
		else
		{
			UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.OnGotoShop(user);
		}
	}
}
