/*
 * Spins every child and shrinks it while its z angle lies within minMaxAngles, growing it back
 * toward scale 1 elsewhere.
 */
using UnityEngine;

public class MapBackglow : MonoBehaviour
{
	float scaleFactor;
	public float spinSpeed = 3.0f;
	public float scaleSpeed = 1.0f;
	public Vector2 minMaxAngles = new Vector2(30.0f, 180.0f);
	
    void Update ()
    {
		foreach (Transform child in transform)
		{
			child.Rotate(Vector3.back * Time.deltaTime * spinSpeed);
			if (child.eulerAngles.z > minMaxAngles.x && child.eulerAngles.z < minMaxAngles.y)
			{
				// Lerp shrinks by a fraction each frame and never quite reaches zero, while
				// MoveTowards below grows at a fixed rate and stops exactly at 1.
				scaleFactor = Mathf.Lerp(child.localScale.x, 0, scaleSpeed * Time.deltaTime);
				child.localScale = new Vector3(scaleFactor, scaleFactor, 1);
				continue;
			}
			
			scaleFactor = Mathf.MoveTowards(child.localScale.x, 1, scaleSpeed * Time.deltaTime);
			child.localScale = new Vector3(scaleFactor, scaleFactor, 1);

		}
	}
}
