/*
 * A heart pickup that floats in a bubble until trigger is called, then flies to the GUI's heart
 * counter and reports itself there on arrival. Start caches the two child sprites and their
 * animators and loops both idle clips. trigger turns off the collider, plays the one-shot bubble
 * pop and puts Update into the moving state. Each moving frame re-reads the GUI target, so the
 * heart follows it if it shifts, and hides the bubble once the pop ends. OnPause and OnResume save
 * and restore the state and freeze both animations.
 */
using UnityEngine;
using System;
using HeartCollectibleState = AnimatedCollectibleState;


public class HeartCollectible : Actor
{
    private HeartCollectibleState	state;
    /// <summary>
    /// State to return to in OnResume.
    /// </summary>
    private HeartCollectibleState	previousState;
    private float					speed;
    private Vector3					target;
    private Vector3					direction;
    private Vector3					displacement;
    private Transform				heart;
    private ForgeAnimation2d		heartAnimation;
    private Transform				bubble;
    private ForgeAnimation2d		bubbleAnimation;

    private ForgeAnimationInfo		heartIdle;
    private ForgeAnimationInfo		bubbleIdle;
    private ForgeAnimationInfo		bubblePop;

    public HeartCollectible()
    {
    }

    private void Start()
    {
        state = HeartCollectibleState.IDLE;
        speed = AppSettings.HEART_SPEED;
        // Both children must exist under these names: FindChild returns null otherwise, and the
        // GetComponent call on the next line would throw.
        bubble = transform.FindChild("HeartBubble");
        bubbleAnimation = bubble.GetComponent<ForgeAnimation2d>();
        heart = transform.FindChild("HeartSprite");
        heartAnimation = heart.GetComponent<ForgeAnimation2d>();

        heartIdle = ForgeAnimationManager.GetAnimation("collectible_heart"); 
        bubbleIdle = ForgeAnimationManager.GetAnimation("collectible_bubble_idle");
        bubblePop = ForgeAnimationManager.GetAnimation("collectible_bubble_pop2");

        heartAnimation.PlayAnimation(heartIdle, true);
        bubbleAnimation.PlayAnimation(bubbleIdle, true);
    }

    private void Update()
    {
        switch (state)
        {
            case HeartCollectibleState.IDLE:
            {
            }break;

            case HeartCollectibleState.MOVING:
            {
                // The pop clip was started without looping in trigger, so once it stops the bubble
                // is hidden and only the heart keeps flying.
                if (bubble.renderer.enabled && !bubbleAnimation.IsPlaying())
                {
                    bubble.renderer.enabled = false;
                }

                // The target is read every frame, and z is pinned to the heart's own z so that
                // both the distance test and the motion stay in the x-y plane.
                target = LevelFSM.ingameGuiState.getHeartTarget().position;
                target.z = transform.position.z;
                direction = target - transform.position;
				
				// Comparing the squared length against 1 avoids a square root and means arrival
				// within one unit; for example, a gap of (0.6, 0.7) gives 0.85, so the heart
				// stops.
				if (direction.sqrMagnitude > 1.0f)
				{
					direction.Normalize();
	                // A unit direction times speed times deltaTime gives a frame-rate independent
	                // step; speed 10 at 0.02 s moves 0.2 units.
	                displacement = direction * speed * Time.deltaTime;
	                transform.Translate(displacement, Space.World);
				} else {
					// DISABLED has an empty case, so the GUI point and heart updates below run
					// once per pickup.
					state = HeartCollectibleState.DISABLED;
					heart.renderer.enabled = false;
					bubble.renderer.enabled = false;
					LevelFSM.ingameGuiState.updatePoints();
					LevelFSM.ingameGuiState.updateHearts(1);
				}
            }break;

            case HeartCollectibleState.DISABLED:
            {
            }break;
        }
    }

    public void trigger()
    {
		AlohaFSM.audioHub.Play(ClipId.HEART_COLLECTIBLE,true,false,1);
        collider.enabled = false;
        state = HeartCollectibleState.MOVING;
        bubbleAnimation.PlayAnimation(bubblePop, false);
    }

    /// <summary>
    /// PAUSED has no case in Update, so the heart stays still until OnResume puts back the saved
    /// state.
    /// </summary>
    private void OnPause()
    {
        previousState = state;
        state = HeartCollectibleState.PAUSED;
        heartAnimation.IsPaused = true;
        bubbleAnimation.IsPaused = true;
    }

    private void OnResume()
    {
        state = previousState;
        heartAnimation.IsPaused = false;
        bubbleAnimation.IsPaused = false;
    }
}
