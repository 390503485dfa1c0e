/*
 * An enemy that waits under gravity until activate wakes it, plays a surprised clip, then runs
 * toward negative x while falling and playing footsteps that fade with distance. Update drives a
 * state machine whose enum is aliased from the crocodile guard's. IDLE and RUNNING push the
 * CharacterController with the built-up fall speed. ASTONISHED waits for its clip. DEAD hides the
 * sprite and shadow once the death clip ends. BOUNCED hands each frame to the base class's bounce
 * update. The message handlers for player, barrier and respawn hits switch colliders off. Contact
 * with a floor resets the fall speed.
 */
using UnityEngine;
using JackalState = CrocodileGuardState;

public class Jackal : ActorBounceable
{
    /// <summary>
    /// Seconds between footstep sounds while running on the ground.
    /// </summary>
    const float SOUND_STEP_TIME = 0.2f;

    public float speed;
    public Transform damage;
    public Transform hit;
    public Transform spear;

    private JackalState				state;
    private JackalState				previousState;
    private float					fallingSpeed;
    /// <summary>
    /// Set to SOUND_STEP_TIME in Start, so the first grounded running frame plays a step at once.
    /// </summary>
    private float					soundStepTimer;
    private Vector3					displacement;
    private GameObject				explosionPrefab;

    private ForgeAnimation2d		animation;
    private ForgeAnimation2d		tailAnimation;
    private ForgeAnimation2d		spearAnimation;

    private ForgeAnimationInfo		idle;
    private ForgeAnimationInfo		detect;
    private ForgeAnimationInfo		attack;
    private ForgeAnimationInfo		die;
    private ForgeAnimationInfo		spearDie;

	private CharacterController		controller;
    private Transform				shadow;

    public Jackal()
    {
    }

    private void Start()
    {
        state = JackalState.IDLE;
        controller = this.GetComponent<CharacterController>();
        displacement = Vector3.zero;
        // Loaded once here so OnPlayerHit can instantiate the explosion without another lookup.
        explosionPrefab = (GameObject)UnityEngine.Resources.Load("Worlds/Desert/particles/Explosion des");
        animation = this.GetComponent<ForgeAnimation2d>();
        
        detect = ForgeAnimationManager.GetAnimation("jackal_astonished");
        attack = ForgeAnimationManager.GetAnimation("jackal_atk");
        die = ForgeAnimationManager.GetAnimation("jackal_death");

        spearAnimation = spear.GetComponent<ForgeAnimation2d>();
        spearDie = ForgeAnimationManager.GetAnimation("jackal_pala");

        soundStepTimer = SOUND_STEP_TIME;
        shadow = transform.FindChild("ShadowD");

		// BOUNCE INIT
		InitBounceDirection();
    }

