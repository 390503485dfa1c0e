/*
 * Bounces the player on a platform built from a base and a top part, each with its own Animation.
 * A hit plays clip 1 on both, queues a crossfade back to clip 0, spawns bounce particles at the
 * player and marks the platform BOUNCING. Update returns it to IDLE once both bounce clips stop.
 * Pause saves and zeroes clip speeds so resume can restore them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BouncingPlatform : Actor {
	public float bounceFactor;
	public float minBounceVelocity;
	public float maxBounceVelocity;
	public string[] topAnimName;
	public string[] baseAnimName;

	private enum PlatformState { IDLE, BOUNCING, PAUSED};
	private PlatformState state;
	private PlatformState previousState;

	private GameObject goBase;
	private GameObject goTop;

	private Transform playerTr;
	private Animation baseAnim;
	private Animation topAnim;
	private Dictionary<string, float> baseAnimSpeed;
	private Dictionary<string, float> topAnimSpeed;

	private GameObject bounceParticlesPrefab;

	void Start () {
		state = PlatformState.IDLE;
		goBase = Utils.FindParentWithTag(gameObject, "BouncingPlatform_base");
		goTop = Utils.FindParentWithTag(gameObject, "BouncingPlatform_platform");
		bounceParticlesPrefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/Bounce");
		
		playerTr = GameObject.FindGameObjectWithTag("Player").transform;

		baseAnim = goBase.animation;
		topAnim = goTop.animation;
		baseAnimSpeed = new Dictionary<string, float>();
		topAnimSpeed = new Dictionary<string, float>();
	}
	
	void Update () {
		// Both name arrays need at least two entries: index 1 is the bounce clip, index 0 the one
		// queued after it.
		if (state == PlatformState.BOUNCING && !baseAnim.IsPlaying (baseAnimName [1]) && !topAnim.IsPlaying (topAnimName [1])) {
			ChangeState(PlatformState.IDLE);
		}
	}

	#region pause/resume
	// Called on pause
	void OnPause() {
		ChangeState (PlatformState.PAUSED);
		baseAnimSpeed.Clear ();
		// Only enabled clips are saved by name and frozen; clearing first keeps a name saved by an
		// earlier pause from being added twice.
		foreach (AnimationState state in baseAnim) {
			if(state.enabled) {
				baseAnimSpeed.Add (state.name, state.speed);
				state.speed = 0f;
			}
		}
		topAnimSpeed.Clear ();
		foreach (AnimationState state in topAnim) {
			if(state.enabled) {
				topAnimSpeed.Add (state.name, state.speed);
				state.speed = 0f;
			}
		}
    }
	
    // Called on resume
	void OnResume() {
		// The ChangeState call in OnPause stored the state from before the pause, so this restores
		// it.
		ChangeState (previousState);
		foreach (AnimationState state in baseAnim) {
			if(state.enabled) {
				state.speed = baseAnimSpeed[state.name];
			}
		}
		foreach (AnimationState state in topAnim) {
			if(state.enabled) {
				state.speed = topAnimSpeed[state.name];
			}
		}
	}
	#endregion

	public void OnPlayerHit() {
		ChangeState (PlatformState.BOUNCING);
		baseAnim.Play (baseAnimName [1]);
		topAnim.Play (topAnimName [1]);
		// Return to the idle animation automatically after the bounce animation is played
		baseAnim.CrossFadeQueued (baseAnimName [0]);
		topAnim.CrossFadeQueued (topAnimName [0]);

		Instantiate(bounceParticlesPrefab, playerTr.position, Quaternion.identity);
	}

	#region Event handling
	private void OnInvincibleHit() {
		OnPlayerHit();
	}
	public void OnRespawnedHit() {
		OnPlayerHit();
	}
	#endregion

	#region State changes
	private void ChangeState(PlatformState s) {
		previousState = state;
		state = s;
	}
	#endregion
}
