// Stand-in for the Unity engine: base of the colliders; every shape is seen as an axis-aligned box.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;
		private bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		// A disabled collider or one on an inactive object has no bounds (zero box at the origin).
		public Bounds bounds
		{
			get { return IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); }
		}

		internal bool IsLive
		{
			get { return m_Enabled && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy; }
		}

		internal override void EngineAwake()
		{
			Physics.colliders.Add(this);
		}

		internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
		}

		// Shapes that keep upright whatever the rotation (the controller's capsule).
		internal virtual bool Upright { get { return false; } }

		internal Bounds WorldBounds()
		{
			Vector3 c, s;
			GetLocalBox(out c, out s);
			return Physics.ToWorld(transform, c, s, Upright);
		}
	}
}
