// Stand-in for the Unity engine: capsule collider along the local Y axis, seen as its enclosing box.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private float m_Radius = 0.5f;
		private float m_Height = 2f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = m_Center;
			s = new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
		}
	}
}
