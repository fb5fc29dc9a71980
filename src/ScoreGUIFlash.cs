/*
 * Fades a TDQStretch's colour back to its starting colour whenever newColor is set elsewhere, and
 * stretches the mesh height to fit the children that have content.
 */
using UnityEngine;

public class ScoreGUIFlash : MonoBehaviour 
{
	Color startColor;
	public Color newColor;
	TDQStretch meshScript;
	float meshSizeY;
	int meshSizeYTar;
	
	// Use this for initialization
	void Start ()
	{
		startColor = gameObject.GetComponent<TDQStretch>().Colors.colors[0];
		newColor = gameObject.GetComponent<TDQStretch>().Colors.colors[0];
		meshScript = gameObject.GetComponent<TDQStretch>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (newColor != startColor)
		{
			newColor = Color.Lerp(newColor, startColor, Time.deltaTime*2);
			gameObject.GetComponent<TDQStretch>().Colors.SetColor(newColor);
			gameObject.GetComponent<TDQStretch>().UpdateColors();
		}

		// figure out mesh size Y
		int chNr = 0;
		// The height target is the 1-based position of the last child that has children of its
		// own. With four children where only the second and third do, the target is 3 and Size.y
		// eases toward 4.
		meshSizeYTar = 0;
		
		foreach (Transform child in transform)
		{
			chNr++;
			if (child.childCount != 0)
			{
				meshSizeYTar = chNr;
			}
		}
		
		meshSizeY = Mathf.Lerp(meshSizeY, meshSizeYTar, Time.deltaTime * 5);
		
		meshScript.Size = new Vector2(meshScript.Size.x, 1 + meshSizeY);
	}
}
