/*
 * At start, picks one colour at random from coloursArray and applies it to a TDQStretch on the
 * same object, if there is one.
 */
using UnityEngine;

public class RandomColour : MonoBehaviour {
		
	public Color[] coloursArray;
	private int randomInt;
	
	private TDQStretch tdqScript;
		
	// Use this for initialization

	void Start () 
    {
		if(gameObject.GetComponent<TDQStretch>())
		{
			tdqScript = gameObject.GetComponent<TDQStretch>();
		}
		
		if(coloursArray.Length > 0)
		{
			// The integer Range excludes its upper bound, so the index stays inside the array.
			randomInt = UnityEngine.Random.Range(0, coloursArray.Length);
			if(tdqScript)
			{
				tdqScript.Color = coloursArray[randomInt];
				tdqScript.UpdateColors();
			}
		}
	}
	
}
