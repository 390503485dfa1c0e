/*
 * Moves a flying enemy by integrating its own velocity. activate starts it flying left at speed, a
 * stunned player makes it dive along a curve, and a strike from the player kills it so that it
 * drops while accelerating downward. A barrier hit hands it to ActorBounceable's bouncing motion,
 * and OnPause and OnResume freeze its state and animation.
 */
using UnityEngine;

public class Condor : ActorBounceable
{
	public float speed;
	public float fallingSpeed;

	public Transform damage;
	public Transform hit;

	private GameObject explosionPrefab;

	private CondorState state;
	private CondorState previousState;

	private Vector3 displacement;
	private float currentSpeed;

	private ForgeAnimation2d animation;
	
	private ForgeAnimationInfo aggressive;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo die;

	// Use this for initialization
	void Start()
	{
		state = CondorState.IDLE;

		explosionPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/Explosion des");

		animation = GetComponent<ForgeAnimation2d>();
		aggressive = ForgeAnimationManager.GetAnimation("vulture_aggressive");
		attack = ForgeAnimationManager.GetAnimation("vulture_atk");
		die = ForgeAnimationManager.GetAnimation("vulture_death");

		currentSpeed = speed;

		InitBounceDirection();
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (state)
		{
			case CondorState.IDLE:
				break;

			case CondorState.DEAD:
				// Applies a constant downward acceleration of 49.5 units per second each second,
				// starting from the fallingSpeed set in OnPlayerHit.
				currentSpeed += -49.5f * Time.deltaTime;
				displacement.y = currentSpeed * Time.deltaTime;

				transform.Translate(displacement);
				break;
			
			case CondorState.FLYING:
				displacement.x = -currentSpeed * Time.deltaTime;

				transform.Translate(displacement);
				break;

			case CondorState.ATTACKING:
				// Subtracting a negative adds 66 per second. Starting at -speed, the vertical
				// speed reaches zero after speed/66 seconds (0.1 s when speed is 6.6) and then
				// turns upward, giving a swoop while x keeps moving at -speed.
				currentSpeed -= -66f * Time.deltaTime;
				displacement.x = -speed * Time.deltaTime;
				displacement.y = currentSpeed * Time.deltaTime;
				
				transform.Translate(displacement);
				break;
			
			case CondorState.BOUNCED:
				BouncingUpdate();
				break;

			case CondorState.PAUSED:
				break;
		}
	}
	
	private void OnPlayerHit()
	{
		LevelFSM.player.addPoints(AppSettings.ALBATROS_POINTS);

		state = CondorState.DEAD;
		disable();
		animation.PlayAnimation(die, false);
		
		currentSpeed = fallingSpeed;
		// displacement is a field, so without this reset the leftward x from flying or attacking
		// would carry on into the fall.
		displacement.x = 0.0f;
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1f);
		GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
	}
	
	private void OnPlayerStunned()
	{
		state = CondorState.ATTACKING;
		currentSpeed = -speed;

		animation.PlayAnimation(attack, false);

		disable();
	}
	
	private void OnRespawnedHit()
	{
		// Nothing in this class turns these colliders back on, so after this touch the condor
		// stays harmless and cannot be hit.
		disable();
	}
	
	private void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.ALBATROS_POINTS);
		LevelFSM.player.barrierImpact();

		disable();
		
		state = CondorState.BOUNCED;
	}

	public void activate()
	{
		if (state == CondorState.IDLE)
		{
			state = CondorState.FLYING;
			AlohaFSM.audioHub.Play(ClipId.CONDOR, true, false, 1f);
			animation.PlayAnimation(aggressive, true);
		}
	}
	
	private void disable()
	{
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}
	
	public void OnPause()
	{
		if (state != CondorState.PAUSED)
		{
			previousState = state;
			state = CondorState.PAUSED;
			
			animation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if (state == CondorState.PAUSED)
		{
			state = previousState;
			
			animation.IsPaused = false;
		}
	}
}
