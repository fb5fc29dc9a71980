// Stand-in for the Facebook plug-in's Graph API client: nobody is logged in, so every request fails.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	/// <summary>The Graph paths posted to, in order.</summary>
	public readonly List<string> Posted = new List<string>();

	static Facebook() { EngineHost.OnReset += () => instance.Posted.Clear(); }

	/// <summary>Nobody is logged in.</summary>
	public bool isSessionValid() { return false; }

	/// <summary>The handler gets (error, result).</summary>
	public void post(string graphPath, Action<string, object> completionHandler)
	{
		Posted.Add(graphPath);
		if (completionHandler != null) completionHandler("The user is not logged in", null);
	}
}
