/*
 * Shows one leaderboard player: setting User writes the name and, when a picture is set, the
 * user's picture; setting Score writes the score as text.
 */
using UnityEngine;

/// <summary>
/// A player on a leaderboard: picture, name and score.
/// </summary>
public class FEAvatar : MonoBehaviour
{
	public TDQStretch picture;
	public CCText nameText;
	public CCText scoreText;

	private User user;
	private int score;

	public User User
	{
		get { return user; }
		set
		{
			user = value;
			// The value must not be null, since its name is read straight away.
			nameText.Text = user.name;
			if (picture)
			{
				picture.Bitmap = user.GetPicture();
			}
		}
	}

	public int Score
	{
		get { return score; }
		set
		{
			score = value;
			scoreText.Text = score.ToString();
		}
	}

	public bool ScoreVisible
	{
		get { return scoreText.gameObject.activeSelf; }
		set { scoreText.gameObject.SetActive(value); }
	}

	public float NameAlpha
	{
		get { return nameText.Color.a; }
		set { nameText.Color = UtilsColor.ReplaceAlpha(nameText.Color, value); }
	}
}
