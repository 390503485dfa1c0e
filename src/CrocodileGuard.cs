/*
 * Moves a ground enemy through a CharacterController under gravity. While IDLE it only falls;
 * activate plays astonished animations on body and tail, and then it runs left at speed, playing a
 * step sound every SOUND_STEP_TIME seconds while grounded. OnControllerColliderHit zeroes the fall
 * speed on walkable ground. A strike from the player kills it with separate body, tail and spear
 * death animations, a barrier hit sends it bouncing, and both count toward the player's crocodile
 * kill counter.
 */
using UnityEngine;

public class CrocodileGuard : ActorBounceable
{
	private const float SOUND_STEP_TIME = 1.0f;
	
	public float speed;

	public Transform damage;
	public Transform hit;

	public GameObject tail;
	public Transform spear;

	private CrocodileGuardState state;
	private CrocodileGuardState previousState;
	/// <summary>
	/// Vertical speed built up from AppSettings.GRAVITY; only a ground contact in
	/// OnControllerColliderHit resets it.
	/// </summary>
	private float fallingSpeed;
	private float soundStepTimer;
	
	private Vector3 displacement;
	
	private ForgeAnimation2d animation;
	private ForgeAnimation2d tailAnimation;
	private ForgeAnimation2d spearAnimation;
	
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo detect;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo die;

	private ForgeAnimationInfo tailIdle;
	private ForgeAnimationInfo tailDetect;
	private ForgeAnimationInfo tailAttack;
	private ForgeAnimationInfo tailDie;

	private ForgeAnimationInfo spearDie;

	private GameObject explosionPrefab;

	private CharacterController controller;

	private Transform shadow;
	/// <summary>
	/// Seconds spent airborne while running; the shadow is hidden only after more than 0.1 s of it.
	/// </summary>
	private float shadowOffCounter;
	// Use this for initialization
	void Start()
	{
		state = CrocodileGuardState.IDLE;
		controller = GetComponent<CharacterController>();
		displacement = Vector3.zero;

		explosionPrefab = (GameObject)Resources.Load("Worlds/Jungle/Particles/Explosion");

		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation("croc_soldier_idle");
		detect = ForgeAnimationManager.GetAnimation("croc_soldier_astonished");
		attack = ForgeAnimationManager.GetAnimation("croc_soldier_atk");
		die = ForgeAnimationManager.GetAnimation("croc_soldier_death");
		
		tailAnimation = tail.GetComponent<ForgeAnimation2d>();
		tailIdle = ForgeAnimationManager.GetAnimation("tail_soldier_idle");
		tailDetect = ForgeAnimationManager.GetAnimation("tail_soldier_astonished");
		tailAttack = ForgeAnimationManager.GetAnimation("tail_soldier_atk");
		tailDie = ForgeAnimationManager.GetAnimation("tail_soldier_death");
		
		spearAnimation = spear.GetComponent<ForgeAnimation2d>();
		spearDie = ForgeAnimationManager.GetAnimation("spear");
		
		shadowOffCounter = 0.0f;

		soundStepTimer = SOUND_STEP_TIME;

		animation.PlayAnimation(idle, true);
		tailAnimation.PlayAnimation(tailIdle, true);

		shadow = transform.FindChild("Shadow");

		InitBounceDirection();
	}
	
