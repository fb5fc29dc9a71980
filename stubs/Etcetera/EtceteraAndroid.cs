// Stand-in for the Etcetera Android plug-in: native alerts are recorded, and the host's part or a test answers them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>Each alert shown: title, message, positive button, negative button.</summary>
	public static readonly List<string[]> Alerts = new List<string[]>();

	static EtceteraAndroid() { EngineHost.OnReset += () => Alerts.Clear(); }

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Alerts.Add(new string[] { title, message, positiveButton, negativeButton });
	}
}

/// <summary>The plug-in's answers.</summary>
public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	static EtceteraAndroidManager() { EngineHost.OnReset += () => { alertButtonClickedEvent = null; alertCancelledEvent = null; }; }

	/// <summary>The player pressed the alert's button with this label.</summary>
	public static void AnswerAlert(string buttonLabel)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(buttonLabel);
	}
}
