// Stand-in for the Unity engine: ray casts against collider boxes, and the per-frame physics step
// (rigid bodies, trigger messages, renderers leaving the main camera's view).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		private static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
		private static Vector3 m_Gravity = defaultGravity;
		private static HashSet<Pair> touching = new HashSet<Pair>();
		private static HashSet<Renderer> visible = new HashSet<Renderer>(new Same<Renderer>());
		// Every collider, body and renderer woken in the scene (Object.FindObjectsOfType is too slow per Move).
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<Renderer> renderers = new List<Renderer>();

		public static Vector3 gravity { get { return m_Gravity; } set { m_Gravity = value; } }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// Nearest first. A collider the ray starts inside is not hit, as in Unity.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
				return hits.ToArray();
			float[] o = { origin.x, origin.y, origin.z };
			float[] v = { dir.x, dir.y, dir.z };
			foreach (Collider c in colliders)
			{
				if (c.destroyed || !c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				// Every collider is hit as its axis-aligned world box, whatever its shape. Unity
				// tests the real sphere, capsule or mesh shape.
				Bounds b = c.WorldBounds();
				float[] lo = { b.min.x, b.min.y, b.min.z };
				float[] hi = { b.max.x, b.max.y, b.max.z };
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int face = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (v[i] == 0f)
					{
						miss = o[i] < lo[i] || o[i] > hi[i];
						continue;
					}
					float t1 = (lo[i] - o[i]) / v[i], t2 = (hi[i] - o[i]) / v[i];
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > enter) { enter = t1; face = i; }
					if (t2 < exit) exit = t2;
					miss = enter > exit;
				}
				if (miss || face < 0 || enter < 0f || enter > distance)
					continue;
				float[] n = new float[3];
				n[face] = v[face] > 0 ? -1f : 1f;
				// Only point, normal and distance are filled in. Unity's hit also names the
				// collider that was struck.
				RaycastHit hit = new RaycastHit();
				hit.point = origin + dir * enter;
				hit.normal = new Vector3(n[0], n[1], n[2]);
				hit.distance = enter;
				hits.Add(hit);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		internal static void Reset()
		{
			m_Gravity = defaultGravity;
			touching.Clear();
			visible.Clear();
			colliders.Clear();
			bodies.Clear();
			renderers.Clear();
		}

		internal static void Step()
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			renderers.RemoveAll(r => r.destroyed);
			// Bodies move once per rendered frame by Time.deltaTime, where Unity steps them on a
			// fixed timestep.
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (!body.destroyed && body.gameObject.activeInHierarchy)
					body.Advance(Time.deltaTime);
			}
			StepTriggers();
			StepVisibility();
		}

		internal static bool IsVisible(Renderer r)
		{
			return visible.Contains(r);
		}

		internal static Bounds ToWorld(Transform t, Vector3 c, Vector3 s, bool upright)
		{
			Vector3 scale = t.lossyScale;
			Vector3 e = new Vector3(Mathf.Abs(s.x * scale.x), Mathf.Abs(s.y * scale.y), Mathf.Abs(s.z * scale.z)) * 0.5f;
			if (upright)
				return new Bounds(t.position + Vector3.Scale(c, scale), e * 2f);
			Quaternion r = t.rotation;
			if (r != Quaternion.identity)
			{
				Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
				e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			}
			return new Bounds(t.TransformPoint(c), e * 2f);
		}

		// Trigger pairs: at least one trigger, at least one side moved by a controller or rigid body, not both on the same one.
		private static void StepTriggers()
		{
			List<Collider> live = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			List<Component> owners = new List<Component>();
			foreach (Collider c in colliders)
			{
				if (c.destroyed || !c.IsLive)
					continue;
				live.Add(c);
				boxes.Add(c.WorldBounds());
				owners.Add(BodyOf(c));
			}

			HashSet<Pair> now = new HashSet<Pair>();
			List<Pair> found = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				if (owners[i] == null)
					continue;
				for (int j = 0; j < live.Count; j++)
				{
					if (j == i || (owners[j] != null && j < i) || ReferenceEquals(owners[i], owners[j]))
						continue;
					// Two solid colliders that overlap send no messages here. Unity sends them
					// OnCollisionEnter, OnCollisionStay and OnCollisionExit.
					if (!live[i].isTrigger && !live[j].isTrigger)
						continue;
					if (!boxes[i].Intersects(boxes[j]))
						continue;
					Pair p = new Pair(live[i], live[j]);
					if (now.Add(p))
						found.Add(p);
				}
			}

			List<Pair> parted = new List<Pair>();
			foreach (Pair p in touching)
			{
				if (!now.Contains(p) && p.a != null && p.b != null && p.a.IsLive && p.b.IsLive)
					parted.Add(p);
			}
			HashSet<Pair> before = touching;
			touching = now;
			foreach (Pair p in parted)
				Send(p, "OnTriggerExit");
			foreach (Pair p in found)
				Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		private static void Send(Pair p, string message)
		{
			if (p.a != null && p.b != null)
				p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
			if (p.a != null && p.b != null)
				p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
		}

		private static Component BodyOf(Collider c)
		{
			if (c is CharacterController)
				return c;
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null)
					return body;
			}
			return c.GetComponent<CharacterController>();
		}

		/// <summary>
		/// Only the x-y rectangle of the main camera's orthographic view counts here, and only
		/// OnBecameInvisible is ever sent. Unity also sends OnBecameVisible and counts every
		/// camera.
		/// </summary>
		private static void StepVisibility()
		{
			Camera cam = Camera.mainCamera;
			bool haveCam = cam != null;
			float cx = 0, cy = 0, hw = 0, hh = 0;
			if (haveCam)
			{
				Vector3 pos = cam.transform.position;
				cx = pos.x;
				cy = pos.y;
				hh = cam.orthographicSize;
				hw = hh * cam.aspect;
			}
			HashSet<Renderer> now = new HashSet<Renderer>(new Same<Renderer>());
			HashSet<Renderer> seen = new HashSet<Renderer>(new Same<Renderer>());
			List<Renderer> gone = new List<Renderer>();
			foreach (Renderer r in renderers)
			{
				if (r.destroyed || !r.enabled || !r.gameObject.activeInHierarchy)
					continue;
				seen.Add(r);
				bool inView = false;
				if (haveCam)
				{
					Bounds b = r.WorldBounds();
					Vector3 lo = b.min, hi = b.max;
					inView = lo.x <= cx + hw && hi.x >= cx - hw && lo.y <= cy + hh && hi.y >= cy - hh;
				}
				if (inView)
					now.Add(r);
				else if (visible.Contains(r))
					gone.Add(r);
			}
			// A disabled renderer or one on an inactive object keeps its state until it is drawn again.
			foreach (Renderer r in visible)
			{
				if (!seen.Contains(r) && r != null)
					now.Add(r);
			}
			visible = now;
			foreach (Renderer r in gone)
			{
				if (r != null)
					r.gameObject.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
			}
		}

		private sealed class Same<T> : IEqualityComparer<T> where T : class
		{
			public bool Equals(T x, T y) { return ReferenceEquals(x, y); }
			public int GetHashCode(T x) { return RuntimeHelpers.GetHashCode(x); }
		}

		// An unordered pair of colliders, compared by reference.
		private struct Pair : System.IEquatable<Pair>
		{
			public readonly Collider a, b;

			public Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair o)
			{
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}

			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}
	}
}
