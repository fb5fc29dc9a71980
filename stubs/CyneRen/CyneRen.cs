// Stand-in for the CyneRen checkpoint analytics SDK: keeps the checkpoints passed and logs them.
using System.Collections.Generic;
using UnityEngine;

public static class CyneRen
{
	public static readonly List<string> checkpoints = new List<string>();

	static CyneRen()
	{
		EngineHost.OnReset += () => checkpoints.Clear();
	}

	public static void PassCheckpoint(string checkpoint)
	{
		checkpoints.Add(checkpoint);
		Debug.Log("Checkpoint " + checkpoint);
	}
}
