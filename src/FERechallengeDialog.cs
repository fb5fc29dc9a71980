/*
 * After a level, Show checks each completed challenge against the new score, removes those it
 * accepts, awards coins for the beaten ones, fills avatar slots and a summary message, and opens a
 * popup if anything was beaten. It also submits the score to a leaderboard chosen by level area.
 * Either popup answer credits the stored coins and hides the popup; only the second answer keeps
 * the collected Facebook IDs, so HideComplete sends those players new challenges before Finished
 * invokes the callback. The callback is reached only through these answers, so callers must check
 * Show's return value.
 */
using UnityEngine;
using System.Collections.Generic;

public class FERechallengeDialog : MonoBehaviour
{
   public TDQStretch[] avatars;
   public CCText message;
   public GameObject fbButtons;
   public GameObject gcButtons;

   string fbUserList = string.Empty;

   public delegate void AwardCompleteCallback();
   private AwardCompleteCallback callback;

   private int totalCoins;
   TFLevelDefinition level;
   int ourScore;
   ulong metaData;

   public bool Show(AwardCompleteCallback callback, DChallengeBase[] completed, int ourScore, ulong metaData, TFLevelDefinition level)
   {
      bool shown = false;
      this.callback = callback;
      this.level = level;
      this.ourScore = ourScore;
      this.metaData = metaData;
      gameObject.SetActive(true);
      TFSoundMgr.Instance.PlayMusic("HitRamp", true);
      int numFBBeat = 0;
      int numGCBeat = 0;
      DChallengeBase firstFB = null;
      DChallengeBase firstGC = null;
      int avatar = 0;
      totalCoins = 0;
      fbUserList = string.Empty;
      int highscore = 0;
      foreach(DChallengeBase c in completed)
      {
         int coins = 0;
         // Read before ConsiderNewScore, which may change it; the first beaten challenge's
         // original score becomes the baseline for the delta in the message.
         int originalScore = c.GetScore();
         // Every challenge accepted here is removed below, but only one paying more than zero
         // coins counts as beaten.
         if (c.ConsiderNewScore(ourScore, metaData))
         {
            coins = c.GetRewardCoins();
            if (coins > 0)
            {
               c.MarkAsRewarded();
               totalCoins += coins;
               if (c is DChallengeFB)
               {
                  // A challenger that is not an FBUserBasic adds no ID, yet still gets an avatar
                  // slot and counts as beaten.
                  FBUserBasic user = c.GetChallenger() as FBUserBasic;
                  if (user != null)
                  {
                     // Builds a comma-separated ID list, e.g. "a" then "a,b".
                     if (fbUserList.Length > 0)
                     {
                        fbUserList += ",";
                     }
                     fbUserList += user.FaceBookID;
                  }
                  if (avatar < avatars.Length)
                  {
                     avatars[avatar].gameObject.SetActive(true);
                     avatars[avatar++].Bitmap = c.GetChallenger().GetPicture();
                  }
                  if (firstFB == null)
                  {
                     firstFB = c;
                     // The first Facebook challenge sets the baseline even if another kind set it
                     // earlier; the other kind only fills it while it is still zero.
                     highscore = originalScore;
                  }
                  ++numFBBeat;
               }
               else 
               {
                  if (firstGC == null)
                  {
                     firstGC = c;
                     if (highscore == 0)
                     {
                        highscore = originalScore;
                     }
                  }
                  ++numGCBeat;
               }
            }
            c.Remove();
         }
      }
      int totalBeat = numGCBeat + numFBBeat;
      if (totalBeat > 0)
      {
         // An odd number of filled slots gets the player's own picture in the next slot, making
         // the shown count even; without a custom picture that slot keeps its current bitmap.
         if ((avatar & 1) == 1)
         {
           avatars[avatar].gameObject.SetActive(true);
           if (FBUser.MainUser != null && !FBUser.MainUser.IsDefaultPicture())
           {
              avatars[avatar].Bitmap = FBUser.MainUser.GetPicture();
           }     
           avatar++;
         }
         while(avatar < avatars.Length)
         {
            avatars[avatar++].gameObject.SetActive(false);
         }

         string messageText;
         string coin = SpecialChars.MakeYellow(SpecialChars.CoinDyslexic(false) + totalCoins.ToString());
         // Example: ourScore 1500 against a first original score of 1200 gives 300.
         int delta = ourScore - highscore;
         // Any Facebook win selects the Facebook buttons and messages. A total of one here means
         // firstFB is the only win, while the multi-win count covers both kinds.
         if (numFBBeat > 0)
         { 
            fbButtons.SetActive(true);
            gcButtons.SetActive(false);
            if ((numFBBeat + numGCBeat) == 1)
            {
               Debug.Log("ourScore = " + ourScore + " challenge score =" + firstFB.GetScore() + ", diff=" + delta);
               messageText = string.Format(Language.Get("CompleteChallengeFB1"), coin, firstFB.GetChallenger().name, delta);
            }
            else
            {
               messageText = string.Format(Language.Get("CompleteChallengeFBm"), coin, numFBBeat + numGCBeat);
            }
         }
         else
         {
            fbButtons.SetActive(false);
            gcButtons.SetActive(true);
            if (numGCBeat == 1)
            {
               messageText = string.Format(Language.Get("CompleteChallengeGC1"), coin, firstGC.GetChallenger().name, delta);
            }
            else
            {
               messageText = string.Format(Language.Get("CompleteChallengeGCm"), coin, numGCBeat);
            }
         }

         message.Text = messageText;

         FEPopUp.Instance.Show(popUpHeight, gameObject, null, null);
         shown = true;
      }
      // Arena series 5 uses "leaderboard0", and endless levels use a per-level ID. Other levels
      // submit no score.
      if (level.LevelArea == TFLevelManager.AreaType.arena && level.LevelSeries == 5)
      {
         // Original leaderboard
         DLeaderboard.GetLeaderboard("leaderboard0").SubmitScore(ourScore, metaData);
      }
      else if (level.LevelArea == TFLevelManager.AreaType.endless)
      {
         // New leaderboards
			string leaderboard = TFLevelManager.Instance.GetLeaderboardID(level.LevelSeries, level.LevelArea, level.LevelNumber);
			Debug.Log("HeyZap Leaderboard " + leaderboard);
         // An empty or null ID skips every submission; submission runs whether or not any
         // challenge was beaten.
         if (leaderboard != null && leaderboard.Length > 0)
         {
				if (TFGooglePlayServices.Exists())
				{
					TFGooglePlayServices.Instance.SubmitScore(leaderboard, ourScore);
				}
            string distanceText = ourScore.ToString();
            distanceText = string.Format(Language.Get("DistanceMeters"), distanceText);
            TFHeyZap.Instance.SubmitScore(leaderboard, ourScore, distanceText);
            DLeaderboard lb = DLeaderboard.GetLeaderboard(leaderboard);
            lb.SubmitScore(ourScore, metaData);
            // The local leaderboard's update event is raised here after submitting, so listeners
            // see the new score.
            if (lb.scoresUpdatedEvent != null)
            {
               lb.scoresUpdatedEvent(lb);
            }
         }
      }

      return shown;
   }

