// Stand-in for GoKit's GoTweenConfig: what a tween moves (localRotation as euler angles, a float by name) and how.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	internal enum Kind { Position, LocalPosition, Scale, LocalRotation, Float }

	internal class Property
	{
		public Kind kind;
		public string name;
		public Vector3 value;
		public bool relative;
	}

	internal readonly List<Property> properties = new List<Property>();
	internal float delay;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal GoUpdateType updateType = GoUpdateType.Update;
	internal Action<AbstractGoTween> completed;

	GoTweenConfig Add(Kind kind, string name, Vector3 value, bool isRelative)
	{
		properties.Add(new Property { kind = kind, name = name, value = value, relative = isRelative });
		return this;
	}

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add(Kind.Position, null, endValue, isRelative); }
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add(Kind.LocalPosition, null, endValue, isRelative); }
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add(Kind.Scale, null, endValue, isRelative); }
	public GoTweenConfig localRotation(Vector3 endEulerAngles, bool isRelative = false) { return Add(Kind.LocalRotation, null, endEulerAngles, isRelative); }

	/// <summary>A float property or field of the target, found by name.</summary>
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(Kind.Float, propertyName, new Vector3(endValue, 0f, 0f), isRelative); }

	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType ease) { easeType = ease; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType type) { updateType = type; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { completed = onComplete; return this; }
}
