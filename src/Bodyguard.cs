/*
 * Moves a guard up and down to follow the player: once triggered it jumps when the player is more
 * than half a unit higher, climbs each frame towards the player's height, then falls under gravity
 * back to the height it had at Start. Callers drive it through trigger, bounce and disable, and
 * bounce passes on to the partner guard. Which animation set it uses depends on whether a partner
 * is assigned. It registers in the respawn list so OnReset restores its position, collider and
 * idle state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bodyguard : Actor {
    public Bodyguard otherBodyguard;
    public float maxDisplacement; 
	
	private BodyguardState state, previousState;
	/// <summary>
	/// Should we need it, here is the dark lord player!
	/// </summary>
	private Transform player;
	/// <summary>
	/// Height at Start; the floor that falling stops at and the height OnReset returns to.
	/// </summary>
	private float idlePosition;
	/// <summary>
	/// Descending speed.
	/// </summary>
	private float fallingSpeed;
	/// <summary>
	/// Graphical representation of the guy.
	/// </summary>
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo jumpingUp;
	private ForgeAnimationInfo jumpingIdle;
	private ForgeAnimationInfo touchingGround;
	private ForgeAnimationInfo moving;
	private ForgeAnimationInfo bouncing;
	
	#region Monobehaviour core methods
	void Start() {
		this.state = BodyguardState.IDLE;
		this.player = LevelFSM.player.transform;
		this.idlePosition = transform.position.y;
		this.fallingSpeed = 0f;

		this.animation = this.GetComponent<ForgeAnimation2d>();

		// A guard with a partner gets the first animation set, one without a partner the second.
		if (this.otherBodyguard != null) {
			this.idle = ForgeAnimationManager.GetAnimation ("buttafuori1_idle");
			this.jumpingUp = ForgeAnimationManager.GetAnimation ("buttafuori1_jump_start");
			this.jumpingIdle = ForgeAnimationManager.GetAnimation ("buttafuori1_jump_idle");
			this.touchingGround = ForgeAnimationManager.GetAnimation ("buttafuori1_jump_end");
			this.moving = ForgeAnimationManager.GetAnimation ("buttafuori1_spostamento");
			this.bouncing = ForgeAnimationManager.GetAnimation ("buttafuori1_pancia");
		}
		else {
			this.idle = ForgeAnimationManager.GetAnimation ("buttafuori2_idle");
			this.jumpingUp = ForgeAnimationManager.GetAnimation ("buttafuori2_jump_start");
			this.jumpingIdle = ForgeAnimationManager.GetAnimation ("buttafuori2_jump_idle");
			this.touchingGround = ForgeAnimationManager.GetAnimation ("buttafuori2_jump_end");
			this.moving = ForgeAnimationManager.GetAnimation ("buttafuori2_spostamento");
			this.bouncing = ForgeAnimationManager.GetAnimation ("buttafuori2_pancia");
		}

		LevelFSM.resetOnRespawnList.Add(gameObject);

		this.animation.PlayAnimation (this.idle, true);
	}
	
	void Update() {
	    switch(this.state) {
	    	case BodyguardState.IDLE:
	    		this.idleUpdate();
	    		break;

	    	case BodyguardState.TRIGGERED:
	    		this.triggeredUpdate();
	    		break;
	    	
	    	case BodyguardState.JUMPING:
	    		this.jumpingUpdate();
	    		break;

	    	case BodyguardState.FALLING:
	    		this.fallingUpdate();
	    		break;

	    	case BodyguardState.DISABLED:
	    		break;
			
			case BodyguardState.PAUSED:
				break;
	    }
	}

	#endregion

	#region FSM messages

	public void trigger() {
		// Only an idle guard can be triggered; calls while jumping, falling or disabled are
		// ignored.
		if (state == BodyguardState.IDLE) { 
			this.state = BodyguardState.TRIGGERED;
		}
	}

	public void disable() {
		if (this.state != BodyguardState.DISABLED) {
			this.collider.enabled = false;
			this.state = BodyguardState.DISABLED;
			this.animation.PlayAnimation (this.moving, false);
		}
	}

	#endregion

    #region FSM methods

	private void idleUpdate() {
		if (!this.animation.IsPlaying ()) { 
			this.animation.PlayAnimation (this.idle, true);
		}
	}

	private void triggeredUpdate() {
		if (!this.animation.IsPlaying ()) { 
			this.animation.PlayAnimation (this.idle, true);
		}

		float delta = player.transform.position.y - transform.position.y;

		// Check if the player is high enough to jump
		if (delta > 0.5f) {
			this.animation.PlayAnimation (this.jumpingUp, false);
			this.state = BodyguardState.JUMPING;
		}
	}
	
	private void jumpingUpdate() {
		float delta = player.transform.position.y - transform.position.y;

		if (!this.animation.IsPlaying ()) { 
			this.animation.PlayAnimation (this.jumpingIdle, true);
		}

		// Check if the player is above
		if (delta > 0f) {
			// The climb is capped per frame, not per second. Example: player 3 above with
			// maxDisplacement 0.2 means a 0.2 rise this frame; when the gap is 0.1 the guard rises
			// 0.1 and ends level.
			float height = Mathf.Min(delta, this.maxDisplacement);
			transform.Translate(0f, height, 0f);
		}
		else {
			// Once level with or above the player, the guard starts falling.
			this.state = BodyguardState.FALLING;
		}
	}

	private void fallingUpdate() {
		// Speed grows from zero on each fall; the guard moves down only if AppSettings.GRAVITY is
		// negative.
		this.fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;

		float translation = this.fallingSpeed * Time.deltaTime;

		transform.Translate(0f, translation, 0f);

		// Snapping to idlePosition removes the last frame's overshoot, and landing in IDLE means
		// trigger() is needed again before the next jump.
		if (transform.position.y <= this.idlePosition) {
			Vector3 pos = transform.position;
			pos.y = this.idlePosition;
			transform.position = pos;
			this.fallingSpeed = 0f;

			this.animation.PlayAnimation (this.touchingGround, false);
			this.state = BodyguardState.IDLE;
		}
	}

	public void bounce() {
		// Only a TRIGGERED guard bounces; it turns IDLE before calling its partner, so if the
		// partner points back the chain stops after two calls.
		if(this.state == BodyguardState.TRIGGERED) {
			this.state = BodyguardState.IDLE;
			this.animation.PlayAnimation (this.bouncing, false);

			if(this.otherBodyguard != null) {
				this.otherBodyguard.bounce();
			}
		}
	}

    #endregion

    #region Message handlers

	public void OnPause() {
        // The check keeps a second pause from overwriting previousState with PAUSED.
        if(this.state != BodyguardState.PAUSED) {
		    this.previousState = this.state;
		    this.state = BodyguardState.PAUSED;
			this.animation.IsPaused = true;
        }
    }

	public void OnResume() {
        if(this.state == BodyguardState.PAUSED) {
		    this.state = this.previousState;
			this.animation.IsPaused = false;
        }
    }

	/// <summary>
	/// Undoes disable() and puts the guard back on its start height.
	/// </summary>
	void OnReset() {
		this.collider.enabled = true;
		this.state = BodyguardState.IDLE;
		Vector3 pos = transform.position;
		pos.y = this.idlePosition;
		transform.position = pos;
		this.fallingSpeed = 0f;
		this.animation.PlayAnimation (this.idle, true);
	}

	void OnDestroy() {
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}
    #endregion
}
