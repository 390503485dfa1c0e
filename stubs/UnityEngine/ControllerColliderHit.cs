// Stand-in for the Unity engine: one contact of CharacterController.Move, sent with OnControllerColliderHit.
namespace UnityEngine
{
	public class ControllerColliderHit
	{
		internal ControllerColliderHit(Collider collider, Vector3 normal, Vector3 point, Vector3 moveDirection)
		{
			this.collider = collider;
			this.normal = normal;
			this.point = point;
			this.moveDirection = moveDirection;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 normal { get; private set; }
		public Vector3 point { get; private set; }
		public Vector3 moveDirection { get; private set; }
	}
}
