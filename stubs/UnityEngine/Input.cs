// Stand-in for the Unity engine: Input (touches and keys the host puts in for the next frame; no button is ever pressed).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public static class Input
	{
		internal sealed class FrameInput
		{
			public readonly List<Touch> touches = new List<Touch>();
			public readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		}

		static FrameInput current = new FrameInput();
		internal static FrameInput next = new FrameInput(), afterNext = new FrameInput();
		static readonly Dictionary<int, Vector2> lastPosition = new Dictionary<int, Vector2>();
		static Touch[] touchArray = new Touch[0];

		/// <summary>
		/// Only stored; touches are not cut to one when it is false, unlike Unity.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;

		public static Touch[] touches { get { return (Touch[])touchArray.Clone(); } }
		public static int touchCount { get { return touchArray.Length; } }
		public static bool GetKeyDown(KeyCode key) { return current.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return current.keysUp.Contains(key); }
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }

		internal static void AddTouch(FrameInput frame, int fingerId, TouchPhase phase, Vector2 position)
		{
			// tapCount is always 1 here, unlike Unity, which counts quick repeated taps at one
			// spot.
			frame.touches.Add(new Touch { fingerId = fingerId, phase = phase, position = position, deltaTime = Time.deltaTime, tapCount = 1 });
		}

		internal static void BeginFrame()
		{
			current = next;
			next = afterNext;
			afterNext = new FrameInput();
			touchArray = new Touch[current.touches.Count];
			for (int i = 0; i < touchArray.Length; i++)
			{
				Touch t = current.touches[i];
				Vector2 last;
				if (t.phase != TouchPhase.Began && lastPosition.TryGetValue(t.fingerId, out last))
					t.deltaPosition = t.position - last;
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					lastPosition.Remove(t.fingerId);
				else
					lastPosition[t.fingerId] = t.position;
				touchArray[i] = t;
			}
		}

		internal static void EndFrame()
		{
			current = new FrameInput();
			touchArray = new Touch[0];
		}

		internal static void Reset()
		{
			current = new FrameInput();
			next = new FrameInput();
			afterNext = new FrameInput();
			lastPosition.Clear();
			touchArray = new Touch[0];
			multiTouchEnabled = true;
		}
	}
}
