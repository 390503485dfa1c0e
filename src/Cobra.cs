/*
 * Drives a stationary enemy through a state machine. activate wakes it from IDLE into an
 * astonished animation, after which it alternates between a one-shot attack animation and a
 * RESTING spell lasting restingTime, during which it plays an idle sound every SOUND_STEP_TIME
 * seconds. Sound volume fades with horizontal distance to the player. A strike from the player
 * kills it, a barrier hit sends it bouncing, and a respawning player's touch switches off its
 * damage and head colliders until respawn ends.
 */
using UnityEngine;

public class Cobra : ActorBounceable
{
	private const float SOUND_STEP_TIME = 1.0f;

	private CobraState state;
	private CobraState previousState;

	public float restingTime;

	public Transform damage;
	public Transform hitHead;

	public Transform detectionArea;

	/// <summary>
	/// Seconds spent in RESTING; it is reset to zero each time an attack starts.
	/// </summary>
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
		state = CobraState.IDLE;
		timer = 0.0f;
		InitBounceDirection();

		explosionPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/Explosion des");

		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation("cobra_idle");
		attack = ForgeAnimationManager.GetAnimation("cobra_atk");
		astonished = ForgeAnimationManager.GetAnimation("cobra_astonished");
		dead = ForgeAnimationManager.GetAnimation("cobra_death");

		soundStepTimer = SOUND_STEP_TIME;

		shadow = transform.FindChild("ShadowD");

		animation.PlayAnimation(idle, true);

		isRespawning = false;
	}

	// Update is called once per frame
	void Update()
	{
		// Colliders switched off by OnRespawnedHit come back only in ATTACKING or RESTING, once
		// the player has stopped respawning; in other states they stay off.
		if (isRespawning)
		{
			if (state == CobraState.ATTACKING || state == CobraState.RESTING)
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
			case CobraState.IDLE:
				break;

			case CobraState.DEAD:
				// The renderer check makes the hiding happen only once, after the death animation
				// has finished.
				if (!animation.IsPlaying() && renderer.enabled == true)
				{
					renderer.enabled = false;
					shadow.renderer.enabled = false;
				}
				break;

			case CobraState.ASTONISHED:
				if (!animation.IsPlaying())
				{
					// Turns horizontal distance into a fade factor that Mathf.Lerp clamps to 0..1.
					// Volume is 1 up to SOUND_FADE_MIN_DISTANCE and 0 beyond that plus
					// SOUND_FADE_DELTA_DISTANCE. With values of, say, 5 and 10, a player 10 units
					// away gives a factor of 0.5 and a volume of 0.5.
					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					AlohaFSM.audioHub.Play(ClipId.COBRA_ATTACK, true, false, Mathf.Lerp(1f, 0f, distance));

					state = CobraState.ATTACKING;
					animation.PlayAnimation(attack, false);
				}
				break;

			case CobraState.BOUNCED:
				BouncingUpdate();
				break;
			
			case CobraState.ATTACKING:
				if (!animation.IsPlaying())
				{
					// Starting the timer full makes the first RESTING frame play the idle sound at
					// once rather than a whole step later.
					soundStepTimer = SOUND_STEP_TIME;

					state = CobraState.RESTING;
					animation.PlayAnimation(idle, true);
				}
				break;

			case CobraState.RESTING:
				soundStepTimer += Time.deltaTime;
				if (soundStepTimer >= SOUND_STEP_TIME)
				{
					soundStepTimer = 0.0f;
					
					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					AlohaFSM.audioHub.Play(ClipId.COBRA_IDLE, true, false, Mathf.Lerp(1f, 0f, distance));
				}

				timer += Time.deltaTime;
				// The comparison is strict, so with a restingTime of 0 the cobra attacks again on
				// the first resting frame.
				if (timer > restingTime)
				{
					timer = 0.0f;
					state = CobraState.ATTACKING;

					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					AlohaFSM.audioHub.Play(ClipId.COBRA_ATTACK, true, false, Mathf.Lerp(1f, 0f, distance));
					animation.PlayAnimation(attack, false);
				}
				break;
		}
	}

	private void OnPlayerHit()
	{
		// Death switches off the damage, head and detection colliders so the dead cobra no longer
		// interacts. The explosion is parented to the cobra so it follows the object.
		LevelFSM.player.addPoints(AppSettings.COBRA_POINTS);

		state = CobraState.DEAD;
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
		// A touch while the player is already taking damage is ignored, and the colliders stay on.
		if (!LevelFSM.player.isInDamage())
		{
			isRespawning = true;

			disable();
		}
	}

	private void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.COBRA_POINTS);
		LevelFSM.player.barrierImpact();

		shadow.renderer.enabled = false;
		disable();
		detectionArea.collider.enabled = false;

		state = CobraState.BOUNCED;
	}

	public void activate()
	{
		// Only an IDLE cobra reacts, so repeated calls in later states change nothing.
		if (state == CobraState.IDLE)
		{
			state = CobraState.ASTONISHED;
			animation.PlayAnimation(astonished, false);
		}
	}

	private void disable()
	{
		damage.collider.enabled = false;
		hitHead.collider.enabled = false;
	}

	public void OnPause()
	{
		// The guard stops a second OnPause from overwriting previousState with PAUSED, which would
		// leave OnResume restoring PAUSED.
		if (state != CobraState.PAUSED)
		{
			previousState = state;
			state = CobraState.PAUSED;
			
			animation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if (state == CobraState.PAUSED)
		{
			state = previousState;
			
			animation.IsPaused = false;
		}
	}
}
