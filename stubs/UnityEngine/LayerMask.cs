// Stand-in for the Unity engine: layer numbers of the project's layers that the game asks for by name.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] names = {
			null, null, null, null, null, null, null, null,
			"WalkableLayer", "CameraLayer"
		};

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == layerName)
					return i;
			}
			return -1;
		}
	}
}
