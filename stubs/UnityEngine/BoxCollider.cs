// Stand-in for the Unity engine: box collider (center and size in local space).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public Vector3 extents { get { return m_Size * 0.5f; } }

		internal override void GetLocalBox(out Vector3 c, out Vector3 s)
		{
			c = m_Center;
			s = m_Size;
		}
	}
}
