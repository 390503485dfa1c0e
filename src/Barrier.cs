/*
 * Shows a barrier that starts hidden, loops an idle animation while enabled, and on impact plays a
 * one-shot animation with the shield-hit sound before returning to idle.
 */
using UnityEngine;

public class Barrier : Actor {
	private BarrierState state, previousState;
    private ForgeAnimation2d animation; 
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo impact;
	#region Monobehaviour core methods

	void Start() {
		this.state = BarrierState.IDLE;	
		this.animation = this.GetComponent<ForgeAnimation2d>();	
		this.idle = ForgeAnimationManager.GetAnimation ("barrier_idle2");
		this.impact = ForgeAnimationManager.GetAnimation ("barrier_impact2");

		// Start hides the object, so the barrier appears only after enable().
		gameObject.SetActive (false);
	}

	void Update() {
	    switch(state) {
	    	case BarrierState.IDLE:
	    		break;
			
			case BarrierState.IMPACT:
                // Polled each frame; once the non-looping impact animation stops, the idle loop
                // takes over.
                if (!this.animation.IsPlaying()) {
                    this.state = BarrierState.IDLE;
					this.animation.PlayAnimation(this.idle, true);
				}
	    		break;

			case BarrierState.PAUSED:
	    		break;
		}
	}

	#endregion

	public void enable() {
		gameObject.SetActive (true);		
		this.animation.PlayAnimation(this.idle, true);
	}

	public void disable() {
		gameObject.SetActive (false);
	}

	public void goToImpact() {
		this.state = BarrierState.IMPACT;
		this.animation.PlayAnimation(this.impact, false);
		AlohaFSM.audioHub.Play(ClipId.SHIELD_HIT);
	}

	#region FSM messages

	void OnPause() {
		// Saving the state lets resume return to IMPACT and still finish the switch back to idle.
		this.previousState = this.state;
		this.state = BarrierState.PAUSED;
		this.animation.IsPaused = true;
	}

	void OnResume() {
		this.state = this.previousState;
		this.animation.IsPaused = false;
	}
	
	#endregion
}
