/*
 * Tests users and social features. They cover which user is the main one, registering Facebook
 * users and downloading their avatars, score posting, achievement banners held back until the
 * first scene is active, and the rechallenge dialog. The constructor runs PhiGame.Init, and xUnit
 * creates a new instance for each test. Friend builds a user dictionary shaped like a Graph API
 * reply, and Cell checks an avatar by reading the pixel at the centre of the user's 50-pixel cell
 * in its atlas.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayerJobsTests : GameTest
{
	public PlayerJobsTests() { PhiGame.Init(); }

	/// <summary>A friend as the Graph API gives one: on an Android device, with a picture URL.</summary>
	static Dictionary<string, object> Friend(string id, string url)
	{
		return new Dictionary<string, object> { { "id", id }, { "name", "Friend" + id },
			{ "devices", new List<object> { new Dictionary<string, object> { { "os", "Android" } } } },
			{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url } } } } } };
	}

	/// <summary>The colour at the middle of the user's avatar cell in its atlas.</summary>
	static Color Cell(User user)
	{
		TDBitmap b = user.GetPicture();
		string[] ij = b.name.Split(',');
		// The bitmap name holds the cell's column and row as "i,j". Each cell is 50 pixels, so +25
		// reaches its centre, for example (75, 25) for cell "1,0".
		return ((Texture2D)b.Atlas.texture).GetPixel(50 * int.Parse(ij[0]) + 25, 50 * int.Parse(ij[1]) + 25);
	}

	[Fact]
	public void MainUserIsTheDummyUntilAFacebookUserExists()
	{
		Assert.Same(User.dummyUser, User.MainUser);
		Assert.True(User.MainUser.IsMainUser());
		// A user whose ID duplicates the dummy's is never registered: removing or renaming it keeps the dummy's entry.
		new User { ID = "Dummy" }.Remove();
		new User { ID = "Dummy" }.ID = "Twin";
		Assert.Same(User.dummyUser, User.allUsers["Dummy"]);
		// Setting a Facebook main user replaces the dummy as MainUser.
		DFaceBook.mainUser = new FBUser(Friend("7", "http://pics/7"), "fb");
		Assert.Same(DFaceBook.mainUser, User.MainUser);
	}

	[Fact]
	public void FacebookUsersGetDefaultAvatarsAndDownloadTwoAtATime()
	{
		// A solid red 50 by 50 image, one cell in size, so a downloaded avatar can be told from
		// the clear default.
		Texture2D red = new Texture2D(50, 50);
		for (int i = 0; i < 2500; i++) red.SetPixel(i % 50, i / 50, Color.red);
		byte[] png = red.EncodeToPNG();
		// URLs ending in "bad" get no data, so the third friend's download fails.
		EngineHost.WebResponder = url => url.EndsWith("bad") ? null : png;
		FBUser[] users = { new FBUser(Friend("1", "http://pics/1"), "fb"), new FBUser(Friend("2", "http://pics/2"), "fb"), new FBUser(Friend("3", "http://pics/bad"), "fb") };
		// Users are registered under "fb" followed by their Facebook id, and GetSafeUser finds
		// them under that key.
		Assert.Same(users[0], FBUserBasic.GetSafeUser("fb1"));
		Assert.Same(users[2], User.allUsers["fb3"]);
		Assert.Equal("3", users[2].FaceBookID);
		Assert.True(users[0].IsDefaultPicture() && Cell(users[0]) == Color.clear);
		EngineHost.Step();
		// After one frame, only two downloads run; the third stays requested.
		Assert.Equal(new[] { FBUserBasic.AvatarState.eDownloading, FBUserBasic.AvatarState.eDownloading, FBUserBasic.AvatarState.eRequested }, System.Array.ConvertAll(users, u => u.currentAvatarState));
		// Allows up to 10 steps for the third avatar to become ready.
		Assert.True(EngineHost.StepUntil(() => users[2].currentAvatarState == FBUserBasic.AvatarState.eReady, 10));
		Assert.True(!users[1].IsDefaultPicture() && Cell(users[1]) == Color.red);
		// The failed download still ends ready, with the default clear avatar kept.
		Assert.True(users[2].IsDefaultPicture() && Cell(users[2]) == Color.clear);
		AssertNoExceptions();
	}

	[Fact]
	public void ScoreIsNotPostedWhenNobodyMayPost()
	{
		DFaceBook.mainUser = new FBUser(Friend("7", "http://pics/7"), "fb");
		DFaceBook.mainUser.UpdateScore(1200);
		// Facebook.instance.Posted stays empty after UpdateScore.
		Assert.Empty(Facebook.instance.Posted);
	}

	[Fact]
	public void AchievementBannersWaitForTheSplashThenShowInTurn()
	{
		TFAchievementDisplay banner = null;
		GameObject first = null;
		TDBitmap icon = ScriptableObject.CreateInstance<TDBitmap>();
		EngineHost.Build(() => {
			Gui();
			Make("Sounds", null, typeof(TFSoundMgr));
			first = Make("FirstScene", null, typeof(FirstScene));
			// The first scene is inactive, so queued banners wait.
			first.SetActive(false);
			banner = Add<TFAchievementDisplay>("Banner");
			banner.gameObject.AddComponent<BoxCollider>();
			banner.title = Text("Title", banner.transform);
			banner.description = Text("Desc", banner.transform);
			banner.userDesc = Text("UserDesc", banner.transform);
			banner.user1 = Add<TDQStretch>("User1", banner.transform);
			banner.user2 = Add<TDQStretch>("User2", banner.transform);
			banner.achievement1 = Add<TDQStretch>("Icon", banner.transform);
			banner.achievementIcons = new[] { null, icon };
		});
		EngineHost.Step();
		banner.DisplayAward(1);
		banner.DisplayUserNotification("Beaten", "Friend7 beat you", User.dummyUser, null);
		EngineHost.Step(30);
		// The title is still empty after 30 frames because nothing shows while the first scene is
		// inactive.
		Assert.Equal(string.Empty, banner.title.Text);
		first.SetActive(true);
		EngineHost.Step(30);
		// The award, queued first, shows first with its icon and without the user picture.
		Assert.Equal("AchievementName1", banner.title.Text);
		Assert.True(banner.achievement1.gameObject.activeSelf && !banner.user1.gameObject.activeSelf);
		EngineHost.StepSeconds(5.5f);
		// After 5.5 seconds the user notification replaces it and shows the user picture in place
		// of the icon.
		Assert.Equal("Beaten", banner.title.Text);
		Assert.True(banner.user1.gameObject.activeSelf && !banner.achievement1.gameObject.activeSelf);
		Tap(480f, 320f);
		// Tapping the banner hides it.
		Assert.False(banner.gameObject.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void RechallengeDialogPaysTheBeatenSubmitsTheScoreAndSendsTheChallenges()
	{
		FERechallengeDialog dialog = null;
		FEQuestion question = null;
		TFLevelDefinition level = null;
		EngineHost.Build(() => {
			question = Question();
			dialog = Add<FERechallengeDialog>("Rechallenge");
			dialog.message = Text("Message", dialog.transform);
			dialog.fbButtons = Make("FBButtons", dialog.transform);
			dialog.gcButtons = Make("GCButtons", dialog.transform);
			dialog.avatars = new TDQStretch[4];
			for (int i = 0; i < 4; i++) dialog.avatars[i] = Add<TDQStretch>("Avatar" + i, dialog.transform);
			level = Add<TFLevelDefinition>("Level");
			// The level's place, series 5 arena level 1, reappears in the request data that is
			// checked later.
			level.SetPlace(5, TFLevelManager.AreaType.arena, 1);
		});
		EngineHost.Step();
		List<DChallengeBase> challenges = DLeaderboard.GetLeaderboard("leaderboard0").challenges;
		FBUser ann = new FBUser(Friend("1", "http://pics/1"), "fb");
		// Two challenges: Friend1 set 1000 with a reward of 50, and Friend2 set 3000 with a reward
		// of 70.
		new DChallengeFB(challenges, ann, 1000, 50);
		new DChallengeFB(challenges, new FBUser(Friend("2", "http://pics/2"), "fb"), 3000, 70);
		bool finished = false;
		Assert.True(dialog.Show(() => finished = true, challenges.ToArray(), 1200, 0, level));
		EngineHost.StepSeconds(1f);
		// A score of 1200 beats Friend1's 1000 by 200 but not Friend2's 3000.
		Assert.Contains("You beat Friend1's challenge by 200", dialog.message.Text);
		Assert.Same(ann.GetPicture(), dialog.avatars[0].Bitmap);
		// Both challengers' pictures fill the first two avatar slots, and the other two slots are
		// hidden.
		Assert.Equal(new[] { true, true, false, false }, System.Array.ConvertAll(dialog.avatars, a => a.gameObject.activeSelf));
		// The beaten challenge is removed, leaving Friend2's 3000, and 1200 is submitted as our
		// score.
		Assert.Equal(3000, Assert.Single(challenges).GetScore());
		Assert.Equal(1200, DLeaderboard.GetLeaderboard("leaderboard0").GetOurScore());
		// The second answer pays the beaten challenge's reward of 50 coins. It posts a request to
		// friend 1 carrying the level's place, the score 1200 and 0.
		dialog.SendMessage("OnAnswer2");
		EngineHost.StepSeconds(1f);
		Assert.Equal(50, FEInfoBar.GetCoins());
		Assert.Equal(new[] { "me/apprequests?to=1&data=5,arena,1,1200,0" }, Facebook.instance.Posted);
		Assert.Equal(Language.Get("ChallengeNotSent"), question.questionText.Text);
		question.Answer(1);
		EngineHost.StepSeconds(1f);
		// Answering the follow-up question runs the finish callback and hides the dialog.
		Assert.True(finished && !dialog.gameObject.activeSelf);
		AssertNoExceptions();
	}
}
