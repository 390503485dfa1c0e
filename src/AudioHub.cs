/*
 * Plays sound effects through five AudioSource channels found on the same GameObject, with clips
 * held in an array indexed by ClipId. LoadSounds fills that array with the shared clips plus those
 * of the current world. UnloadSounds stops every channel and clears the same slots, so both must
 * run while LevelFSM.currentWorld names the same world. The Play overloads take the first idle
 * channel and otherwise restart or take over a busy one. The PlayIfNearest overloads play only
 * when the source is no farther from the player than the last accepted one, and OnPause/OnResume
 * record which channels were playing so only those resume.
 */
using UnityEngine;

public class AudioHub : MonoBehaviour {
	/// <summary>
	/// Every loop runs to this count, so the GameObject needs at least five AudioSource components
	/// or indexing channels throws.
	/// </summary>
	private const int NUM_CHANNELS = 5;
	/// <summary>
	/// Size of the clip slot array; every ClipId cast to int must be below this.
	/// </summary>
	private const int NUM_CLIPS = 35;
	private AudioSource[] channels;
	private AudioClip[] clips;
	/// <summary>
	/// One flag per channel, written by OnPause and read by OnResume.
	/// </summary>
	private bool[] pausedChannels;
	/// <summary>
	/// Position of the last source accepted by PlayIfNearest; starting at infinity makes the first
	/// call always pass.
	/// </summary>
	private Vector2 nearestSourcePosition;

	void Awake() {
		// Channel order follows component order; channel 0 is the one taken over when nothing is
		// free.
		channels = GetComponents<AudioSource>();
		clips = new AudioClip[NUM_CLIPS];
		pausedChannels = new bool[NUM_CHANNELS];
		nearestSourcePosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
	}

	/// <summary>
	/// Plays the clip in the ClipId slot. With playOnce it gives up if that clip is already playing
	/// anywhere; otherwise the lowest-numbered idle channel takes it. When all five are busy and
	/// overwrite is true, a channel already holding the same clip restarts, else channel 0 is
	/// replaced; with overwrite false the request is dropped. Example: all busy and the clip sits
	/// on channel 3, so channel 3 restarts at the new volume.
	/// </summary>
	public void Play(ClipId id, bool overwrite = true, bool playOnce = false, float volume = 1.0f) {
		int idx = (int) id;
		// Play the clip only if there isn't another of the same clip playing
		if(playOnce) {
			for(int i=0; i<NUM_CHANNELS; i++) {
				// Both tests are needed because a channel that has finished still keeps its clip
				// assigned; only one actually playing blocks the request.
				if(channels[i].isPlaying && channels[i].clip == clips[idx]) return;
			}
		}
		// Search for a free channel
		for(int i=0; i<NUM_CHANNELS; i++) {
			if(!channels[i].isPlaying) {
				channels[i].clip = clips[idx];
				channels[i].volume = volume;
				channels[i].Play();
				return;
			}
		}
		// If everything else fails and overwrite is enabled, restart the first channel holding the same clip or, if no one fits,
		// use the first channel
		if(overwrite) {
			for(int i=0; i<NUM_CHANNELS; i++) {
				// Every channel is busy at this point, so matching on the clip alone is enough;
				// Stop then Play starts the clip from its beginning.
				if(channels[i].clip == clips[idx]) {
					channels[i].Stop();
					channels[i].volume = volume;
					channels[i].Play();
					return;
				}
			}
			channels[0].clip = clips[idx];
			channels[0].volume = volume;
			channels[0].Play();
		}
	}

	/// <summary>
	/// Plays only when the source is at least as close to the player as the last accepted source,
	/// compared by squared distance from the player's current position. Example: player at (0,0)
	/// and stored (3,4) give 25; a source at (1,1) gives 2, plays and becomes the stored one; a
	/// later source at (6,0) gives 36 and is skipped. With no idle channel, channel 0 is always
	/// taken over.
	/// </summary>
	public void PlayIfNearest(ClipId id, Vector2 position, float volume = 1.0f) {
		int idx = (int) id;
		Vector2 playerPos = LevelFSM.player.GetPositionXY();
		float d = (playerPos - position).sqrMagnitude;
		// The <= lets a source at the same distance, including the same source again, play.
		if(d <= (playerPos - nearestSourcePosition).sqrMagnitude) {
			nearestSourcePosition = position;
			for(int i=0; i<NUM_CHANNELS; i++) {
				if(!channels[i].isPlaying) {
					channels[i].clip = clips[idx];
					channels[i].volume = volume;
					channels[i].Play();
					return;
				}
			}
			// No free channel: take over the first one
			channels[0].clip = clips[idx];
			channels[0].volume = volume;
			channels[0].Play();
		}
	}
	/// <summary>
	/// Same nearest-source rule as the ClipId overload, for a clip passed in by the caller.
	/// </summary>
	public void PlayIfNearest(AudioClip clip, Vector2 position, float volume = 1.0f) {
		Vector2 playerPos = LevelFSM.player.GetPositionXY();
		float d = (playerPos - position).sqrMagnitude;
		if(d <= (playerPos - nearestSourcePosition).sqrMagnitude) {
			nearestSourcePosition = position;
			for(int i=0; i<NUM_CHANNELS; i++) {
				if(!channels[i].isPlaying) {
					channels[i].clip = clip;
					channels[i].volume = volume;
					channels[i].Play();
					return;
				}
			}
			// No free channel: take over the first one
			channels[0].clip = clip;
			channels[0].volume = volume;
			channels[0].Play();
		}
	}

