// Stand-in for the Unity engine: the renderer's world box and whether the main camera sees it (physics part).
namespace UnityEngine
{
	public partial class Renderer
	{
		public bool isVisible { get { return enabled && Physics.IsVisible(this); } }

		internal override void EngineAwake()
		{
			Physics.renderers.Add(this);
		}

		// The mesh's box through the transform; a renderer without a mesh is a point at its position.
		internal Bounds WorldBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null)
				return new Bounds(transform.position, Vector3.zero);
			Bounds local = mesh.bounds;
			return Physics.ToWorld(transform, local.center, local.size, false);
		}
	}
}