	// Update is called once per frame
	void Update()
	{
		switch (state)
		{
			case CrocodileGuardState.IDLE:
				// fallingSpeed grows every frame and Move applies it. OnControllerColliderHit,
				// raised during Move, sets it back to zero on ground, so the guard settles instead
				// of accelerating endlessly.
				fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
				displacement.y = fallingSpeed * Time.deltaTime;
				controller.Move(displacement);
				break;

			case CrocodileGuardState.DEAD:
				if (!animation.IsPlaying() && renderer.enabled == true)
				{
					renderer.enabled = false;
					tail.renderer.enabled = false;
					shadow.renderer.enabled = false;
				}
				break;

			case CrocodileGuardState.ASTONISHED:
				if (!animation.IsPlaying())
				{
					state = CrocodileGuardState.RUNNING;
					animation.PlayAnimation(attack, true);
					tailAnimation.PlayAnimation(tailAttack, true);
				}
				break;
			
			case CrocodileGuardState.RUNNING:
				// Only grounded frames reset the airborne counter and advance the step sound, so
				// no steps are heard in mid-air.
				if (controller.isGrounded)
				{
					shadowOffCounter = 0.0f;
					shadow.renderer.enabled = true;

					soundStepTimer += Time.deltaTime;
					if (soundStepTimer >= SOUND_STEP_TIME)
					{
						soundStepTimer = 0.0f;

						float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
						AlohaFSM.audioHub.Play(ClipId.CROCODILE_GUARD, true, false, Mathf.Lerp(1f, 0f, distance));
					}
				}
				else
				{
					shadowOffCounter += Time.deltaTime;
					// A short gap keeps the shadow shown; at 60 frames per second it takes about
					// six consecutive airborne frames before it disappears.
					if (shadowOffCounter > 0.1f)
						shadow.renderer.enabled = false;
				}

				fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
				// x is rewritten every running frame while y carries the fall speed, so running
				// and falling combine in one Move call.
				displacement.x = -speed * Time.deltaTime;
				displacement.y = fallingSpeed * Time.deltaTime;
				controller.Move(displacement);
				break;
			
			case CrocodileGuardState.BOUNCED:
				BouncingUpdate();
				break;

			case CrocodileGuardState.PAUSED:
				break;
		}
	}
	
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Only surfaces within 45 degrees of straight up count as ground; steeper contacts leave
		// the fall speed unchanged.
		if (Vector3.Angle(Vector3.up, hit.normal) <= 45)
			fallingSpeed = 0.0f;
	}
	
	private void OnPlayerHit()
	{
		LevelFSM.player.addPoints(AppSettings.CROCODILE_GUARD_POINTS);

		state = CrocodileGuardState.DEAD;
		disable();
		animation.PlayAnimation(die, false);
		tailAnimation.PlayAnimation(tailDie, false);
		spearAnimation.PlayAnimation(spearDie, false);
		// The spear's renderer is switched on here so that its death animation shows.
		spear.renderer.enabled = true;
		LevelFSM.player.updateCrocodilesKilledCounter();
		
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1f);
		GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
	}
	
	private void OnPlayerStunned()
	{
		// Unlike disable, this leaves the guard's own collider on and does not change state, so a
		// running guard keeps moving but no longer hurts or can be hit.
		damage.collider.enabled = false;
		hit.collider.enabled = false;
		spear.collider.enabled = false;
	}
	
	private void OnRespawnedHit()
	{
		OnPlayerStunned();
	}
	
	private void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.CROCODILE_GUARD_POINTS);
		LevelFSM.player.barrierImpact();
		
		disable();
		
		state = CrocodileGuardState.BOUNCED;
		shadow.renderer.enabled = false;
		LevelFSM.player.updateCrocodilesKilledCounter();
	}

	public void activate()
	{
		// Only an IDLE guard reacts. Body and tail start their astonished animations together, and
		// Update waits for the body's to end.
		if (state == CrocodileGuardState.IDLE)
		{
			state = CrocodileGuardState.ASTONISHED;
			animation.PlayAnimation(detect, false);
			tailAnimation.PlayAnimation(tailDetect, false);
		}
	}

	private void disable()
	{
		this.collider.enabled = false;
		damage.collider.enabled = false;
		hit.collider.enabled = false;
		spear.collider.enabled = false;
	}

	public void OnPause()
	{
		// The guard stops a second OnPause from overwriting previousState, and Update's PAUSED
		// case halts movement and gravity as well.
		if (state != CrocodileGuardState.PAUSED)
		{
			previousState = state;
			state = CrocodileGuardState.PAUSED;
			
			animation.IsPaused = true;
			tailAnimation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if (state == CrocodileGuardState.PAUSED)
		{
			state = previousState;
			
			animation.IsPaused = false;
			tailAnimation.IsPaused = false;
		}
	}
}
