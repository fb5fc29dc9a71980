/*
 * Shows the handlebar model that matches the current bike's id and hides the other three. Id 0, or
 * any id other than 1 to 3, shows the moped handles.
 */
using UnityEngine;

public class TFHandleBars : MonoBehaviour
{

	public GameObject mopedHandles;
	public GameObject pitBikeHandles;
	public GameObject dirtBikeHandles;
	public GameObject classicBikeHandles;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void SetupHandleBars()
	{
		switch(TFBikeManager.Instance.CurrentBike.id)
		{
		case 1:
			SetActive(mopedHandles, false);
			SetActive(pitBikeHandles, true);
			SetActive(dirtBikeHandles, false);
			SetActive(classicBikeHandles, false);
			break;
		case 2:
			SetActive(mopedHandles, false);
			SetActive(pitBikeHandles, false);
			SetActive(dirtBikeHandles, true);
			SetActive(classicBikeHandles, false);
			break;
		case 3:
			SetActive(mopedHandles, false);
			SetActive(pitBikeHandles, false);
			SetActive(dirtBikeHandles, false);
			SetActive(classicBikeHandles, true);
			break;
		case 0:
		default:
			SetActive(mopedHandles, true);
			SetActive(pitBikeHandles, false);
			SetActive(dirtBikeHandles, false);
			SetActive(classicBikeHandles, false);
			break;
		}
	}

	/// <summary>
	/// Sets the legacy active flag on the object, then recurses into its children. Recursion stops
	/// at any object already in the wanted state, so that object's children are left as they are.
	/// Null objects are skipped.
	/// </summary>
	void SetActive(GameObject handleObject, bool active)
	{
		if (handleObject != null && handleObject.active != active)
		{
			handleObject.active = active;		
			for (int i = 0; i < handleObject.transform.childCount; i++)
			{
				SetActive(handleObject.transform.GetChild(i).gameObject, active);
			}
		}

	}


}
