/*
 * Drives a pair of blade graphics that rise or fall when triggered, with a damage collider on only
 * while they stand up. A trigger flips the target state and starts a timer; after delay seconds
 * Update plays the sound and animation and sets the collider. Blades without loop react only to
 * their first trigger. The object registers in the respawn list so OnReset restores its starting
 * setup, and OnRespawnedHit keeps the collider off until the player has finished respawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class Blades : Actor {
    #region Public attributes

    /// <summary>
    /// Tile initial state, could be up or down. Up state means the player could be hurt with it.
    /// </summary>
	public BladesState initialState;
	public bool loop;
	public float delay;
    #endregion

	#region Private attributes
	
	/// <summary>
	/// Target side; during WAITING it already holds the new side while the blades still show the
	/// old one.
	/// </summary>
	private BladesState state;
	private BladesFSMState fsmState, previousFsmState;
	private Collider damage;
	private float timer;
	private bool activated;
	private Transform blades1;
	private Transform blades2;
	private Animation blades1Animation;
	private Animation blades2Animation;
	private bool isRespawning;

	#endregion

	#region Monobehaviour core methods

	void Start() {
		this.state = this.initialState;
		this.fsmState = BladesFSMState.IDLE;
		this.damage = this.transform.FindChild("Damage").collider;
		this.blades1 = this.transform.FindChild("BladesGfx1Pivot");
		this.blades2 = this.transform.FindChild("BladesGfx2Pivot");
		this.blades1Animation = this.blades1.animation;
		this.blades2Animation = this.blades2.animation;
		this.activated = false;
		this.timer = 0f;
		this.isRespawning = false;

		if (this.initialState == BladesState.UP) {
			this.damage.enabled = true;
			this.blades1.localScale = Vector3.one;
			this.blades2.localScale = Vector3.one;
		}
		else {
			this.damage.enabled = false;
			// A zero y scale hides the blades when they start down.
			this.blades1.localScale = new Vector3(1f, 0f, 1f);
			this.blades2.localScale = new Vector3(1f, 0f, 1f);
		}

		LevelFSM.resetOnRespawnList.Add(gameObject);
	}
	
	void Update() {

		// While the player is respawning the damage collider stays off; once respawn ends it comes
		// back only if the blades stand up (while a move is pending they stand opposite to state).
		if (isRespawning) {
			switch(fsmState) {
				case BladesFSMState.IDLE:
				case BladesFSMState.WAITING:
					if (LevelFSM.player.isRespawning() == false) {
						this.isRespawning = false;
						// Example: state DOWN during WAITING gives false == false, so the collider
						// comes back because the blades still stand up.
						this.damage.enabled = (this.state == BladesState.UP) == (this.fsmState == BladesFSMState.IDLE);
					}
					break;
			}
		}


	    switch(this.fsmState) {
			case BladesFSMState.IDLE:
				break;

		    case BladesFSMState.WAITING:
				// Time builds up only in WAITING, so a pause freezes the countdown.
				this.timer += Time.deltaTime;
				if (this.timer >= this.delay) {
                    this.fsmState = BladesFSMState.IDLE;
					if (this.state == BladesState.UP) {
						AlohaFSM.audioHub.Play(ClipId.BLADES_UP);
						// While a respawn is pending the collider stays off; the check at the top
						// of Update turns it on later.
						if (this.isRespawning == false) {
                        	this.damage.enabled = true;
						}
                        this.blades1Animation.Play("BladesUp");
                        this.blades2Animation.Play("BladesUp");
                    } else {
						AlohaFSM.audioHub.Play(ClipId.BLADES_DOWN);
                        this.damage.enabled = false;
                        this.blades1Animation.Play("BladesDown");
                        this.blades2Animation.Play("BladesDown");
                    }
				}
				break;

		    case BladesFSMState.PAUSED:
				break;
	    }
	}

	#endregion

	#region Event handling

	private void OnPlayerStunned() {
	}

	private void OnRespawnedHit() {
		this.isRespawning = true;
		this.damage.enabled = false;
	}

	#endregion

	#region FSM methods

	private void goDown() {
		this.state = BladesState.DOWN;
		this.fsmState = BladesFSMState.WAITING;
		this.timer = 0f;
	}

	private void goUp() {
		this.state = BladesState.UP;
		this.fsmState = BladesFSMState.WAITING;
		this.timer = 0f;
	}

	private void TriggerNotify() {
		if(this.activated && !this.loop) {
			// Just one use tiles don't react to further stimulus
			return;
		}
		this.activated= true;

		if(this.state == BladesState.UP) {
			this.goDown();
		}
		else {
			this.goUp();
		}
	}

	#endregion

    #region Message handlers

    void OnPause() {
	    this.previousFsmState = this.fsmState;
	    this.fsmState = BladesFSMState.PAUSED;

        foreach(AnimationState state in this.blades1Animation) {
            // Zero speed freezes every clip; OnResume sets speed 1 back rather than a saved value.
            state.speed = 0.0f;
        }
        foreach(AnimationState state in this.blades2Animation) {
            state.speed = 0.0f;
        }
    }

    void OnResume() {
	    this.fsmState = this.previousFsmState; 

        foreach(AnimationState state in this.blades1Animation) {
            state.speed = 1.0f;
        }
        foreach(AnimationState state in this.blades2Animation) {
            state.speed = 1.0f;
        }
    }

	void OnDestroy() {
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}

	void OnReset() {
		this.isRespawning = false;
		// Stopping the running clips first keeps them from changing the scales set just below.
		this.blades1Animation.Stop();
		this.blades2Animation.Stop();
		this.state = this.initialState;
		this.fsmState = BladesFSMState.IDLE;

		if (this.initialState == BladesState.UP) {
			this.damage.enabled = true;
			this.blades1.localScale = Vector3.one;
			this.blades2.localScale = Vector3.one;
		}
		else {
			this.damage.enabled = false;
			this.blades1.localScale = new Vector3(1f, 0f, 1f);
			this.blades2.localScale = new Vector3(1f, 0f, 1f);
		}

		this.timer = 0f;
		// Clearing this lets single-use blades react again after a reset.
		this.activated = false;
	}
	#endregion
}
