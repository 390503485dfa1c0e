/*
 * Flies a collected bonus or star toward the on-screen score. Start picks the idle animation and
 * speed from id and sets IDLE. trigger disables the collider and sets MOVING, and Update then
 * steers toward the score target every frame until it is within 1 unit, hides the renderer and
 * calls updatePoints. OnPause saves the state before PAUSED, and OnResume restores it.
 */
using UnityEngine;

public class AnimatedCollectible : Actor {

	private float speed;
	
	private Vector3 direction;
	private Vector3 displacement;
	
	private AnimatedCollectibleState state;
	private AnimatedCollectibleState previousState;
	
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private Vector3 target;

	public AnimatedCollectible () {
	}
	
	private void Start () {
		animation = GetComponent<ForgeAnimation2d>();
		
		switch (id)
		{
			case ActorId.BONUS_SMALL:
				idle = ForgeAnimationManager.GetAnimation("bonus_idle_blu");
				speed = AppSettings.BONUS_SPEED;
				break;
			
			case ActorId.BONUS_MEDIUM:
				idle = ForgeAnimationManager.GetAnimation("bonus_idle_green");
				speed = AppSettings.BONUS_SPEED;
				break;
			
			case ActorId.BONUS_BIG:
				idle = ForgeAnimationManager.GetAnimation("bonus_idle_orange");
				speed = AppSettings.BONUS_SPEED;
				break;
			
			// The STAR case assigns only speed; idle keeps whatever value the field already holds.
			case ActorId.STAR:
				speed = AppSettings.STAR_SPEED;
				break;
				
		}
		
		animation.PlayAnimation(idle, true);
		
		state = AnimatedCollectibleState.IDLE;
	}
	
	private void Update () {
		
		if (state == AnimatedCollectibleState.MOVING)
		{
			target = LevelFSM.ingameGuiState.getScoreTarget ().position;
			target.z = this.transform.position.z;
			direction = target - transform.position;
			// A squared length above 1 means more than 1 unit away; comparing squares avoids a
			// square root.
			if (direction.sqrMagnitude > 1)
			{
				direction.Normalize();
			
				displacement = direction * speed * Time.deltaTime;
				transform.Translate(displacement, Space.World);
			} else 
			{
				state = AnimatedCollectibleState.DISABLED;
				renderer.enabled = false;
				LevelFSM.ingameGuiState.updatePoints();
			}
			
		}
		
	}
	
	public void trigger ()
	{
		collider.enabled = false;
		state = AnimatedCollectibleState.MOVING;
	}
	
	private void OnPause ()
	{
		previousState = state;
		state = AnimatedCollectibleState.PAUSED;
		
		animation.IsPaused = true;
	}
	
	private void OnResume ()
	{
		state = previousState;
		
		animation.IsPaused = false;
	}
}
