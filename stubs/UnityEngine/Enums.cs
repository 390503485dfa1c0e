// Stand-in for the Unity engine: enums and attributes the game names.
using System;

namespace UnityEngine
{
	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public enum KeyCode { Escape = 27 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
	public enum FullScreenMovieControlMode { CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { AspectFit, AspectFill }
	/// <summary>
	/// Numbered from zero in this order, so the integer values differ from those of Unity's
	/// SystemLanguage.
	/// </summary>
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Russian, Spanish, Thai, Unknown }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
