/*
 * Drives an enemy that stays idle until activate is called, plays a surprised animation, then
 * loops attacks that throw a vase-shaped bullet. A player hit kills it and a barrier hit bounces
 * it; both give points and switch off its colliders. Being stunned by a bullet makes it wait
 * waitOnStunning seconds before attacking again. It registers with LevelFSM.resetOnRespawnList,
 * and OnReset restores a living monkey and destroys the bullets parented to it. Pausing stores the
 * state and OnResume restores it.
 */
using UnityEngine;
using AppFSM;

public class Monkey : ActorBounceable
{
	public float attackTime = 1f;
	public float waitOnStunning = 3f;

	enum MonkeyState {IDLE, ATTACKING_LOADING, ASTONISHED, ATTACKING, WAITING, DEAD, BOUNCED, PAUSED};
	
	/// <summary>
	/// previousState holds the state saved by OnPause so OnResume can return to it.
	/// </summary>
	MonkeyState state, previousState;
	/// <summary>
	/// Shared by loading, attacking and waiting. Going from ATTACKING to loading does not reset it,
	/// so with attackTime 1 the throw comes 0.415 s into an attack and the next attack about 1 s
	/// after the last one began.
	/// </summary>
	float timer;
	
	public Transform bulletSpawnPoint;
	private GameObject bulletPrefab;
	private Collider detectionArea;
	
	private GameObject explosionPrefab;
	
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle, detect, attack, die;
	
	private Transform shadow;
	
	public Transform damage, hit;
	
	/// <summary>
	/// Set when touched while the player respawns; the damage and hit colliders stay off until
	/// Update sees the respawn end, which it checks only in the three attack states.
	/// </summary>
	private bool isRespawning;
	
	void Start () 
	{
		state = MonkeyState.IDLE;
		timer = 0;
		
		bulletPrefab = (GameObject)Resources.Load("Worlds/Desert/Actors/MonkeyBullet");
		explosionPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/Explosion des");
		animation = GetComponent<ForgeAnimation2d>();
		
		idle = ForgeAnimationManager.GetAnimation("monkey_idle");
		detect = ForgeAnimationManager.GetAnimation("monkey_astonished");
		attack = ForgeAnimationManager.GetAnimation("monkey_atk");
		die = ForgeAnimationManager.GetAnimation("monkey_death");
				
		detectionArea = transform.FindChild("DetectionArea").gameObject.collider;
		
		this.InitBounceDirection();
		// Added here and removed in OnDestroy so the respawn reset reaches it only while it
		// exists.
		LevelFSM.resetOnRespawnList.Add (gameObject);
		
		shadow = transform.FindChild("ShadowD");
		
		animation.PlayAnimation(idle, true);
		
		isRespawning = false;
	}
	
	void Update () 
	{
		if(isRespawning){
			switch (state)
			{
				case MonkeyState.ATTACKING_LOADING:
				case MonkeyState.ATTACKING:
				case MonkeyState.WAITING:
					if(!LevelFSM.player.isRespawning()){
						isRespawning = false;
						damage.collider.enabled = true;
						hit.collider.enabled = true;
					}
					break;
				default:
					break;
			}
		}
		
		switch (state)
		{
			case MonkeyState.IDLE:
				break;
			
			case MonkeyState.DEAD:
				// Wait until the animation is over, and then disable the renderer
				if (!animation.IsPlaying() && renderer.enabled)
				{
					renderer.enabled = false;
					shadow.renderer.enabled = false;
				}
				break;
			
			case MonkeyState.ATTACKING_LOADING:
				// Repetirla si no está corriendo
				if (!animation.IsPlaying())
				{
					animation.PlayAnimation(idle, true);
				}
				
				timer += Time.deltaTime;
				if (timer > attackTime)
				{
					timer = 0;
					state = MonkeyState.ATTACKING;
					animation.PlayAnimation(attack, false);
				}
				break;
				
			case MonkeyState.ATTACKING:
				// Throw the vase just before finishing the animation
				timer += Time.deltaTime;
		
				// 415 * 0.001 = 0.415 s into the attack animation.
				if (timer > 415 * 0.001f)
				{
					// Spawn the vase with the projectile script, and let it go
					GameObject proj = (GameObject)Instantiate(bulletPrefab, 
										bulletSpawnPoint.position, 
										bulletPrefab.transform.rotation);
					
					// Set monkey as parent (so that we don't have to create an id)
					proj.transform.parent = transform;
					Bullet bullet = proj.GetComponent<Bullet>();
					bullet.SetCaster (gameObject);
					
					// Reproducir sonido
					float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
					
					AlohaFSM.audioHub.Play(ClipId.MONKEY_BULLET, true, false, Mathf.Lerp(1, 0, distance));
					
					// The timer keeps its value, so loading only waits out the rest of attackTime.
					state = MonkeyState.ATTACKING_LOADING;
				}
				break;
			
			case MonkeyState.ASTONISHED:
				// Supposed to stay that way to some time, then change.
				if (!animation.IsPlaying())
				{
					// The timer is still 0 here, so the first throw also comes 0.415 s into the
					// attack.
					state = MonkeyState.ATTACKING;
					animation.PlayAnimation(attack, false);
				}
				break;
			
			case MonkeyState.WAITING:
				if (!animation.IsPlaying())
				{
					animation.PlayAnimation(idle, true);
				}
				
				timer += Time.deltaTime;
				if (timer > waitOnStunning)
				{
					timer = 0;
					state = MonkeyState.ATTACKING;
					animation.PlayAnimation(attack, false);
				}
				break;
				
			case MonkeyState.BOUNCED:
				this.BouncingUpdate();
				break;
				
			case MonkeyState.PAUSED:
				break;
		}
	}

