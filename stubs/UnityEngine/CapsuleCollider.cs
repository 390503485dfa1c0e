// Stand-in for the Unity engine: capsule collider along the local Y axis, seen as its enclosing box.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		private float m_Radius = 0.5f;
		private float m_Height = 2f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = Vector3.zero;
			s = new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
		}
	}
}
