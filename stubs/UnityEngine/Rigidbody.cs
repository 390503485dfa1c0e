// Stand-in for the Unity engine: rigid body; a non-kinematic body only falls with gravity and the forces put on it.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		// Unity's fixed step: a force acts over one physics step on a body of the default mass, 1.
		private const float ForceStep = 0.02f;

		private bool m_IsKinematic;
		private Vector3 m_CenterOfMass = Vector3.zero;
		internal Vector3 m_Velocity;

		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public Vector3 centerOfMass { get { return m_CenterOfMass; } }

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			if (!m_IsKinematic)
				m_Velocity += force * ForceStep;
		}

		internal override void EngineAwake()
		{
			Physics.bodies.Add(this);
		}

		internal void Advance(float dt)
		{
			if (m_IsKinematic)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			m_Velocity += Physics.gravity * dt;
			transform.position += m_Velocity * dt;
		}
	}
}