	void activate ()
	{
		// Only an idle monkey reacts; any other state ignores the call.
		if (state == MonkeyState.IDLE)
		{
			state = MonkeyState.ASTONISHED;
			animation.PlayAnimation(detect, false);
		}
		// No efect if monkey is dead
	}
	
	void OnPlayerHit ()
	{
		LevelFSM.player.addPoints(AppSettings.MONKEY_POINTS);
		
		// The state is set to DEAD first so Update's DEAD branch hides it once the death animation
		// ends.
		state = MonkeyState.DEAD;
		disable();
		
		// Disable detection are
		detectionArea.collider.enabled = false;
		
		animation.PlayAnimation(die, false);
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1);
		
		GameObject explosion = (GameObject)Instantiate(explosionPrefab,
													transform.position,
                                                    explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
	}
	
	void OnBarrierHit ()
	{
		LevelFSM.player.addPoints(AppSettings.MONKEY_POINTS);
		LevelFSM.player.barrierImpact();
		
		// BOUNCED hands movement to BouncingUpdate; the shadow is hidden at once because no death
		// animation plays.
		state = MonkeyState.BOUNCED;
		shadow.renderer.enabled = false;
		disable();
		
		// Disable detection are
		detectionArea.collider.enabled = false;
	}
	void OnPlayerStunned ()
	{
	}
	
	void OnRespawnedHit(){
		// Ignored while the player is in damage; otherwise the colliders are switched off until
		// the respawn ends.
		if(!LevelFSM.player.isInDamage()){
			this.isRespawning = true;
			disable();
		}
	}
	
	void OnPlayerStunnedByBullet()
	{
		AlohaFSM.audioHub.Play(ClipId.MONKEY_BULLET_BROKEN, true, false, 1);
		
		// The timer restarts so the wait lasts the full waitOnStunning seconds.
		state = MonkeyState.WAITING;
		timer = 0;
	}
	
	void disable()
	{
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}
	
	/*
	 * PAUSE
	 */
	public void OnPause()
	{		
		// The guard stops a second pause from overwriting previousState with PAUSED.
		if (state != MonkeyState.PAUSED)
		{
			previousState = state;
			state = MonkeyState.PAUSED;
			
			this.animation.IsPaused = true;
		}
	}
	
	public void OnResume()
	{
		if (state == MonkeyState.PAUSED)
		{
			// Resume last state
			state = previousState;
			
			this.animation.IsPaused = false;
		}
	}
	
	void OnReset ()
	{
		// Dead and bounced monkeys stay as they are; any other state goes back to idle with its
		// renderers and colliders switched back on.
		if (state != MonkeyState.DEAD && state != MonkeyState.BOUNCED)
		{
			isRespawning = false;
			
			// Reset its state except if its dead
			state = MonkeyState.IDLE;
			
			timer = 0;
			
			// Reset the initial state
			renderer.enabled = true;
			shadow.renderer.enabled = true;
			damage.collider.enabled = true;
			hit.collider.enabled = true;
			
			detectionArea.collider.enabled = true;
			
			// Restart animation
			animation.PlayAnimation(idle, true);
		}
		
		// Además, destruir todos los hijos (balas)
		foreach(Transform child in transform)
		{
			if(child.gameObject.CompareTag("Bullet"))
			{
				GameObject.Destroy(child.gameObject);
			}
		}
	}
	
	void OnDestroy()
	{
		LevelFSM.resetOnRespawnList.Remove (gameObject);
	}
}
