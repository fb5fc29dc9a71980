/*
 * Fades a reward hint in and out. Each frame Show targets 1 when hints are allowed, a question is
 * visible and coin sponsorships remain, otherwise 0, and starts a half-second tween of Visible
 * only when that target changes. Visible drives both the scale and the quad's alpha.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FERewardHint : MonoBehaviour 
{
   private float currentTarget = 0f;

   /// <summary>
   /// Starts at -1 so Awake's assignment of 0 differs and applies the hidden state.
   /// </summary>
   private float visible = -1f;
   public float Visible
   { 
      get
      {
         return visible;
      }

      set
      {
         if (visible != value)
         {
            visible = value;
            if (visible == 0f)
            {
               if (this.gameObject.activeSelf)
               {
                  if (!TFLevelUnlockBase.CanShowRewardHint())
                  {
                     this.gameObject.SetActive(false);
                  }
               }
            }
            else
            {
               if (!gameObject.activeSelf)
               {
                  gameObject.SetActive(true);
               }
            }

            transform.localScale = new Vector3(visible, visible, 1f);
            if (quad)
            {
               quad.Color = UtilsColor.ReplaceAlpha(quad.Color, visible);
            }
         }
      }
   }

   public TDQStretch quad;

   void Awake()
   {
      Visible = 0f;
   }

   public void Show()
   {
      bool show = TFLevelUnlockBase.CanShowRewardHint() && FEQuestion.Instance.IsVisible() && FEInfoBar.Instance.NumCoinSponsorships() > 0;
      float newTarget = show ? 1f : 0f;
      if (newTarget != currentTarget)
      {
         Go.to(this, 0.5f, new GoTweenConfig().floatProp("Visible", newTarget, false));
         currentTarget = newTarget;
      }
      // At zero the object is deactivated only when hints are not allowed; otherwise it stays
      // active and keeps polling in Update.
      if (visible == 0f && !TFLevelUnlockBase.CanShowRewardHint())
      {
         this.gameObject.SetActive(false);
      }
   }

   void Update()
   {
      Show();
   }
}
