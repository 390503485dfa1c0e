/*
 * A barrier pickup inside a bubble. Any player hit, including a respawned or invincible one, hides
 * the barrier sprite, disables the collider and plays the bubble pop once; Update then hides the
 * bubble when that pop ends.
 */
using UnityEngine;

public class StaticCollectible : Actor {
	
	void Start () {
		state = BarrierCollectibleState.IDLE;
		
		bubble = transform.FindChild("BarrierBubble");
		bubbleAnimation = bubble.GetComponent<ForgeAnimation2d>();
		
		barrier = transform.FindChild("BarrierSprite");
		barrierAnimation = barrier.GetComponent<ForgeAnimation2d>();

		barrierIdle = ForgeAnimationManager.GetAnimation("collectible_shield");
		bubbleIdle = ForgeAnimationManager.GetAnimation("collectible_bubble_idle");
		bubblePop = ForgeAnimationManager.GetAnimation("collectible_bubble_pop2");
		
		barrierAnimation.PlayAnimation(barrierIdle, true);
		bubbleAnimation.PlayAnimation(bubbleIdle, true);
	}
	
	void Update() {
		switch (state) {
		case BarrierCollectibleState.FADING_OUT:
			// Hiding waits for the pop to finish; in PAUSED nothing happens, so hiding resumes
			// once OnResume restores FADING_OUT.
			if (bubble.renderer.enabled && !bubbleAnimation.IsPlaying()) {
				bubble.renderer.enabled = false;
			}
			break;
		case BarrierCollectibleState.PAUSED:
			break;
		}
	}
	
	void OnPlayerHit() {
		state = BarrierCollectibleState.FADING_OUT;
		// Disabling the collider keeps a second hit from replaying the pop.
		collider.enabled = false;
		
		barrier.renderer.enabled = false;
		bubbleAnimation.PlayAnimation(bubblePop, false);
	}

    void OnRespawnedHit()
    {
        OnPlayerHit();
    }

    void OnInvincibleHit()
    {
        OnPlayerHit();
    }
	
	void OnPause() {
		// The prior state is kept so that OnResume returns to IDLE or FADING_OUT.
		previousState = state;
		state = BarrierCollectibleState.PAUSED;
		
		barrierAnimation.IsPaused = true;
		bubbleAnimation.IsPaused = true;
	}
	
	void OnResume() {
		state = previousState;
		barrierAnimation.IsPaused = false;
		bubbleAnimation.IsPaused = false;
	}
	
	private BarrierCollectibleState state;
	private BarrierCollectibleState previousState;
	
	private ForgeAnimation2d barrierAnimation;
	private ForgeAnimation2d bubbleAnimation;
	
	private ForgeAnimationInfo barrierIdle;
	private ForgeAnimationInfo bubbleIdle;
	private ForgeAnimationInfo bubblePop;
	
	private Transform barrier;
	private Transform bubble;
}
