/*
 * Runs a stationary hazard whose Damage child collider hurts the player. A respawning player's
 * touch switches that collider off until respawn ends, and a barrier hit sends the bramble away
 * through ActorBounceable's bouncing motion.
 */
using UnityEngine;

/**
 * Bramble class.
 * 
 * Manages the Bramble.
 */
public class Bramble : ActorBounceable
{
	private BrambleState state;
	private BrambleState previousState;
	private Collider damage;
	private bool isRespawning;

	private void Start()
	{
		state = BrambleState.IDLE;

		InitBounceDirection();

		damage = gameObject.transform.FindChild("Damage").collider;

		isRespawning = false;
	}

	private void Update()
	{
		// The Damage collider comes back only while IDLE and once the player has stopped
		// respawning; a bounced or paused bramble never re-enables it here.
		if (isRespawning)
		{
			if (state == BrambleState.IDLE && !LevelFSM.player.isRespawning())
			{
				isRespawning = false;
				damage.enabled = true;
			}
		}

		if (state == BrambleState.BOUNCED)
		{
			BouncingUpdate();
		}
	}

	private void OnPlayerStunned()
	{
	}

	private void OnRespawnedHit()
	{
		isRespawning = true;

		damage.enabled = false;
	}

	private void OnBarrierHit()
	{
		LevelFSM.player.barrierImpact();

		damage.enabled = false;

		state = BrambleState.BOUNCED;
	}

	private void OnPause()
	{
		previousState = state;
		state = BrambleState.PAUSED;
	}

	private void OnResume()
	{
		state = previousState;
	}
}
