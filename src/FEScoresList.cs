/*
 * Reveals a list of score elements one page at a time. BeginShowingScores records a start time,
 * and Update then grows the page count, adds each newly shown element's base score times
 * multiplier to a running total pushed into a PlayMaker float, and eases the scroll position so
 * rows dwell before scrolling. When every element is shown it stops and sets a PlayMaker
 * completion bool. FEScoreListEntry reads this component through the pages' userData.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class FEScoresList : MonoBehaviour 
{
   TFPages pages;
   public PlayMakerFSM scoreChangeFSM;
   public UtilsCameraMask cameraMask;
   public float delayBeforeShowingFirstScore = 0.05f;
   public float showScoreDuration = 0.2f;
   public float timeBetweenScores = 0.15f;
   public GoEaseType easeType = GoEaseType.ExpoOut;
   public float stationaryPercent = 0.75f;
   float timeZero = 0f;
   public string scoreChangeVariableName = "scoreCurrentTar";
   public string scoreChangesCompleteVariableName = "scoreFinishedAddingElements";
   public List<TFJumpStats.ScoreElement> scoreElements;
   int score;
   int scoredUpTo;
   int animatePage = -1;

   void Awake()
   {
      pages = GetComponent<TFPages>();
      pages.userData = this;
      pages.numPages = 0;
   }

   void Start()
   {
      cameraMask.ParentCamera = UtilsPrefabSingleton.instances["GUI_Camera"].GetComponent<Camera>();
   }

   public void BeginShowingScores(List<TFJumpStats.ScoreElement> scoreElements)
   {
      timeZero = Time.time;
      this.scoreElements = scoreElements;
      pages.numPages = 0;
      this.animatePage = -1;
      score = 0;
      scoredUpTo = 0;
      pages.ResetPages();
   }

   void Update()
   {
      // A zero start time marks the idle state.
      if (timeZero == 0f)
      {
         return;
      }


      float animTime = Time.time - timeZero;
      if (animTime > delayBeforeShowingFirstScore)
      {
         animTime -= delayBeforeShowingFirstScore;
         float scorePage = animTime / timeBetweenScores;
         // Runs 0.9 page ahead before rounding; e.g. scorePage 2.2 gives 3, so AnimateOnItem flags
         // page 2.
         animatePage = Mathf.RoundToInt(scorePage + 0.9f);

         scorePage = Mathf.Min(scorePage, scoreElements.Count);
         int numPages = Mathf.RoundToInt(scorePage);
         pages.numPages = numPages;
         // scoredUpTo makes sure each element is added to the total only once.
         for(int start = scoredUpTo; start < numPages; ++start)
         {
            score += scoreElements[start].baseScore * scoreElements[start].multiplier;
            ++scoredUpTo;
            FsmFloat variable = scoreChangeFSM.FsmVariables.GetFsmFloat(scoreChangeVariableName);
            variable.Value = score;
         }

         // Scrolling starts only once more pages exist than fit on screen; the offset is split
         // into its nearest whole page and a signed remainder of at most half a page.
         float rnumPages = Mathf.Max(0, scorePage - pages.numPagesVisibleAtOnce);
         float rnumPageAsInt = Mathf.Round(rnumPages);
         float remainder = rnumPages - rnumPageAsInt;
         float remainderSign = 1f;
         if (remainder < 0)
         {
            remainder = -remainder;
            remainderSign = -1f;
         }
         // dwell so we can see the entry off screen

         // The first stationaryPercent (after being modified to exclude the
         // 'in' portion) must be 0), so calculate this modified first.
         float oneSided = 0.5f * stationaryPercent;
         if (remainder < oneSided)
         {
            remainder = 0f;
         }
         else
         {
            // now scale this to the period after stationaryPercent
            remainder -= oneSided;
            // with stationairyPercent this should be 0.5
            remainder = 0.5f * (remainder / (0.5f - oneSided));
         }
         // Eases the remainder from 0 to 0.5. Example with stationaryPercent 0.75: oneSided is
         // 0.375, a remainder of 0.4375 rescales to 0.25 and eases to about 0.146.
         remainder = 0.5f - Mathf.Sin((0.5f - remainder) * Mathf.PI) / 2f;

         rnumPages = rnumPageAsInt + remainderSign * remainder;
         pages.SetScrollPos(rnumPages);

         if (pages.numPages == scoreElements.Count)
         {
            this.timeZero = 0f;
            this.animatePage = -1;
            FsmBool variable = scoreChangeFSM.FsmVariables.GetFsmBool(scoreChangesCompleteVariableName);
            variable.Value = true;
         }
      }
   }

   public bool AnimateOnItem(int page)
   {
      return page == (animatePage - 1);
   }
}