   void OnAnswer1()
   {
      // Clearing the list makes HideComplete skip sending challenges and go straight to Finished.
      fbUserList = string.Empty;
      Hide();
   }

   void OnAnswer2()
   {
      Hide();
   }


   private void Hide()
   {
      // Coins are credited before the hide animation starts, on either answer.
      FEInfoBar.AwardCoins(totalCoins);
      FEPopUp.Instance.Hide(HideComplete, null);
   }

   private void HideComplete(System.Object userData)
   {
      gameObject.SetActive(false);
      // Sending reports back through SendFinished with a message string.
      if (fbUserList.Length > 0)
      {
         FESendFBChallenge.SendChallenges(SendFinished, fbUserList, level, ourScore, metaData);
      }
      else
      {
         Finished();
      }
   }

   private void SendFinished(string message)
   {
      // A non-empty message is shown with a single OK button, and Finished runs only after it is
      // dismissed.
      if (message != null && message.Length > 0)
      {
         FEQuestion.Instance.Ask(message, Language.Get("ButtonOk"), string.Empty, ErrorFinished, null, true, FEQuestion.Characters.None);
      }
      else
      {
         Finished();
      }
   }

   private void ErrorFinished(int answer, System.Object userData)
   {
      Finished();
   }

   private void Finished()
   {
      Debug.Log("FERechallengeDialopg finished");
      if (callback != null)
      {
         callback.Invoke();
      }
   }

   public float popUpHeight = 1200;
}
