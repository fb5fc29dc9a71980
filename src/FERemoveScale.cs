/*
 * Sets localScale times the shared scale, capped at 1; FEScrollMap updates scale from its camera
 * size.
 */
using UnityEngine;

public class FERemoveScale : MonoBehaviour 
{
   public Vector3 localScale = Vector3.one;

   public static float scale = 1f;

   void LateUpdate()
   {
      Vector3 newScale = Mathf.Min(1, scale) * localScale;
      if (transform.localScale != newScale)
      {
         transform.localScale = newScale;
      }
   }
}
