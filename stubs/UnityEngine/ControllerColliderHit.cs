// Stand-in for the Unity engine: one contact of CharacterController.Move, sent with OnControllerColliderHit.
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal ControllerColliderHit(Collider collider, Vector3 normal)
		{
			this.collider = collider;
			this.normal = normal;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 normal { get; private set; }
	}
}
