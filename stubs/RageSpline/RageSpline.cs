// Stand-in for the RageSpline vector-shape component: it keeps the spline's points and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class RageSpline : MonoBehaviour
{
	public class Point
	{
		public Vector3 position, inCtrl, outCtrl;
		public float width;
		public bool natural;
	}

	public class Spline
	{
		public readonly List<Point> points = new List<Point>();
	}

	/// <summary>Made in Awake.</summary>
	public Spline spline;

	void Awake() { spline = new Spline(); }

	public void ClearPoints() { spline.points.Clear(); }

	public void AddPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		spline.points.Insert(index, MakePoint(position, inCtrl, outCtrl, width, natural));
	}

	public void SetPoint(int index, Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		spline.points[index] = MakePoint(position, inCtrl, outCtrl, width, natural);
	}

	/// <summary>There is no mesh headless.</summary>
	public void RefreshMesh() { }

	static Point MakePoint(Vector3 position, Vector3 inCtrl, Vector3 outCtrl, float width, bool natural)
	{
		return new Point { position = position, inCtrl = inCtrl, outCtrl = outCtrl, width = width, natural = natural };
	}
}
