// Stand-in for the Unity engine: Application, AsyncOperation, Time, Random, Screen, SystemInfo, Handheld, Debug, Gizmos.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// Always English, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static AsyncOperation LoadLevelAsync(string name) { return Runtime.LoadLevelAsync(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Runtime.LoadLevelAsync(name, true); }
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	public class AsyncOperation
	{
		internal bool additive;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, unlike Unity, which measures each real frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get { return Runtime.frame / 60f; } }
		public static int frameCount { get { return Runtime.frame; } }
	}

	public static class Random
	{
		static int seedValue;
		static System.Random rng = new System.Random(0);

		public static int seed { get { return seedValue; } set { seedValue = value; rng = new System.Random(value); } }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		internal static int w = 960, h = 640;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h }; } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	public static class SystemInfo
	{
		public static int graphicsPixelFillrate { get { return -1; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// Logs the path and returns true without playing anything, unlike Unity.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("PlayFullScreenMovie " + path);
			return true;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { EngineHost.AddLog(message); }
		public static void LogWarning(object message) { EngineHost.AddLog(message); }
		public static void LogError(object message) { EngineHost.AddLog(message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
