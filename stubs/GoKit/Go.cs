// Stand-in for the GoKit tween library: Go.to, the tweens it starts and their ease and update types.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, SineOut, QuadIn, QuadOut, QuadInOut, CubicInOut, QuartInOut, ExpoOut, BackIn, BackOut, BounceOut, Punch, FollowThroughBack }

public enum GoUpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

/// <summary>
/// Starts tweens and drives them from one hidden object kept across scene loads, made on demand
/// (again after the world was reset). Tweens whose target was destroyed are dropped.
/// </summary>
public class Go : MonoBehaviour
{
	static Go driver;
	static readonly List<GoTween> tweens = new List<GoTween>();

	static Go() { EngineHost.OnReset += () => tweens.Clear(); }

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (!driver)
		{
			GameObject go = new GameObject("GoKit");
			DontDestroyOnLoad(go);
			driver = go.AddComponent<Go>();
		}
		GoTween tween = new GoTween(target, duration, config);
		tweens.Add(tween);
		return tween;
	}

	internal static void Remove(GoTween tween) { tweens.Remove(tween); }

	void FixedUpdate() { Tick(GoUpdateType.FixedUpdate, Time.deltaTime); }

	void Update()
	{
		Tick(GoUpdateType.Update, Time.deltaTime);
		Tick(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
	}

	void LateUpdate() { Tick(GoUpdateType.LateUpdate, Time.deltaTime); }

	static void Tick(GoUpdateType type, float deltaTime)
	{
		foreach (GoTween tween in tweens.ToArray())
		{
			if (tween.updateType != type || !tweens.Contains(tween)) continue;
			try { tween.Advance(deltaTime); }
			catch (Exception e)
			{
				tween.destroy();
				Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
		}
	}

	/// <summary>The share of the way from start to end at time t (0..1) of the duration.</summary>
	internal static float Ease(GoEaseType type, float t)
	{
		const float s = 1.70158f;
		if (t >= 1f) return type == GoEaseType.Punch || type == GoEaseType.FollowThroughBack ? 0f : 1f;
		float u = 1f - t;
		switch (type)
		{
			case GoEaseType.SineOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return 1f - u * u;
			case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
			case GoEaseType.CubicInOut: return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
			case GoEaseType.QuartInOut: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u;
			case GoEaseType.ExpoOut: return 1f - Mathf.Pow(2f, -10f * t);
			case GoEaseType.BackIn: return t * t * ((s + 1f) * t - s);
			// Overshoots the end and settles back onto it.
			case GoEaseType.BackOut: return 1f + u * u * ((s + 1f) * -u + s);
			// Goes out to the end value and follows through back onto the start.
			case GoEaseType.FollowThroughBack: return Mathf.Sin(t * Mathf.PI);
			case GoEaseType.BounceOut:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			// Swings out towards the end value and back, dying away onto the start.
			case GoEaseType.Punch: return Mathf.Sin(t * Mathf.PI * 6f) * u;
			default: return t;
		}
	}
}

public abstract class AbstractGoTween
{
	/// <summary>Jumps to the end and completes now.</summary>
	public abstract void complete();
	/// <summary>Stops where it is, without completing.</summary>
	public abstract void destroy();
}

public class GoTween : AbstractGoTween
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	readonly object target;
	readonly float duration, delay;
	readonly GoEaseType easeType;
	internal readonly GoUpdateType updateType;
	readonly Action<AbstractGoTween> completed;
	readonly GoTweenConfig.Property[] properties;
	Vector3[] from, to;
	float elapsed;
	bool done;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		easeType = config.easeType;
		updateType = config.updateType;
		completed = config.completed;
		properties = config.properties.ToArray();
	}

	bool TargetGone { get { return target == null || (target is UnityEngine.Object && !(UnityEngine.Object)target); } }

	internal void Advance(float deltaTime)
	{
		if (TargetGone) { destroy(); return; }
		elapsed += deltaTime;
		if (elapsed < delay) return;
		float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		Apply(Go.Ease(easeType, t));
		if (t >= 1f) Finish();
	}

	public override void complete()
	{
		if (done) return;
		if (!TargetGone) Apply(Go.Ease(easeType, 1f));
		Finish();
	}

	public override void destroy()
	{
		done = true;
		Go.Remove(this);
	}

	void Finish()
	{
		destroy();
		if (completed != null) completed(this);
	}

	/// <summary>Start values are taken when the tween starts moving, after its delay.</summary>
	void Apply(float share)
	{
		if (from == null)
		{
			from = new Vector3[properties.Length];
			to = new Vector3[properties.Length];
			for (int i = 0; i < properties.Length; i++)
			{
				from[i] = Get(properties[i]);
				to[i] = properties[i].relative ? from[i] + properties[i].value : properties[i].value;
			}
		}
		for (int i = 0; i < properties.Length; i++) Set(properties[i], from[i] + (to[i] - from[i]) * share);
	}

	Vector3 Get(GoTweenConfig.Property p)
	{
		Transform t = target as Transform;
		switch (p.kind)
		{
			case GoTweenConfig.Kind.Position: return t.position;
			case GoTweenConfig.Kind.LocalPosition: return t.localPosition;
			case GoTweenConfig.Kind.Scale: return t.localScale;
			case GoTweenConfig.Kind.LocalRotation: return t.localRotation.eulerAngles;
		}
		// Any other property is read here as one number, through reflection on a property or else
		// a field, and Set writes back only x; GoKit itself also tweens vectors, colours and other
		// value types through its config.
		PropertyInfo property = target.GetType().GetProperty(p.name, Members);
		object value = property != null ? property.GetValue(target, null) : target.GetType().GetField(p.name, Members).GetValue(target);
		return new Vector3(Convert.ToSingle(value), 0f, 0f);
	}

	void Set(GoTweenConfig.Property p, Vector3 value)
	{
		Transform t = target as Transform;
		switch (p.kind)
		{
			case GoTweenConfig.Kind.Position: t.position = value; return;
			case GoTweenConfig.Kind.LocalPosition: t.localPosition = value; return;
			case GoTweenConfig.Kind.Scale: t.localScale = value; return;
			case GoTweenConfig.Kind.LocalRotation: t.localRotation = Quaternion.Euler(value); return;
		}
		PropertyInfo property = target.GetType().GetProperty(p.name, Members);
		if (property != null) property.SetValue(target, value.x, null);
		else target.GetType().GetField(p.name, Members).SetValue(target, value.x);
	}
}
