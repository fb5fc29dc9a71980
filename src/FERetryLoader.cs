/*
 * On start, picks the retry loader and shows the loading screen.
 */
using UnityEngine;

public class FERetryLoader : MonoBehaviour
{
   void Start()
   {
      FELoadingScreen.Instance.loader = FELoadingScreen.Loaders.RetryDoLoad;
      FELoadingScreen.Instance.EnsureVisible(0f, 0.5f);
   }
}
