/*
 * Fills one paged score row when TFPages sends OnSetUpPage: the FEScoresList stored in the pages'
 * userData supplies the element for that page index, shown as icon, colour and text such as "Jump
 * 100x3" when the multiplier exceeds 1.
 */
using UnityEngine;

public class FEScoreListEntry : MonoBehaviour 
{
   public CCText text;
   public TDQStretch icon;

   private Vector3 startPos;
   private GoTween tween;

   void Awake()
   {
      startPos = text.transform.localPosition;
   }

   void OnSetUpPage(TFPages.SetupPage page)
   {
      FEScoresList scoresRoot = page.pages.userData as FEScoresList;
      TFJumpStats.ScoreElement scoreElem = scoresRoot.scoreElements[page.page];
      icon.Bitmap = scoreElem.bitmap;
      icon.Color = scoreElem.colour;
      string display = scoreElem.name + " " + scoreElem.baseScore;
      if (scoreElem.multiplier > 1)
      {
         display += "x" + scoreElem.multiplier;
      }
      text.Text = display;

      // Flagged rows finish any running tween, jump 20 units left of the rest position taken in
      // Awake and slide back; other rows snap to it.
      if (scoresRoot.AnimateOnItem(page.page))
      {
         if (tween != null)
         {
            tween.complete();
         }
         Vector3 startPos = this.startPos;
         startPos.x -= 20;
         text.transform.localPosition = startPos;
         tween = Go.to(text.transform, scoresRoot.showScoreDuration, new GoTweenConfig().localPosition(this.startPos).setEaseType(scoresRoot.easeType));
      }
      else 
      {
         if (tween != null)
         {
            tween.complete();
            tween = null;
         }
         text.transform.localPosition = this.startPos;
      }
   }
}
