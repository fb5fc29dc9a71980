// Stand-in for PlayMaker's FSM component: named variables and the events sent to it; the graphs are editor data and don't run.
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	public string FsmName = "FSM";
	/// <summary>Set by whoever stands in for the graph.</summary>
	public string ActiveStateName = string.Empty;
	public FsmVariables FsmVariables = new FsmVariables();
	/// <summary>Every event sent, in order.</summary>
	[System.NonSerialized] public List<string> SentEvents = new List<string>();

	public bool Active { get { return isActiveAndEnabled; } }

	public void SendEvent(string eventName) { SentEvents.Add(eventName); }
}
