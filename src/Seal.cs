/*
 * Runs a ground enemy on a CharacterController. It sits under gravity until activate, plays its
 * charge animation once, then slides left at speed with gravity. While grounded it plays a slide
 * sound each second, fading with horizontal distance to the player. A player hit kills it with an
 * explosion and hides it after the death animation. A barrier hit hands it to the inherited
 * BouncingUpdate.
 */
using UnityEngine;

public class Seal : ActorBounceable
{
	private enum SealState { IDLE, CHARGE, ATTACKING, DEAD, BOUNCED, PAUSED }

	/// <summary>
	/// While grounded the slide sound repeats at this interval. Start fills the timer, so the first
	/// grounded frame plays at once.
	/// </summary>
	private const float SOUND_STEP_TIME = 1.0f;
	
	public float speed;
	public Transform damage;
	public Transform hit;
	
	private SealState state;
	private SealState previousState;
	/// <summary>
	/// Gravity builds fallingSpeed up, and OnControllerColliderHit clears it on landing.
	/// </summary>
	private float fallingSpeed;
	private float soundStepTimer;
	private Vector3 displacement;
	private GameObject explosionPrefab;
	
	// Animation
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo charge;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo die;
	
	private CharacterController controller;
	
	private Transform shadow;

	void Start ()
	{
		state = SealState.IDLE;
		controller = GetComponent<CharacterController>();
		displacement = Vector3.zero;
		explosionPrefab = (GameObject) Resources.Load("Worlds/Antarctic/Particles/Explosion art");
		
		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation("seal_idle");
		charge = ForgeAnimationManager.GetAnimation("seal_charge");
		attack = ForgeAnimationManager.GetAnimation("seal_atk");
		die = ForgeAnimationManager.GetAnimation("seal_death");
		soundStepTimer = SOUND_STEP_TIME;		
		animation.PlayAnimation(idle, true);
		
		((BoxCollider) damage.collider).center = new Vector3(-1.077583f, -0.2603297f, 0);
		((BoxCollider) damage.collider).size = new Vector3(2.167221f, 0.4793406f, 10);
		((BoxCollider) hit.collider).center = new Vector3(-1.822933f, -0.1961237f, 0);
		((BoxCollider) hit.collider).size = new Vector3(4.021782f, 1.902289f, 10);
		shadow = transform.FindChild("ShadowA");
		
		InitBounceDirection();
	}

	void Update ()
	{
		switch (state) {
			case SealState.IDLE:
				// While idle the seal only falls; displacement.x stays at zero.
				fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
				displacement.y = fallingSpeed * Time.deltaTime;
				
				controller.Move(displacement);
				break;
			
			case SealState.DEAD:
				// Renderer and shadow are hidden once, after the death animation finishes.
				if (!animation.IsPlaying() && renderer.enabled)  {
					renderer.enabled = false;
					shadow.renderer.enabled = false;
				}
				break;
				
			case SealState.CHARGE:
				// Switches to the looping attack once the one-shot charge animation ends.
				if (!animation.IsPlaying()) {
					state = SealState.ATTACKING;
					animation.PlayAnimation(attack, true);
				}
				break;
				
			case SealState.ATTACKING:			
				fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
				displacement.x = -speed * Time.deltaTime;
				displacement.y = fallingSpeed * Time.deltaTime;
				
				if (controller.isGrounded) {
					shadow.renderer.enabled = true;
					soundStepTimer += Time.deltaTime;
					if (soundStepTimer >= SOUND_STEP_TIME) {
						soundStepTimer = 0;
						// This gives the distance past the fade start as a fraction of the fade
						// range, and Lerp clamps it. With min 10 and delta 20, a player 20 units
						// away gives 0.5 and half volume; 10 or nearer plays at full volume, 30 or
						// farther plays silent.
						float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
						
						AlohaFSM.audioHub.Play(ClipId.SEAL_SLIDE, true, false, Mathf.Lerp(1.0f, 0.0f, distance));
					}
				} else {
					shadow.renderer.enabled = false;
				}
				
				controller.Move(displacement);
				break;
				
			case SealState.BOUNCED:
				BouncingUpdate();
				break;
		}
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Only surfaces within 45 degrees of straight up count as ground and stop the fall.
		if (Vector3.Angle(Vector3.up, hit.normal) <= 45.0f) {
			fallingSpeed = 0.0f;
		}
	}
	
	void OnPlayerHit()
	{
		AlohaFSM.audioHub.Play(ClipId.SEAL_BOUNCE, true);
		LevelFSM.player.addPoints(AppSettings.SEAL_POINTS);
		state = SealState.DEAD;
		disable();
		
		// Instance Particle System
		GameObject explosion = (GameObject) Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
		
		animation.PlayAnimation(die, false);
	}
	
	void OnPlayerStunned()
	{
		// A stun turns off the damage and hit boxes but leaves the seal's main collider on.
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}
	
	void OnRespawnedHit()
	{
		OnPlayerStunned();
	}
	
	void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.SEAL_POINTS);
		LevelFSM.player.barrierImpact();
		shadow.renderer.enabled = false;
		disable();
		state = SealState.BOUNCED;		
	}
	
	public void activate()
	{
		if (state == SealState.IDLE) {
			state = SealState.CHARGE;
			animation.PlayAnimation(charge, false);
		}
	}

	private void disable() 
	{
		collider.enabled = false;
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}
	
	public void OnPause()
	{
		// The guard stops a second pause from overwriting previousState with PAUSED; PAUSED has no
		// case in Update, so the seal freezes.
		if (state != SealState.PAUSED) {
			previousState = state;
			state = SealState.PAUSED;
			animation.IsPaused = true;
		}
	}
	
	public void OnResume() 
	{
		if (state == SealState.PAUSED) {
			state = previousState;
			animation.IsPaused = false;
		}
	}
}
