// Stand-in for the Unity engine: layer names of the project's fixed layer table.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"WalkableLayer", "CameraLayer"
		};

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] != null && names[i] == layerName)
					return i;
			}
			return -1;
		}
	}
}
