using UnityEngine;


public class UtilsLocalizedText : MonoBehaviour {
	
	public string	LocalizationID;
	
	void Awake () 
	{ 
		// An empty ID leaves the text for code to set. Otherwise the CCText text is replaced once,
		// at Awake.
		if(LocalizationID == string.Empty)		// We use this for dynamically setting the text, like on Secret Room buttons
			return;
		
		CCText this_text = GetComponent<CCText>();
		
		if(this_text!=null)
			this_text.Text	= Language.Get(LocalizationID);		
	}
	
}