	/// <summary>
	/// Same channel choice as the ClipId overload, for a clip passed in by the caller.
	/// </summary>
	public void Play(AudioClip clip, bool overwrite = true, bool playOnce = false, float volume = 1.0f) {
		if(playOnce) {
			for(int i=0; i<NUM_CHANNELS; i++) {
				if(channels[i].isPlaying && channels[i].clip == clip) return;
			}
		}
		for(int i=0; i<NUM_CHANNELS; i++) {
			if(!channels[i].isPlaying) {
				channels[i].clip = clip;
				channels[i].volume = volume;
				channels[i].Play();
				return;
			}
		}
		if(overwrite) {
			for(int i=0; i<NUM_CHANNELS; i++) {
				if(channels[i].clip == clip) {
					channels[i].Stop();
					channels[i].volume = volume;
					channels[i].Play();
					return;
				}
			}
			channels[0].clip = clip;
			channels[0].volume = volume;
			channels[0].Play();
		}
	}

	/// <summary>
	/// Stores which channels were actually playing before pausing all of them, so OnResume leaves
	/// idle channels silent.
	/// </summary>
	void OnPause() {
		for(int i=0; i<NUM_CHANNELS; i++) {
			pausedChannels[i] = channels[i].isPlaying;
			channels[i].Pause();
		}
	}

	/// <summary>
	/// Resumes only the channels the last OnPause paused; one that had finished its clip stays
	/// stopped.
	/// </summary>
	void OnResume() {
		for(int i=0; i<NUM_CHANNELS; i++) {
			if(pausedChannels[i]) channels[i].Play();
		}
	}

