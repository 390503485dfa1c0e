// Stand-in for the Unity engine: legacy Animation, AnimationState and AnimationClip (times advance, nothing moves).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		AnimationClip defaultClip;
		AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] List<AnimationState> states;
		[NonSerialized] readonly List<string> queued = new List<string>();

		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					if (defaultClip != null)
						states.Add(new AnimationState { name = defaultClip.name, clip = defaultClip });
					foreach (AnimationClip c in clips)
						if (c != null && this[c.name] == null)
							states.Add(new AnimationState { name = c.name, clip = c });
				}
				return states;
			}
		}

		AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
					if (s.enabled)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play() { return defaultClip != null && Play(defaultClip.name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			foreach (AnimationState o in States)
				if (o != s)
				{
					o.enabled = false;
					o.time = 0f;
				}
			s.enabled = true;
			return true;
		}

		public AnimationState PlayQueued(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return null;
			if (isPlaying)
				queued.Add(name);
			else
				Play(name);
			return s;
		}

		/// <summary>
		/// Starts the clip at once with no blending, unlike Unity's CrossFadeQueued, which fades
		/// the queued clip in.
		/// </summary>
		public AnimationState CrossFadeQueued(string name) { return PlayQueued(name); }

		public void Stop()
		{
			queued.Clear();
			foreach (AnimationState s in States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		internal override void Tick()
		{
			if (!enabled)
				return;
			foreach (AnimationState s in States)
			{
				if (!s.enabled)
					continue;
				s.time += Time.deltaTime * s.speed;
				// Every enabled state ends and rewinds once it runs past its length, unlike Unity,
				// where a clip set to loop keeps playing.
				if (s.time >= s.length || s.time < 0f)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
			if (queued.Count > 0 && !isPlaying)
			{
				string next = queued[0];
				queued.RemoveAt(0);
				Play(next);
			}
		}
	}
}
