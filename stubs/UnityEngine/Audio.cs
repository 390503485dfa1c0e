// Stand-in for the Unity engine: AudioSource, AudioListener and AudioClip (play state only, no sound).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public int priority = 128;
		public bool loop, mute, bypassEffects, ignoreListenerVolume;
		public bool playOnAwake = true;
		public float time;
		[System.NonSerialized] bool playing, paused;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			if (clip == null)
				return;
			if (!paused)
				time = 0f;
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			if (playing)
				paused = true;
			playing = false;
		}

		public void Stop()
		{
			playing = paused = false;
			time = 0f;
		}

		internal override void EngineAwake()
		{
			if (playOnAwake && enabled)
				Play();
		}

		internal override void Tick()
		{
			if (!playing)
				return;
			if (clip == null)
			{
				Stop();
				return;
			}
			// Advances by frame time alone and ignores pitch, unlike Unity, where pitch changes
			// playback speed.
			time += Time.deltaTime;
			if (time < clip.length)
				return;
			if (loop && clip.length > 0f)
				time %= clip.length;
			else if (!loop)
				Stop();
		}
	}
}
