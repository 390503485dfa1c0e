// Stand-in for the Unity engine: one hit of Physics.Raycast/RaycastAll.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}
}
