// Stand-in for the Unity engine: the host side (reset, frames, scenes, resources, input, log) - not Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> SocialReports = new List<string>();
		public static bool EchoLog;
		public static bool QuitRequested;

		internal static void AddLog(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Log.Add(line);
			if (EchoLog)
				Console.WriteLine(line);
		}

		public static void Reset(bool keepPrefs = false)
		{
			Runtime.Reset();
			Physics.Reset();
			Resources.Reset();
			Input.Reset();
			Log.Clear();
			SocialReports.Clear();
			Random.seed = 0;
			Screen.w = 960;
			Screen.h = 640;
			AudioListener.volume = 1f;
			Application.targetFrameRate = 0;
			QuitRequested = false;
			if (keepPrefs)
				PlayerPrefs.Load();
			else
				PlayerPrefs.Clear();
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Runtime.Frame();
		}

		public static void RegisterScene(string name, Action build) { Runtime.scenes[name] = build; }

		// A GameObject placed here becomes an asset: out of the scene, copied only by Instantiate.
		public static void PlaceResource(string path, Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
				MakeAsset(go);
			Resources.placed[path] = obj;
		}

		static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			Runtime.objects.Remove(go);
			foreach (Component c in go.components)
				Runtime.Unregister(c);
			foreach (Transform child in go.tr.children)
				MakeAsset(child.go);
		}

		public static void AddTouch(int fingerId, TouchPhase phase, Vector2 position) { Input.AddTouch(Input.next, fingerId, phase, position); }

		public static void Tap(Vector2 position)
		{
			Input.AddTouch(Input.next, 0, TouchPhase.Began, position);
			Input.AddTouch(Input.afterNext, 0, TouchPhase.Ended, position);
		}

		public static void PressKey(KeyCode key)
		{
			Input.next.keysDown.Add(key);
			Input.afterNext.keysUp.Add(key);
		}

		public static void Shutdown()
		{
			Runtime.SendToAll("OnApplicationPause", true);
			Runtime.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}
}
