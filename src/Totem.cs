/*
 * A turret that fires bullets on a fixed delay while activated. activate and deactivate move it
 * between IDLE and FIRING, and a stun makes it wait before returning to IDLE. A player or barrier
 * hit switches it OFF with a death animation, a state that only a pause leaves and OnResume
 * restores. ChangeState records the previous state that OnResume returns to.
 */
using UnityEngine;

public class Totem : Actor {
	
	private enum TotemState { IDLE, FIRING, WAITING, OFF, PAUSED}

    public float fireDelay; //delay between each bullet being fired	
    public float waitOnStunning; //time in seconds that the totem will wait for when the player is stunned, so the player can run away.
    public bool fireOnDetect;

	private TotemState state;
	private TotemState previousState;

    private float nextFire;
    private float waitEndTime;

	GameObject bulletPrefab;
	Transform myTransform;
	Transform bulletSpawnPoint;
	
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo die;

	void Start() 
	{
		state = TotemState.IDLE;
		
		bulletPrefab = (GameObject)Resources.Load("Worlds/Jungle/Actors/TotemFireball");
		
		myTransform = transform;
		bulletSpawnPoint = myTransform.FindChild("BulletSpawnPoint");
		
		animation = GetComponent<ForgeAnimation2d>();
		
		attack = ForgeAnimationManager.GetAnimation("totem_atk");
		die = ForgeAnimationManager.GetAnimation("totem_death");
		
		animation.PlayAnimation(attack, true);

		LevelFSM.resetOnRespawnList.Add(this.gameObject);
	}

	void Update() 
	{
		if(state == TotemState.FIRING)
		{
			nextFire -= Time.deltaTime;
			
			// Fires once nextFire drops below zero and then reloads the full delay, so a nextFire
			// of 0 fires on the next frame.
			if (nextFire < 0.0f)
			{
				nextFire = fireDelay;
				
				GameObject newBullet = (GameObject)Instantiate(bulletPrefab, bulletSpawnPoint.position, bulletPrefab.transform.rotation);
				// Bullets are parented to the totem so OnReset can find and destroy them.
				newBullet.transform.parent = transform;
				
				Bullet bullet = newBullet.GetComponent<Bullet>();
				bullet.SetCaster(gameObject);

                
                // Distance past the fade start is scaled into a volume that Mathf.Lerp clamps to
                // 0..1. With a start of 5, a span of 10 and the player 10 away, dist is 0.5 and
                // the volume is 0.5.
                float dist = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
                AlohaFSM.audioHub.Play(ClipId.TOTEM_FIREBALL, true, false, Mathf.Lerp(1f, 0f, dist));
			}
		}
		else if(state == TotemState.WAITING)
		{
            waitEndTime -= Time.deltaTime;

            if (waitEndTime < 0.0f)
            {
                ChangeState(TotemState.IDLE);
            }
		}
	}

	void activate()
	{
		if(state == TotemState.IDLE)
		{
			ChangeState(TotemState.FIRING);

            // fireOnDetect makes only the first activation fire at once; the flag is then cleared,
            // so later activations wait a full fireDelay.
            if (fireOnDetect)
            {
                nextFire = 0.0f;
                fireOnDetect = false;
            }
            else
            {
                nextFire = fireDelay;
            }
		}
	}
	
	void deactivate()
	{
		if(state == TotemState.FIRING)
		{
			ChangeState(TotemState.IDLE);
		}
	}
	
	void OnPlayerHit() {
		if (state != TotemState.OFF) {
			AlohaFSM.audioHub.Play(ClipId.TOTEM_HIT);
			LevelFSM.player.addPoints(AppSettings.TOTEM_POINTS);
			ChangeState(TotemState.OFF);
			animation.PlayAnimation(die, false);
		}
	}

    void OnRespawnedHit()
    {
        OnPlayerStunned();
    }
	
	void OnBarrierHit() {
		OnPlayerHit();
	}

    void OnPlayerStunned()
    {
        if(state != TotemState.OFF)
        {
            // After waitOnStunning seconds the totem goes to IDLE, not back to FIRING, so it fires
            // again only after another activate.
            ChangeState(TotemState.WAITING);
            waitEndTime = waitOnStunning;
        }
    }

    void OnPlayerStunnedByBullet()
    {
        OnPlayerStunned();
    }
	
	void OnPause() {
		ChangeState(TotemState.PAUSED);
		animation.IsPaused = true;
	}
	
	void OnResume() {
		ChangeState(previousState);
		animation.IsPaused = false;
	}
	
	private void ChangeState(TotemState s) {
		previousState = state;
		state = s;
	}

    void OnReset()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.CompareTag("Bullet"))
            {
                // Destroy is deferred to the end of the frame, so the index walk over childCount
                // is not disturbed.
                Destroy(child);
            }
        }
    }

    void OnDestroy()
    {
        LevelFSM.resetOnRespawnList.Remove(this.gameObject);
    }
}
