/*
 * Slides a screen in and out horizontally by 3200 units over half a second. On OnEnter it starts
 * off to the right, or to the left when the last history move was backward, and tweens to its
 * Awake position; on OnBeginLeave it tweens from there off the opposite side. Each finished tween
 * sends a completion message to the object's components.
 */
using UnityEngine;

public class FEScreenTransition : MonoBehaviour 
{
   private const float width = 3200f;
   public float Width
   {
      get
      {
         return width;
      }
   }
   private const float tweenDuration = 0.5f;
   Vector3 defaultPos;

   public bool playTransitionInSnd = true;

   void Awake()
   {
      defaultPos = transform.position;
   }

   void OnEnter()
   {
      if (enabled)
      {
         float target = width;
         if (playTransitionInSnd && TFSoundMgr.Exists())
         {
            // A zero move direction plays no sound and enters from the right.
            if (UtilsHistory.Instance.LastMoveDirection > 0)
            {
               TFSoundMgr.Instance.PlayFESound("General_SlideForward");
            }
            else if (UtilsHistory.Instance.LastMoveDirection < 0)
            {
               TFSoundMgr.Instance.PlayFESound("General_SlideBack");
            }
         }
         if (UtilsHistory.Instance.LastMoveDirection < 0)
         {
            target = -target;
         }
         Vector3 startPos = defaultPos;
         startPos.x += target;
         gameObject.transform.position = startPos;

         Go.to(transform, tweenDuration, new GoTweenConfig().position(defaultPos).setEaseType(GoEaseType.SineOut).onComplete(DoOnEnterCompleted));
      }
   }

   private void DoOnEnterCompleted(AbstractGoTween tween)
   {
      SendMessage("OnScreenTransitionEnterComplete", SendMessageOptions.DontRequireReceiver);
   }

   void OnBeginLeave()
   {
      if (enabled)
      {
         // Moving forward exits left while the next screen enters from the right; moving back
         // reverses both.
         float target = -width;
         if (UtilsHistory.Instance.LastMoveDirection < 0)
         {
            target = -target;
         }
         Vector3 endPos = defaultPos;
         endPos.x += target;
         gameObject.transform.position = defaultPos;

         Go.to(transform, tweenDuration, new GoTweenConfig().position(endPos).setEaseType(GoEaseType.SineOut).onComplete(DoOnBeginLeaveCompleted));
      }
   }

   private void DoOnBeginLeaveCompleted(AbstractGoTween tween)
   {
      SendMessage("OnScreenTransitionLeaveComplete", SendMessageOptions.DontRequireReceiver);
   }
}
