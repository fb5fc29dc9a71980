using System;
using UnityEngine;

/// <summary>
/// The host's part: builds scene 0, steps frames and prints what happened.
/// </summary>
public static class Program
{
	public static int Main()
	{
		EngineHost.Reset();
		EngineHost.Step(10);
		Console.WriteLine("Stepped " + Time.frameCount + " frames.");
		return 0;
	}
}
