// Stand-in for the Unity engine: character controller; Move slides its box against solid boxes, axis by axis.
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		// Contact is kept while a surface is this close; overlaps thinner than Overlap do not block.
		internal const float Skin = 0.01f;
		internal const float Overlap = 0.001f;

		private float m_Height = 2f;
		private float m_Radius = 0.5f;
		private float m_StepOffset = 0.3f;
		private bool m_IsGrounded;
		private Vector3 m_Velocity;

		public float height { get { return m_Height; } set { m_Height = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float stepOffset { get { return m_StepOffset; } set { m_StepOffset = value; } }
		public bool isGrounded { get { return m_IsGrounded; } }
		public Vector3 velocity { get { return m_Velocity; } }

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = Vector3.zero;
			s = new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
		}

		internal override bool Upright { get { return true; } }

		public CollisionFlags Move(Vector3 motion)
		{
			if (!IsLive)
				return CollisionFlags.None;
			Transform t = transform;
			Vector3 start = t.position;
			Bounds box = WorldBounds();
			float[] lo = { box.min.x, box.min.y, box.min.z };
			float[] hi = { box.max.x, box.max.y, box.max.z };
			float[] d = { motion.x, motion.y, motion.z };

			// Solid boxes near the path: [min x,y,z, max x,y,z] per collider. Its own children (an enemy's hit
			// and damage boxes) and other controllers do not block: walkers meet the player through those children.
			List<Collider> solids = new List<Collider>();
			List<float> boxes = new List<float>();
			float reach = Mathf.Abs(motion.x) + Mathf.Abs(motion.y) + Mathf.Abs(motion.z) + Skin * 2f;
			foreach (Collider c in Physics.colliders)
			{
				if (c.destroyed || c == this || c.isTrigger || c is CharacterController || !c.IsLive || IsOwn(c))
					continue;
				Bounds b = c.WorldBounds();
				Vector3 bl = b.min, bh = b.max;
				if (bl.x > hi[0] + reach || bh.x < lo[0] - reach || bl.y > hi[1] + reach || bh.y < lo[1] - reach
					|| bl.z > hi[2] + reach || bh.z < lo[2] - reach)
					continue;
				solids.Add(c);
				boxes.Add(bl.x); boxes.Add(bl.y); boxes.Add(bl.z);
				boxes.Add(bh.x); boxes.Add(bh.y); boxes.Add(bh.z);
			}

			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			List<Collider> touched = new List<Collider>();
			CollisionFlags flags = CollisionFlags.None;
			float[] moved = new float[3];
			// As Unity: up, then sideways, then down (a zero vertical move looks down for what it rests on,
			// a zero move touches nothing).
			if (d[1] > 0)
				flags |= Sweep(1, d[1], lo, hi, moved, solids, boxes, hits, touched);
			if (d[0] != 0)
				flags |= Sweep(0, d[0], lo, hi, moved, solids, boxes, hits, touched);
			if (d[2] != 0)
				flags |= Sweep(2, d[2], lo, hi, moved, solids, boxes, hits, touched);
			if (d[1] < 0 || d[1] == 0 && (d[0] != 0 || d[2] != 0))
				flags |= Sweep(1, d[1], lo, hi, moved, solids, boxes, hits, touched);

			Vector3 delta = new Vector3(moved[0], moved[1], moved[2]);
			t.position = start + delta;

			foreach (ControllerColliderHit hit in hits)
			{
				if (this == null || !gameObject.activeInHierarchy)
					break;
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			}

			m_IsGrounded = (flags & CollisionFlags.Below) != 0;
			m_Velocity = Time.deltaTime > 0 ? delta / Time.deltaTime : Vector3.zero;
			return flags;
		}

		private bool IsOwn(Collider c)
		{
			Transform mine = transform;
			for (Transform p = c.transform; p != null; p = p.parent)
			{
				if (p == mine)
					return true;
			}
			return false;
		}

		// Moves the box along one axis up to the first solid ahead and records the solids it then touches.
		// A solid counts as ahead when the box's middle has not passed its near face, so a box that sank
		// into it (a collider switched on around it, a platform moving up) is pushed back out.
		private CollisionFlags Sweep(int axis, float d, float[] lo, float[] hi, float[] moved, List<Collider> solids,
			List<float> boxes, List<ControllerColliderHit> hits, List<Collider> touched)
		{
			int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
			bool forward = d > 0;
			float mid = (lo[axis] + hi[axis]) * 0.5f;
			float allowed = d;
			for (int i = 0; i < solids.Count; i++)
			{
				if (!Ahead(i, axis, a1, a2, forward, mid, lo, hi, boxes))
					continue;
				if (forward)
					allowed = Mathf.Min(allowed, boxes[i * 6 + axis] - hi[axis]);
				else
					allowed = Mathf.Max(allowed, boxes[i * 6 + 3 + axis] - lo[axis]);
			}
			lo[axis] += allowed;
			hi[axis] += allowed;
			moved[axis] += allowed;

			CollisionFlags flags = CollisionFlags.None;
			for (int i = 0; i < solids.Count; i++)
			{
				if (!Ahead(i, axis, a1, a2, forward, mid, lo, hi, boxes))
					continue;
				float gap = forward ? boxes[i * 6 + axis] - hi[axis] : lo[axis] - boxes[i * 6 + 3 + axis];
				if (gap > Skin)
					continue;
				flags |= axis != 1 ? CollisionFlags.Sides : forward ? CollisionFlags.Above : CollisionFlags.Below;
				if (touched.Contains(solids[i]))
					continue;
				touched.Add(solids[i]);
				float[] n = new float[3];
				n[axis] = forward ? -1f : 1f;
				hits.Add(new ControllerColliderHit(solids[i], new Vector3(n[0], n[1], n[2])));
			}
			return flags;
		}

		private static bool Ahead(int i, int axis, int a1, int a2, bool forward, float mid, float[] lo, float[] hi, List<float> boxes)
		{
			int k = i * 6;
			if (Mathf.Min(hi[a1], boxes[k + 3 + a1]) - Mathf.Max(lo[a1], boxes[k + a1]) <= Overlap)
				return false;
			if (Mathf.Min(hi[a2], boxes[k + 3 + a2]) - Mathf.Max(lo[a2], boxes[k + a2]) <= Overlap)
				return false;
			return forward ? mid <= boxes[k + axis] : mid >= boxes[k + 3 + axis];
		}
	}
}
