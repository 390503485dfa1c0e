/*
 * Drives a stationary crab enemy that switches between two head colliders. damageHead, which hurts
 * the player, is on only while attacking; hitHead, which lets the player strike it, is on in the
 * other live states. activate moves it from IDLE through an astonished animation into RESTING,
 * after which RESTING and ATTACKING alternate with restingTime setting the rest. While IDLE it
 * repeats a sound through PlayIfNearest that fades with horizontal distance to the player.
 */
using UnityEngine;

public class Crab : ActorBounceable
{
	private const float SOUND_STEP_TIME = 0.382f;
	
	private CrabState state;
	private CrabState previousState;

	public float restingTime;

	public Transform damage;
	public Transform damageHead;
	public Transform hitHead;

	public Transform detectionArea;
	
	private float timer;
	private float soundStepTimer;

	private GameObject explosionPrefab;

	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo astonished;
	private ForgeAnimationInfo dead;

	private Transform shadow;

	private bool isRespawning;

	// Use this for initialization
	void Start()
	{
		state = CrabState.IDLE;
		timer = 0.0f;
		InitBounceDirection();

		explosionPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/Explosion art");

		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation("crab_idle");
		attack = ForgeAnimationManager.GetAnimation("crab_atk");
		astonished = ForgeAnimationManager.GetAnimation("crab_astonished");
		dead = ForgeAnimationManager.GetAnimation("crab_death");

		// Starts with the hurting head off and the strikable head on, matching the non-attacking
		// layout. The box colliders' centres and sizes that follow are set from code, replacing
		// the values stored on the object.
		damageHead.collider.enabled = false;
		hitHead.collider.enabled = true;

		soundStepTimer = SOUND_STEP_TIME;

		((BoxCollider)damage.collider).center = new Vector3(0.254631f, -0.2344475f, 0.0f);
		((BoxCollider)damage.collider).size = new Vector3(1.016388f, 0.6175537f, 10.0f);

		((BoxCollider)damageHead.collider).center = new Vector3(0.2844543f, -0.09658241f, 0.0f);
		((BoxCollider)damageHead.collider).size = new Vector3(1.624893f, 0.8068352f, 10.0f);

		((BoxCollider)hitHead.collider).center = new Vector3(0.2770996f, -0.1981792f, 0.0f);
		((BoxCollider)hitHead.collider).size = new Vector3(1.603424f, 0.6036415f, 10.0f);

		shadow = transform.FindChild("ShadowA");

		// The idle crab loops its attack animation; the idle animation is used only in RESTING.
		animation.PlayAnimation(attack, true);

		isRespawning = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (isRespawning)
		{
			// Each branch restores the colliders of the current state: damageHead while attacking,
			// hitHead while resting. In other states the flag stays set and the colliders stay
			// off.
			if (state == CrabState.ATTACKING)
			{
				if (!LevelFSM.player.isRespawning())
				{
					isRespawning = false;
					damage.collider.enabled = true;
					damageHead.collider.enabled = true;
				}
			}
			else if (state == CrabState.RESTING)
			{
				if (!LevelFSM.player.isRespawning())
				{
					isRespawning = false;
					damage.collider.enabled = true;
					hitHead.collider.enabled = true;
				}
			}
		}

		switch (state)
		{
			case CrabState.IDLE:
				// The timer starts at SOUND_STEP_TIME, so the first idle frame plays the sound;
				// after that it repeats every step.
				soundStepTimer += Time.deltaTime;
				if (soundStepTimer >= SOUND_STEP_TIME)
				{
					soundStepTimer = 0.0f;

					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					// Uses the same clamped fade as the other enemies. With example values of 5
					// and 10, a player 20 units away gives a factor of 1.5, which is clamped to 1,
					// so the volume is 0.
					AlohaFSM.audioHub.PlayIfNearest(ClipId.CRAB, new Vector2(transform.position.x, transform.position.y), Mathf.Lerp(1f, 0f, distance));
				}
				break;
			
			case CrabState.ASTONISHED:
				if (!animation.IsPlaying())
				{
					state = CrabState.RESTING;

					// While respawn immunity holds, the strikable head stays off; the check at the
					// top of Update turns it on later.
					if (!isRespawning)
						hitHead.collider.enabled = true;
					damageHead.collider.enabled = false;
					animation.PlayAnimation(idle, true);
				}
				break;

			case CrabState.BOUNCED:
				BouncingUpdate();
				break;

			case CrabState.ATTACKING:
				if (!animation.IsPlaying())
				{
					state = CrabState.RESTING;

					if (!isRespawning)
						hitHead.collider.enabled = true;
					damageHead.collider.enabled = false;
					animation.PlayAnimation(idle, true);
				}
				break;

			case CrabState.RESTING:
				timer += Time.deltaTime;
				// The comparison is strict, so with a restingTime of 0 the crab attacks on the
				// first resting frame.
				if (timer > restingTime)
				{
					timer = 0.0f;
					state = CrabState.ATTACKING;

					// Swaps heads for the attack: the strikable head goes off, and the hurting
					// head comes on unless respawn immunity holds.
					hitHead.collider.enabled = false;
					if (!isRespawning)
						damageHead.collider.enabled = true;

					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					AlohaFSM.audioHub.PlayIfNearest(ClipId.CRAB, new Vector2(transform.position.x, transform.position.y), Mathf.Lerp(1f, 0f, distance));
					animation.PlayAnimation(attack, false);
				}
				break;
			
			case CrabState.DEAD:
				// Hides the body and shadow once, after the death animation ends.
				if (!animation.IsPlaying() && renderer.enabled == true)
				{
					renderer.enabled = false;
					shadow.renderer.enabled = false;
				}
				break;
			}
	}
	
	private void OnPlayerHit()
	{
		LevelFSM.player.addPoints(AppSettings.CRAB_POINTS);

		state = CrabState.DEAD;
		animation.PlayAnimation(dead, false);
		disable();
		detectionArea.collider.enabled = false;
		
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1f);
		GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
	}
	
	private void OnPlayerStunned()
	{
	}
	
	private void OnRespawnedHit()
	{
		// Ignored while the player is already in damage.
		if (!LevelFSM.player.isInDamage())
		{
			isRespawning = true;
			
			disable();
		}
	}
	
	private void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.CRAB_POINTS);

		LevelFSM.player.barrierImpact();
		
		disable();
		detectionArea.collider.enabled = false;
		shadow.renderer.enabled = false;

		state = CrabState.BOUNCED;
	}

	public void activate()
	{
		if (state == CrabState.IDLE)
		{
			state = CrabState.ASTONISHED;
			animation.PlayAnimation(astonished, false);
		}
	}
	
	/// <summary>
	/// Switches off all three body colliders; detectionArea is handled separately by the callers
	/// that need it.
	/// </summary>
	private void disable()
	{
		damage.collider.enabled = false;
		hitHead.collider.enabled = false;
		damageHead.collider.enabled = false;
	}
	
	public void OnPause()
	{
		if (state != CrabState.PAUSED)
		{
			previousState = state;
			state = CrabState.PAUSED;
			
			animation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if (state == CrabState.PAUSED)
		{
			state = previousState;
			
			animation.IsPaused = false;
		}
	}
}
