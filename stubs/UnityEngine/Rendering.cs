// Stand-in for the Unity engine: cameras, renderers, materials, meshes, textures and particles (state only, nothing drawn).
using System;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material mat;
		[NonSerialized] bool unique;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material sharedMaterial { get { return mat; } set { mat = value; unique = false; } }
		public Material material
		{
			get
			{
				if (mat != null && !unique)
				{
					// The copy keeps the source's name, where Unity adds " (Instance)" to it.
					mat = new Material(mat);
					unique = true;
				}
				return mat;
			}
			set { mat = value; unique = false; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class TextMesh : Component { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;

		public static Camera mainCamera
		{
			get
			{
				foreach (Camera c in Runtime.cameras)
					if (!c.destroyed && c.enabled && c.go.CompareTag("MainCamera") && c.go.activeInHierarchy)
						return c;
				return null;
			}
		}

		public float aspect { get { return Screen.width / (float)Screen.height; } }
		public float GetScreenHeight() { return Screen.height; }

		/// <summary>
		/// Always treats the camera as orthographic, where Unity projects through the view frustum
		/// for a perspective camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Transform t = transform;
			float h = orthographicSize;
			return t.position + t.right * ((v.x - 0.5f) * 2f * h * aspect) + t.up * ((v.y - 0.5f) * 2f * h) + t.forward * v.z;
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 world = ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, 0f));
			return new Ray(world, transform.forward);
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		/// <summary>
		/// Emits nothing, unlike Unity.
		/// </summary>
		public void Emit() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, where Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		Material() { }
		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}
	}
}
