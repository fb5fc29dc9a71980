/*
 * Shows a native Android confirmation before quitting, opened either by a button release or, on an
 * instance with isGlobal set, by the Escape key while no ad is showing. The app quits only when
 * the answered button's text equals the localised "Yes" label.
 */
using UnityEngine;

public class FEQuitAppButton : MonoBehaviour
{
   public bool isGlobal = false;

   /// <summary>
   /// Static, so one flag covers every instance; it blocks a second alert until either alert
   /// callback clears it.
   /// </summary>
   static bool open = false;
   private void OnRelease(UIUser user)
   {
      AskQuit();
   }

   private static bool initialised = false;
   private static void Init()
   {
      // Subscribes the static handlers once; repeat subscriptions would run each handler several
      // times per answer.
      if (initialised == false)
      {
         EtceteraAndroidManager.alertButtonClickedEvent += new System.Action<string>(AlertAnswered);
         EtceteraAndroidManager.alertCancelledEvent += new System.Action (AlertCanceled);
         initialised = true;
      }
   }

   private void Update()
   {
      if (isGlobal && Input.GetKeyDown(KeyCode.Escape))
      {
         if (Advertising.Instance.IsShowing() == Advertising.States.Showing)
         {
            return;
         }
         AskQuit();
      }
   }

   public static void AskQuit()
   {
      Init();
      if (!open)
      {
         open = true;

         EtceteraAndroid.showAlert(
            Language.Get("AreYouSureTitle"),
            Language.Get("QuitAreYouSure"), 
            Language.Get("ButtonNo"), 
            Language.Get("Yes"));
      }
   }

   static void AlertAnswered(string button)
   {
      open = false;
      if (button.Equals(Language.Get("Yes")))
      {
         Application.Quit();
      }
   }
   
   static void AlertCanceled()
   {
      open = false;
   }
}
