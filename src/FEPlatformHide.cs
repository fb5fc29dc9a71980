/*
 * On Awake, keeps or deactivates its GameObject by platform, using the iOS, Android or
 * other-platform flag.
 */
using UnityEngine;

public class FEPlatformHide : MonoBehaviour {

	public bool showOniOS       = true;
	public bool showOnAndroid   = true;
	public bool showOnOther     = true;

	void Awake()
	{
		gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer ? showOniOS : Application.platform == RuntimePlatform.Android ? showOnAndroid : showOnOther);
	}
}
