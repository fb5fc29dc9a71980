// Stand-in for UnityEngine (headless): built-in components — Camera (orthographic and perspective
// projection), colliders and Physics.Raycast against BoxColliders, Rigidbody, Renderer,
// ParticleSystem and Animation. Nothing is drawn or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Defaults to orthographic here, unlike a new Unity camera, which is perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		public void Render() { }

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float halfH = HalfHeight(p.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((p.x * 2f - 1f) * halfW, (p.y * 2f - 1f) * halfH, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float halfH = HalfHeight(local.z);
			float halfW = halfH * aspect;
			if (halfH == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / halfW * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}
		/// Half the height of the view at a distance in front of the camera, in world units.
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
			// A perspective ray starts at the camera's position here, while Unity's starts on the
			// near clip plane; the direction is the same.
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public struct Ray
	{
		Vector3 rayOrigin, rayDirection;
		public Ray(Vector3 origin, Vector3 direction) { rayOrigin = origin; rayDirection = direction.normalized; }
		public Vector3 origin { get { return rayOrigin; } set { rayOrigin = value; } }
		public Vector3 direction { get { return rayDirection; } set { rayDirection = value.normalized; } }
		public Vector3 GetPoint(float distance) { return rayOrigin + rayDirection * distance; }
		public override string ToString() { return "Origin: " + rayOrigin + ", Dir: " + rayDirection; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// The base collider is never hit, so Physics.Raycast here finds only BoxColliders, unlike
		/// Unity, which tests every collider shape.
		/// </summary>
		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 o = inv * (ray.origin - t.position);
			Vector3 d = inv * ray.direction;
			Vector3 min = Vector3.Scale(center - size * 0.5f, scale), max = Vector3.Scale(center + size * 0.5f, scale);
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axisHit = 0; float sign = -1f;
			for (int i = 0; i < 3; i++)
			{
				float lo = Mathf.Min(min[i], max[i]), hi = Mathf.Max(min[i], max[i]);
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				float s = -Mathf.Sign(d[i]);
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tMin) { tMin = t1; axisHit = i; sign = s; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			// A ray starting inside the box hits at distance 0 here, while Unity's Raycast does
			// not detect a collider that contains its origin.
			if (tMax < 0f) return false;
			distance = Mathf.Max(tMin, 0f);
			Vector3 n = Vector3.zero; n[axisHit] = sign;
			normal = t.rotation * n;
			return true;
		}
	}

	public class Collider2D : Behaviour { }

	public class Collision
	{
		public Rigidbody rigidbody;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : rigidbody != null ? rigidbody.transform : null; } }
		public GameObject gameObject { get { Transform t = transform; return t != null ? t.gameObject : null; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool isKinematic;
		public Vector3 inertiaTensor = Vector3.one;
		public Quaternion inertiaTensorRotation = Quaternion.identity;

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>
		/// Changes velocity at once by what one fixed step would give, unlike Unity, which applies
		/// forces during the next physics step; for example Force 10 on mass 2 with fixedDeltaTime
		/// 0.02 adds 0.1.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (dt / mass); break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in World.FindObjects(typeof(Collider), false))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d; Vector3 n;
				if (!c.Intersect(ray, out d, out n) || d > distance) continue;
				hits.Add(new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public int particleCount;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { Play(true); }
		/// <summary>
		/// Only a flag is set: no particles are emitted, so particleCount changes only when it is
		/// assigned or cleared.
		/// </summary>
		public void Play(bool withChildren) { playing = true; if (withChildren) ForChildren(p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) ForChildren(p => p.Stop(false)); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; if (withChildren) ForChildren(p => p.Clear(false)); }
		void ForChildren(Action<ParticleSystem> action)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) action(p);
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	/// Plays named clips over time; a clip that does not loop stops after its length.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode = WrapMode.Default;
		AnimationState current;

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode };
		}
		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }

		public bool isPlaying { get { return current != null && current.enabled; } }
		public bool IsPlaying(string name) { return isPlaying && current.name == name; }
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			if (current != null && current != s) current.enabled = false;
			current = s;
			s.time = 0f;
			s.enabled = true;
			return true;
		}

		internal void Tick()
		{
			if (!isPlaying || !enabled) return;
			current.time += Time.deltaTime * current.speed;
			WrapMode mode = current.wrapMode == WrapMode.Default ? wrapMode : current.wrapMode;
			if (current.time >= current.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
				current.enabled = false;
		}
	}
}
