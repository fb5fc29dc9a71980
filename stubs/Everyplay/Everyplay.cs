// Stand-in for the Everyplay gameplay-recording plug-in: its settings and whether the device supports it.
using UnityEngine;

public class Everyplay : MonoBehaviour
{
	static Everyplay shared;

	public string clientId;
	public string clientSecret;
	public string redirectURI;

	/// <summary>The scene's Everyplay, or a hidden one kept across scene loads.</summary>
	public static Everyplay SharedInstance
	{
		get
		{
			if (!shared) shared = FindObjectOfType<Everyplay>();
			if (!shared)
			{
				GameObject go = new GameObject("Everyplay");
				DontDestroyOnLoad(go);
				shared = go.AddComponent<Everyplay>();
			}
			return shared;
		}
	}

	/// <summary>Recording works on phones only.</summary>
	public bool IsSupported() { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
}