    private void Update()
    {
        switch (state)
        {
            case JackalState.IDLE:
            {
                // The fall speed grows by gravity each frame and is reset to zero by
                // OnControllerColliderHit on floor contact, so a grounded jackal is still pressed
                // down by one frame's worth; x stays zero here because only RUNNING sets it.
                fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
                displacement.y = fallingSpeed * Time.deltaTime;
                controller.Move(displacement);
            }break;

            case JackalState.DEAD:
            {
                // The renderer check makes the hiding run once, on the first frame after the
                // one-shot death clip has finished.
                if (!animation.IsPlaying() && renderer.enabled)
                {
                    renderer.enabled = false;
                    shadow.renderer.enabled = false;
                }
            }break;

            case JackalState.ASTONISHED:
            {
                // activate started the detect clip without looping; its end switches to running
                // with the looping attack clip.
                if (!animation.IsPlaying())
                {
                    state = JackalState.RUNNING;
                    animation.PlayAnimation(attack, true);
                }
            }break;

            case JackalState.RUNNING:
            {
                // The shadow shows only on grounded frames and is hidden while airborne.
                if (controller.isGrounded)
                {
	                shadow.renderer.enabled = true;
	                soundStepTimer += Time.deltaTime;
	                if (soundStepTimer >= SOUND_STEP_TIME)
	                {
	                    soundStepTimer = 0.0f;
	                    // Volume fades with horizontal distance: at or inside
	                    // SOUND_FADE_MIN_DISTANCE the ratio is zero or below and Lerp clamps to
	                    // full volume, and it reaches zero at min plus SOUND_FADE_DELTA_DISTANCE.
	                    // With min 5 and delta 10, a gap of 10 gives 0.5, so half volume.
	                    float distanceToPlayer = Mathf.Abs(LevelFSM.player.transform.position.x - this.transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE;
	                    float normalizedDistanceToPlayer = distanceToPlayer / AppSettings.SOUND_FADE_DELTA_DISTANCE;
	                    AlohaFSM.audioHub.Play(ClipId.CROCODILE_GUARD, true, false, Mathf.Lerp(1.0f, 0.0f, normalizedDistanceToPlayer));
	                }
				}
				else
				{
					shadow.renderer.enabled = false;
				}

                fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
                // Running always heads toward negative x at speed units per second, with gravity
                // applied on the same move.
                displacement.x = -speed * Time.deltaTime;
                displacement.y = fallingSpeed * Time.deltaTime;
                controller.Move(displacement);
            }break;

			case JackalState.BOUNCED:
			{
				BouncingUpdate();
			}break;

            case JackalState.PAUSED:
            {
            }break;
        }
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only surfaces within 45 degrees of straight up count as floor; walls and ceilings leave
        // the fall speed as it is.
        if (Vector3.Angle(Vector3.up, hit.normal) <= 45.0f)
        {
            fallingSpeed = 0;
        }
    }

    /// <summary>
    /// Reached by message when the player beats the jackal. After the points and collider shutdown,
    /// both death clips play, and the explosion is parented to the jackal so it follows its
    /// transform.
    /// </summary>
    private void OnPlayerHit()
    {
        LevelFSM.player.addPoints(AppSettings.JACKAL_POINTS);
        state = JackalState.DEAD;
        this.disable();

        animation.PlayAnimation(die, false);
        spearAnimation.PlayAnimation(spearDie, false);
        // The spear sprite is shown here so that its own death clip is visible.
        spear.transform.renderer.enabled = true;
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1);

        GameObject explosion = (GameObject)GameObject.Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
        explosion.transform.parent = transform;
    }
    
    private void OnPlayerStunned()
    {
        // Only the three child colliders go off; the jackal's own collider stays on, unlike in
        // disable.
        damage.collider.enabled = false;
        hit.collider.enabled = false;
        spear.collider.enabled = false;
    }
    
    private void OnRespawnedHit()
    {
        OnPlayerStunned();
    }

    /// <summary>
    /// Gives the same points as a defeat, but hands the jackal to the base class's bounce instead
    /// of the death clip; the shadow is hidden for the bounce.
    /// </summary>
    private void OnBarrierHit()
    {
        LevelFSM.player.addPoints(AppSettings.JACKAL_POINTS);
        LevelFSM.player.barrierImpact();
        shadow.renderer.enabled = false;
        this.disable();
        state = JackalState.BOUNCED;
    }

    public void activate()
    {
        // Only an idle jackal reacts, so repeated activate calls while it is astonished, running
        // or dead are ignored.
        if (state == JackalState.IDLE)
        {
            state = JackalState.ASTONISHED;
            animation.PlayAnimation(detect, false);
        }
    }

    private void disable()
    {
        collider.enabled = false;
        damage.collider.enabled = false;
        hit.collider.enabled = false;
        spear.collider.enabled = false;
    }

    public void OnPause()
    {
        // The guard stops a second OnPause from saving PAUSED as previousState, which would leave
        // the jackal paused after OnResume.
        if (state != JackalState.PAUSED)
        {
            previousState = state;
            state = JackalState.PAUSED;

            // Only the body animation is frozen; the spear animation is left running.
            animation.IsPaused = true;
        }
    }

    public void OnResume()
    {
        if (state == JackalState.PAUSED)
        {
            state = previousState;

            animation.IsPaused = false;
        }
    }
}
