// Stand-in for the iTween animation library: punches are recorded, not played.
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
	public class Punch
	{
		public GameObject target;
		public Vector3 amount;
		public float time;
	}

	public static readonly List<Punch> Punches = new List<Punch>();

	static iTween() { EngineHost.OnReset += () => Punches.Clear(); }

	public static void PunchRotation(GameObject target, Vector3 amount, float time)
	{
		Punches.Add(new Punch { target = target, amount = amount, time = time });
	}
}