	/// <summary>
	/// Fills the shared slots, then the set for the current world; any world name other than the
	/// two tested gets the third set. Slots the chosen world does not use keep whatever they held,
	/// and a path with no AudioClip leaves its slot null.
	/// </summary>
	public void LoadSounds() {
		// Resetting here makes the first PlayIfNearest after each load play whatever its distance.
		nearestSourcePosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

		// General sounds
		clips[(int) ClipId.FADE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_endlevel_fade");
		clips[(int) ClipId.FRIDGE_FALLING] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_endlevel_fridge_fall");
		clips[(int) ClipId.FRIDGE_TOUCHING] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_endlevel_fridge_hit");
		clips[(int) ClipId.ENEMY_EXPLOSION] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_enemy_explode");
		clips[(int) ClipId.CROCODILE_GUARD] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_warrior_step");
		clips[(int) ClipId.FALLING_PLATFORM] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_platform_falling");
		clips[(int) ClipId.STONE_PLATFORM_SHAKING] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_platform_trigger");
		clips[(int) ClipId.STONE_COLUMN] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_headbreaker");
		// Item sounds
		clips[(int) ClipId.COLLECTIBLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_item_icecream");
		clips[(int) ClipId.STAR_COLLECTIBLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_item_star");
		clips[(int) ClipId.HEART_COLLECTIBLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_item_heart");
		// Effect sounds
		clips[(int) ClipId.GAME_OVER_JINGLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_gameover");
		clips[(int) ClipId.LEVEL_CLEAR_JINGLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_levelclear");
		clips[(int) ClipId.NEW_RECORD_JINGLE] = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_m_newrecord");
		// Ice Shield sounds
		clips[(int) ClipId.SHIELD_HIT]      = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_shield_hit");
			
		// Antarctic
		if (LevelFSM.currentWorld.name == "Antarctic") {
			// Creatures
			clips[(int) ClipId.CRAB] = (AudioClip) Resources.Load("Worlds/Antarctic/Sounds/Effects/alh_s_crab");
			clips[(int) ClipId.SEAL_SLIDE] = (AudioClip) Resources.Load("Worlds/Antarctic/Sounds/Effects/alh_s_seal_attack");
			clips[(int) ClipId.SEAL_BOUNCE] = (AudioClip) Resources.Load("Worlds/Antarctic/Sounds/Effects/alh_s_seal_bounce");
			clips[(int) ClipId.ALBATROS] = (AudioClip) Resources.Load("Worlds/Antarctic/Sounds/Effects/alh_s_petrel");
			clips[(int) ClipId.LOBSTER] = (AudioClip) Resources.Load("Worlds/Antarctic/Sounds/Effects/alh_s_lobster");
		}
		// Jungle
		else if (LevelFSM.currentWorld.name == "Jungle") {
			// Creatures
			clips[(int) ClipId.PIRANHA_ATTACK] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_piranha_jump");
			clips[(int) ClipId.PIRANHA_BITE] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_piranha_bite");
			clips[(int) ClipId.SHAMAN_MAGIC] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_sciaman_shot");
			clips[(int) ClipId.TOTEM_FIREBALL] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_totem_shot");
			clips[(int) ClipId.TOTEM_HIT] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_totem_hit");
			clips[(int) ClipId.BOUNCING_PLATFORM] = (AudioClip) Resources.Load("Worlds/Jungle/Sounds/Effects/alh_s_flower_bounce");
		}
		// Desert
		else {
			// Creatures
			clips[(int) ClipId.MONKEY_BULLET] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_monkey_shot");
			clips[(int) ClipId.MONKEY_BULLET_IDLE] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_monkey_loop");
			clips[(int) ClipId.MONKEY_BULLET_BROKEN] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_monkey_break");
			clips[(int) ClipId.COBRA_IDLE] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_snake_idle");
			clips[(int) ClipId.COBRA_ATTACK] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_snake_attack");
			clips[(int) ClipId.CONDOR] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_condor");
			// Traps
			clips[(int) ClipId.BLADES_UP] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_trap_open");
			clips[(int) ClipId.BLADES_DOWN] = (AudioClip) Resources.Load("Worlds/Desert/Sounds/Effects/alh_s_trap_close");
		}
	}

	/// <summary>
	/// Clears the shared slots plus the slots of the world named by LevelFSM.currentWorld now; if
	/// that world differs from the one LoadSounds saw, the earlier world's clips stay in their
	/// slots.
	/// </summary>
	public void UnloadSounds() {
		for(int i=0; i<NUM_CHANNELS; i++) {
			// Channels are stopped before the slots are emptied so no sound goes on past the
			// unload.
			channels[i].Stop();
		}
		// General sounds
		clips[(int) ClipId.FADE] = null;
		clips[(int) ClipId.FRIDGE_FALLING] = null;
		clips[(int) ClipId.FRIDGE_TOUCHING] = null;
		clips[(int) ClipId.ENEMY_EXPLOSION] = null;
		clips[(int) ClipId.CROCODILE_GUARD] = null;
		clips[(int) ClipId.FALLING_PLATFORM] = null;
		clips[(int) ClipId.STONE_PLATFORM_SHAKING] = null;
		clips[(int) ClipId.STONE_COLUMN] = null;
		// Item sounds
		clips[(int) ClipId.COLLECTIBLE] = null;
		clips[(int) ClipId.STAR_COLLECTIBLE] = null;
		clips[(int) ClipId.HEART_COLLECTIBLE] = null;
		// Effect sounds
		clips[(int) ClipId.GAME_OVER_JINGLE] = null;
		clips[(int) ClipId.NEW_RECORD_JINGLE] = null;
		// Ice Shield sounds
		clips[(int) ClipId.SHIELD_HIT]      = null;
		clips[(int) ClipId.LEVEL_CLEAR_JINGLE] = null;
		
		// Antarctic
		if (LevelFSM.currentWorld.name == "Antarctic") {
			// Creatures
			clips[(int) ClipId.CRAB] = null;
			clips[(int) ClipId.SEAL_SLIDE] = null;
			clips[(int) ClipId.SEAL_BOUNCE] = null;
			clips[(int) ClipId.ALBATROS] = null;
			clips[(int) ClipId.LOBSTER] = null;
		}
		// Jungle
		else if (LevelFSM.currentWorld.name == "Jungle") {
			// Creatures
			clips[(int) ClipId.PIRANHA_ATTACK] = null;
			clips[(int) ClipId.PIRANHA_BITE] = null;
			clips[(int) ClipId.SHAMAN_MAGIC] = null;
			clips[(int) ClipId.TOTEM_FIREBALL] = null;
			clips[(int) ClipId.TOTEM_HIT] = null;
			clips[(int) ClipId.BOUNCING_PLATFORM] = null;
		}
		// Desert
		else {
			// Creatures
			clips[(int) ClipId.MONKEY_BULLET] = null;
			clips[(int) ClipId.MONKEY_BULLET_IDLE] = null;
			clips[(int) ClipId.MONKEY_BULLET_BROKEN] = null;
			clips[(int) ClipId.COBRA_IDLE] = null;
			clips[(int) ClipId.COBRA_ATTACK] = null;
			clips[(int) ClipId.CONDOR] = null;
			// Traps
			clips[(int) ClipId.BLADES_UP] = null;
			clips[(int) ClipId.BLADES_DOWN] = null;
		}
	}

}
