/*
 * Turns presses and drags on the leaderboard track into zoom calls on the FESeriesLeaderboard of
 * the parent object, passing the hit point relative to the parent's position. Drop, cancel and
 * release end the zoom, and release also opens the send-challenge screen for that leaderboard.
 */
using UnityEngine;

#region class FESeriesLeaderboardTrackButton

public class FESeriesLeaderboardTrackButton : MonoBehaviour
{
	private FESeriesLeaderboard	leaderboard;
	
	private void Start()
	{
		// The button must be a child of the object carrying FESeriesLeaderboard, because every
		// handler below dereferences this lookup.
		leaderboard = transform.parent.gameObject.GetComponent<FESeriesLeaderboard>();
	}
	
	private void OnDrag( UIUser user )
	{
		user.Dragging = true;
	}
	
	private void OnDragUpdate( UIUser user )
	{
		Vector3 pos = user.HoverDetails.hit.point;
		Vector3 parentPos = transform.parent.position;
		pos -= parentPos;
		leaderboard.Zoom(pos);
	}
	
	private void OnDrop( UIUser user )
	{
		leaderboard.EndZoom();
	}
	
	private void OnPress( UIUser user )
	{
		Vector3 pos = user.OverDetails.hit.point;
		Vector3 parentPos = transform.parent.position;
		pos -= parentPos;
		leaderboard.Zoom(pos);
	}
	
	private void OnRelease( UIUser user )
	{
		leaderboard.EndZoom();
		UtilsMonoSceneSingleton<FESendChallengeScreen>.Instance.Open( leaderboard.leaderboard, FESendChallengeScreen.Modes.Leaderboard);
	}
	
	private void OnCancel( UIUser user )
	{
		leaderboard.EndZoom();
	}
}
#endregion
