/*
 * Cross-fades looping music tracks, one AudioSource per listed resource path. SetCurrentMusic
 * loads and starts the chosen track; Update then raises its fade level toward 1 and lowers every
 * other playing track to 0, where it is stopped and its clip dropped. Each source's volume is its
 * fade level times masterVolume, and tracks started by SetCurrentMusic ignore the listener volume,
 * which is set to the sound-effects level. Start must run before the public methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicHandler : MonoBehaviour {

	// Variables

	Dictionary<string, AudioSource> sources;
	List<string> audioClips;
	Dictionary<string, float> volumes;

	float fadeAmount;

	string currentMusic;
	bool isFading;

	bool isPaused;
	float pauseTime;

	protected float masterVolume;
	protected bool masterVolumeChanged;
	
	// MonoBehaviour Methods
	
	void Start () {
		isPaused = false;
		pauseTime = 0;
		// This is the fade level change per second: a fade time of 2 gives 0.5, so a full fade
		// takes 2 seconds.
		fadeAmount = 1 / AppSettings.FADE_TIME;
		audioClips = new List<string>();
		audioClips.Add("Common/Sounds/Musics/alh_m_menu");
		audioClips.Add("Worlds/Antarctic/Sounds/Musics/alh_m_antarctic");
		audioClips.Add("Worlds/Jungle/Sounds/Musics/alh_m_jungle");
		audioClips.Add("Worlds/Desert/Sounds/Musics/alh_m_desert");
		audioClips.Add("Common/Sounds/Musics/alh_m_invincible");

		float defaultSfxVol = AlohaFSM.gameState.volume.GetSfxVolume();
		masterVolume = AlohaFSM.gameState.volume.GetMusicVolume();
		masterVolumeChanged = true;

		AudioListener.volume = defaultSfxVol;

		sources = new Dictionary<string, AudioSource>();
		volumes = new Dictionary<string, float>();
		
		AudioSource audioSource;

		foreach (var clip in audioClips) {
			audioSource = gameObject.AddComponent<AudioSource>();
			sources.Add(clip, audioSource);
			
			audioSource.mute = false;
			audioSource.bypassEffects = false;
			audioSource.playOnAwake = false;
			audioSource.loop = true;
			audioSource.priority = 128;
			audioSource.volume = 0f;
			volumes.Add(clip, 0f);
			audioSource.pitch = 1f;
		}
		
		isFading = false;
	}
	
	void Update () {
		if (isPaused) {
			return;
		}
		if (isFading) {
			// Cleared first and set again by any track still between its limits, so fading stops
			// once every playing track reaches 0 or 1. The master volume is applied in this loop
			// too.
			isFading = false;
			masterVolumeChanged = false;
			foreach (var music in sources.Keys) {
				if (!sources[music].isPlaying) {
					// Ignore this source and continue
				}
				else if (music == currentMusic) {
					volumes[music] += fadeAmount * Time.deltaTime;
					
					if (volumes[music] >= 1) {
						volumes[music] = 1;
					}
					else {
						isFading = true;
					}
					
					sources[music].volume = volumes[music] * masterVolume;
				}
				else {
					volumes[music] -= fadeAmount * Time.deltaTime;
					
					if (volumes[music] <= 0) {
						volumes[music] = 0;
						// Dropping the clip marks the track as finished, which PauseMusic relies
						// on when resuming.
						sources[music].Stop();
						sources[music].clip = null;
					}
					else {
						isFading = true;
					}
					
					sources[music].volume = volumes[music] * masterVolume;
				}
			}
		}
		else if (masterVolumeChanged && currentMusic != null && sources.ContainsKey(currentMusic)) {
			if (sources[currentMusic].isPlaying) {
				sources[currentMusic].volume = volumes[currentMusic] * masterVolume;
			}
			masterVolumeChanged = false;
		}
	}
	
	// Handle Input Methods

	public void SetCurrentMusic (string music) {
		if (music != null && sources.ContainsKey(music)) {
			currentMusic = music;
			if (!sources[currentMusic].isPlaying) {
				sources[currentMusic].clip = (AudioClip)Resources.Load(currentMusic, typeof(AudioClip));
				sources[currentMusic].ignoreListenerVolume = true;
				sources[currentMusic].Play();
				isFading = true;
			}
			else if (volumes[currentMusic] < 1) {
				isFading = true;
			}
		}
		else {
			// An unknown or null name fades every track out.
			currentMusic = null;
			isFading = true;
		}
	}

	public void SetCurrentVolume (float volume) {
		// Needs a current track, since the indexers throw on a null or missing key; a running fade
		// continues from this level.
		volumes[currentMusic] = volume;
		sources[currentMusic].volume = volumes[currentMusic] * masterVolume;
	}

	public void SetMasterVolume(float volume) {
		masterVolume = volume;
		masterVolumeChanged = true;
	}

	public void SetFadeTime (float fadeTime) {
		// A fade time of 0 gives infinity, so the next Update jumps every track straight to 0 or
		// 1.
		fadeAmount = 1 / fadeTime;
	}
	
	public void ResetFadeTime() {
		fadeAmount = 1 / AppSettings.FADE_TIME;
	}

	/// <summary>
	/// Pauses every track, the one still fading out too, since fading is suspended while paused.
	/// Remembers the current track's play position and restores it after Play, since Play can
	/// restart the clip.
	/// </summary>
	public void PauseMusic (bool paused) {
		if (currentMusic != null) {
			isPaused = paused;
			
			if (paused) {
				pauseTime = sources[currentMusic].time;
				foreach (var source in sources.Values) {
					source.Pause();
				}
			}
			else {
				// A track keeps its clip until it has faded out.
				foreach (var source in sources.Values) {
					if (source.clip != null) {
						source.Play();
					}
				}
				sources[currentMusic].time = pauseTime;
			}
		}
	}

}
