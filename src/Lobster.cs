/*
 * Controls an enemy that falls under gravity while idle, then plays astonished and charge
 * animations after activate() before running left along the ground. Update drives a state machine,
 * and most transitions fire when the current non-looping animation finishes. A player hit kills it
 * with points, an explosion and a death animation. A barrier hit awards points and hands its
 * movement to the base class's bouncing. OnPause and OnResume save and restore the state.
 */
using UnityEngine;

public class Lobster : ActorBounceable
{
	/// <summary>
	/// Seconds between step sounds while running on the ground.
	/// </summary>
	private const float SOUND_STEP_TIME = 1.0f;

	public float speed;
	
	public Transform damage;
    public Transform hit;
	
	private LobsterState state;
	private LobsterState previousState;
	
	private float fallingSpeed;
	private float soundStepTimer;
	
	private Vector3 displacement;
	
	private GameObject explosionPrefab;
	
	private ForgeAnimation2d animation;
    private ForgeAnimationInfo charge;
    private ForgeAnimationInfo detect;
    private ForgeAnimationInfo attack;
    private ForgeAnimationInfo die;

    private CharacterController controller;

    private Transform shadow;
    private float shadowOffCounter;
	
	void Start()
	{
		state = LobsterState.IDLE;
		
		controller = GetComponent<CharacterController>();
		
		displacement = Vector3.zero;
		
		explosionPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/Explosion art");
		
		animation = GetComponent<ForgeAnimation2d>();
        charge = ForgeAnimationManager.GetAnimation("lobster_charge");
        detect = ForgeAnimationManager.GetAnimation("lobster_astonished");
        attack = ForgeAnimationManager.GetAnimation("lobster_atk");
        die = ForgeAnimationManager.GetAnimation("lobster_death");

		shadowOffCounter = 0.0f;

		// Starting at the full step time makes the first grounded running frame play a sound at
		// once.
		soundStepTimer = SOUND_STEP_TIME;

		((BoxCollider)damage.collider).center = new Vector3(-0.7178345f, -0.280388f, 0.0f);
		((BoxCollider)damage.collider).size = new Vector3(1.464386f, 0.439224f, 10.0f);
		
		((BoxCollider)hit.collider).center = new Vector3(-0.1184959f, -0.3641142f, 0.0f);
		((BoxCollider)hit.collider).size = new Vector3(2.157799f, 0.9721547f, 10.0f);

	    shadow = transform.FindChild("ShadowA");

	    InitBounceDirection();
	}
	
	void Update()
	{
		switch(state)
		{
		case LobsterState.IDLE:
            // IDLE applies only gravity; displacement.x stays zero until the lobster runs.
            fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;

            displacement.y = fallingSpeed * Time.deltaTime;

            controller.Move(displacement);
			break;
		case LobsterState.DEAD:
			// Hides the sprite and shadow once the death animation ends; the renderer check makes
			// this happen only once.
			if(!animation.IsPlaying() && renderer.enabled)
			{
				renderer.enabled = false;
				shadow.renderer.enabled = false;
			}
			break;
		case LobsterState.ASTONISHED:
            if(!animation.IsPlaying())
			{
				state = LobsterState.CHARGE;
                animation.PlayAnimation(charge, false);
			}
			break;
		case LobsterState.CHARGE:
            if(!animation.IsPlaying())
			{
				state = LobsterState.RUNNING;
                // The attack animation loops, so RUNNING persists until another event changes the
                // state.
                animation.PlayAnimation(attack, true);
			}
			break;
		case LobsterState.RUNNING:

            fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
            
			displacement.x = -speed * Time.deltaTime;
			displacement.y = fallingSpeed * Time.deltaTime;

            if(controller.isGrounded)
            {
                shadowOffCounter = 0.0f;
                shadow.renderer.enabled = true;

				// play step sound
                soundStepTimer += Time.deltaTime;

				if(soundStepTimer >= SOUND_STEP_TIME)
				{
					soundStepTimer = 0.0f;
					// The distance is normalized to 0 at SOUND_FADE_MIN_DISTANCE and 1 at that
					// distance plus SOUND_FADE_DELTA_DISTANCE. Lerp clamps it, so halfway gives
					// volume 0.5, closer gives full volume and farther gives silence.
					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					AlohaFSM.audioHub.Play(ClipId.LOBSTER, true, false, Mathf.Lerp(1.0f,0.0f,distance));
				}
            }
            else
            {
                shadowOffCounter += Time.deltaTime;

                // The shadow is hidden only after 0.1 seconds in the air, so short bumps do not
                // make it flicker.
                if(shadowOffCounter > 0.1f)
                {
                    shadow.renderer.enabled = false;
                }
            }

            controller.Move(displacement);
			break;
		case LobsterState.BOUNCED:
			BouncingUpdate();
			break;
		case LobsterState.PAUSED:
		
			break;
		}
	}

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only surfaces within 45° of up count as ground and stop the fall; walls do not.
        if(Vector3.Angle(Vector3.up, hit.normal) <= 45.0f)
        {
            fallingSpeed = 0.0f;
        }
    }
	
	void OnPlayerHit()
	{
		LevelFSM.player.addPoints(AppSettings.LOBSTER_POINTS);
	
		state = LobsterState.DEAD;
		// All colliders are disabled before the explosion, so the dead lobster causes no further
		// hits.
		disable();
		
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1.0f);

		GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		// Parenting makes the explosion follow the lobster's transform.
		explosion.transform.parent = transform;

		animation.PlayAnimation(die, false);
	}

	void OnPlayerStunned()
	{
		// A stun disables only the damage and hit boxes; the main collider stays enabled.
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}

    void OnRespawnedHit()
    {
        OnPlayerStunned();
    }
	
	void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.LOBSTER_POINTS);
		LevelFSM.player.barrierImpact();

		shadow.renderer.enabled = false;
		
		disable();
		// In BOUNCED, movement is handed to BouncingUpdate from ActorBounceable.
		state = LobsterState.BOUNCED;
	}
	
	public void activate()
	{
		// Only an idle lobster reacts; repeated calls are ignored.
		if(state == LobsterState.IDLE)
		{
			state = LobsterState.ASTONISHED;
            animation.PlayAnimation(detect, false);
		}
	}
	
	void disable()
	{
		collider.enabled = false;
		damage.collider.enabled = false;
        hit.collider.enabled = false;
	}
	
	public void OnPause()
	{
		// The guard stops a second pause from overwriting previousState with PAUSED, which would
		// leave OnResume nothing to restore.
		if(state != LobsterState.PAUSED)
		{
			previousState = state;
		
			state = LobsterState.PAUSED;
			animation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if(state == LobsterState.PAUSED)
		{
			state = previousState;
			animation.IsPaused = false;
		}
	}
}
