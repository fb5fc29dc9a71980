/// <summary>
/// HUD that shows the player's place on the overall leaderboard, with the neighbours above and
/// below. OnEnter sets up sound and the info bar, fetches the board, fills the avatars and
/// subscribes to score updates, which re-run UpdateState. OnLeave removes the subscription, so the
/// two calls must come in pairs.
/// </summary>
public class FELevelSelectHUD2 : UnityEngine.MonoBehaviour
{
    public CCText rank;
    public CCText score;
    public FEAvatar us;
    public FEAvatar prev;
    public FEAvatar next;
    private DLeaderboard overallLeaderboard;
    private void Start()
    {
        // When the scene was opened directly, it waits for both scenes and then goes to the
        // "LevelSelectHUD2" screen through UtilsHistory.
        if (!UtilsLoadScene.LoadedByUtilsLoadScene(base.name))
        {
            UtilsScene.CallWhenLoaded(new string[]
			{
				"CommonBackground",
				"LevelDefinitions"
			}, 
            new UtilsScene.SceneLoaded(this.EnterScreenFromEditor), 
            null);
        }
    }
    private void EnterScreenFromEditor(object userData)
    {
        UtilsMonoSingleton<UtilsHistory>.Instance.GoTo("LevelSelectHUD2");
    }

    private void OnEnter()
    {
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.StopInGameSounds();
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.SetCamera(UtilsPrefabSingleton.instances["GUI_Camera"].gameObject.GetComponent<UnityEngine.Camera>());
        UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("MainTheme", false);
        UtilsMonoSceneSingleton<FEInfoBar>.Instance.Visible = true;
        // The overall board is the original one, numbered 0 rather than by a series.
        this.overallLeaderboard = DLeaderboard.GetLeaderboard("leaderboard0");
        this.UpdateState();
        // It is unsubscribed in OnLeave.
        this.overallLeaderboard.scoresUpdatedEvent += new DLeaderboard.ScoresUpdated(this.ScoresUpdated);
        FECommonBackground.Show();
    }

    private void OnLeave()
    {
        this.overallLeaderboard.scoresUpdatedEvent -= new DLeaderboard.ScoresUpdated(this.ScoresUpdated);
    }

    private void ScoresUpdated(DLeaderboard leaderboard)
    {
        this.UpdateState();
    }

    private void UpdateState()
    {
        // The position indexes into entries; a negative value means the player is not listed.
        int ourPosition = this.overallLeaderboard.GetOurPosition();
        // Position 0 has no entry above, so prev is hidden.
        this.prev.gameObject.SetActiveRecursively(ourPosition > 0);
        if (ourPosition > 0)
        {
            this.SetupAvatar(this.prev, ourPosition - 1);
        }
        // The last position has no entry below. A position of -1 on a non-empty board still shows
        // next, filled from entry 0.
        this.next.gameObject.SetActiveRecursively(ourPosition < this.overallLeaderboard.entries.Count - 1);
        if (ourPosition < this.overallLeaderboard.entries.Count - 1)
        {
            this.SetupAvatar(this.next, ourPosition + 1);
        }
        // The player's avatar is shown only when DFaceBook.mainUser is set.
        this.us.gameObject.SetActiveRecursively(DFaceBook.mainUser != null);
        if (ourPosition >= 0)
        {
            this.SetupAvatar(this.us, ourPosition);
            return;
        }
        // The player is not on the board, so the score label shows the level manager's overall
        // score, and the avatar is filled from the main user.
        this.score.enabled = true;
        int overallScore = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetOverallScore();
        this.score.Text = overallScore.ToString();
        if (DFaceBook.mainUser != null)
        {
            this.us.User = DFaceBook.mainUser;
            this.us.Score = overallScore;
            this.us.NameAlpha = 1f;
            this.us.ScoreVisible = true;
        }
    }

    private void SetupAvatar(FEAvatar avatar, int pos)
    {
        // Reads the user and score from the key at pos in entries.Keys.
        avatar.User = this.overallLeaderboard.entries.Keys[pos].user;
        avatar.Score = this.overallLeaderboard.entries.Keys[pos].Score;
        avatar.ScoreVisible = true;
        avatar.NameAlpha = 1f;
    }
} 
