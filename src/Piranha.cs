/*
 * Drives a water enemy that leaps from its resting height up to the height of its "Apogee" child
 * and falls back again, using a timed state machine run in Update. activate starts a jump from
 * IDLE. The jump then passes through JUMPING, ATTACKING, BITING and FALLING, and back to IDLE with
 * a splash. Start derives a constant deceleration so that the rise takes exactly ascentTime.
 * OnPlayerHit and OnBarrierHit end the cycle in DEAD or BOUNCING. Respawn handling hides the head
 * and tail objects until the player finishes respawning. ChangeState keeps the previous state so
 * that OnResume can restore it after OnPause.
 */
using UnityEngine;

public class Piranha : ActorBounceable
{
	/// <summary>
	/// PAUSED has no branch in Update, so the piranha freezes while paused. BOUNCING hands movement
	/// to the inherited BouncingUpdate.
	/// </summary>
	private enum PiranhaState {IDLE, JUMPING, ATTACKING, BITING, FALLING, DEAD, FALLING_DEAD, PAUSED, BOUNCING};
	/// <summary>
	/// Seconds for the rise from minY to the apogee, and also for the fall back down; Start divides
	/// by it.
	/// </summary>
	public float ascentTime;
	public float noAttackTime;
	/// <summary>
	/// Position and parent for the bubble and splash emitters created in Start.
	/// </summary>
	public Transform waterFx;
	
	private PiranhaState state;
	private PiranhaState previousState;
	private Transform myTransform;
	private Transform myApogee;
	private GameObject myHitHead;
	private GameObject myDamageHead;
	private GameObject myTail;
	private Collider myHitCollider;
	private Collider myDamageCollider;
	private Collider myTailCollider;
	
	private float jumpHeight;
	private float startSpeed;
	private float acceleration;
	
	private float minY;
	private float maxY;
	private float fallingSpeed;	
	
	private bool hideWhenIdle;
	
	private float endNoAttackTime;
	private float endAttackTime;
	private float endFallTime;
	private float biteTime;
	
	/// <summary>
	/// v0 is the previous frame's vertical velocity, averaged with the new one in MovePiranha; t0
	/// is seconds since the jump began.
	/// </summary>
	private float v0;
	private float t0;
	
	private Vector3 bouncedDirection;
	
	// Animation
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo attack;
	private ForgeAnimationInfo bite;
	private ForgeAnimationInfo death;
	
	private GameObject explosionPrefab;
	private ParticleSystem bubblesEmitter;
	private ParticleSystem splashEmitter;
	private ParticleEmitter dropsEmitter;
	
	private bool isRespawning;
	
	/// <summary>
	/// Lays out the jump timeline in t0 seconds. With ascentTime 1, noAttackTime 0.4 and a bite
	/// lasting 0.5, the head turns damaging at 0.4, the bite starts at 1.0, the fall starts at 1.5
	/// and the piranha is idle again at 2.5.
	/// </summary>
	void DoTransitionToJump() 
	{
		ResetAll();
		AlohaFSM.audioHub.Play(ClipId.PIRANHA_ATTACK, true);
				
		ChangeState(PiranhaState.JUMPING);
		t0 = 0;
		endNoAttackTime = noAttackTime;
		endAttackTime = ascentTime;
		biteTime = ascentTime + bite.duration;
		endFallTime = biteTime + ascentTime;
		v0 = startSpeed;
		bubblesEmitter.Stop();
		
		splashEmitter.Play();
		dropsEmitter.enabled = true;
		dropsEmitter.Emit();
	}

	/// <summary>
	/// Velocity falls linearly, reaching zero at t = ascentTime and turning negative after it.
	/// </summary>
	float GetSpeed(float t)
	{
		return startSpeed - acceleration * t;
	}
	
	/// <summary>
	/// Trapezoidal step: the frame displacement uses the mean of the last and current velocity, and
	/// direction -1 mirrors the motion for the fall. The result is clamped to the minY..maxY range.
	/// </summary>
	void MovePiranha(float t, float direction)
	{
		Vector3 pos = myTransform.position;		
		float v = GetSpeed(t) * direction;
		pos.y += (v0 + v) * 0.5f * Time.deltaTime;
		
		if (pos.y < minY) {
			pos.y = minY;
		} else if (pos.y > maxY) {
			pos.y = maxY;
		}
		
		myTransform.position = pos;
		
		v0 = v;
	}

	/// <summary>
	/// Only one head object is active at a time, and neither is switched on while isRespawning is
	/// set.
	/// </summary>
	void SetHitHead()
	{
		myDamageHead.SetActive(false);
		
		if (!isRespawning)
			myHitHead.SetActive(true);
	}

	void SetDamageHead()
	{
		myHitHead.SetActive(false);
		if (!isRespawning)
			myDamageHead.SetActive(true);
	}

	void UnsetAll()
	{
		myHitHead.SetActive(false);
		myDamageHead.SetActive(false);
		myTail.SetActive(false);
	}
	
	/// <summary>
	/// Used at jump start, so the hit head and tail are enabled here without checking isRespawning.
	/// </summary>
	void ResetAll()
	{
		myHitHead.SetActive(true);
		myDamageHead.SetActive(false);
		myTail.SetActive(true);
	}
	
	void Start ()
	{
		state = PiranhaState.IDLE;

		myTransform = GetComponent<Transform>();
		// The prefab needs children named Apogee, HitHead, DamageHead and Tail.
		myApogee = myTransform.FindChild("Apogee");
		myHitHead = myTransform.FindChild("HitHead").gameObject;
		myDamageHead = myTransform.FindChild("DamageHead").gameObject;
		myTail = myTransform.FindChild("Tail").gameObject;

		myHitCollider = myHitHead.GetComponent<Collider>();
		myDamageCollider = myDamageHead.GetComponent<Collider>();
		myTailCollider = myTail.GetComponent<Collider>();
		
		jumpHeight = myApogee.transform.position.y - myTransform.position.y;
		// For constant deceleration, a rise of height h in time T needs start speed 2h/T and
		// deceleration that speed divided by T. For example, h 3 and T 1 give speed 6 and
		// deceleration 6, covering 6·1/2 = 3 units.
		startSpeed = 2 * jumpHeight / ascentTime;
		acceleration = startSpeed / ascentTime;
				
		// The spawn height is the floor of the jump, so the piranha must be placed at its resting
		// height.
		minY = myTransform.position.y;
		maxY = minY + jumpHeight;
		
		hideWhenIdle = false;
		
		animation = GetComponent<ForgeAnimation2d>();
		
		idle = ForgeAnimationManager.GetAnimation("piranha_rise");
		attack = ForgeAnimationManager.GetAnimation("piranha_bite_intro");
		bite = ForgeAnimationManager.GetAnimation("piranha_bite_end");
		death = ForgeAnimationManager.GetAnimation("piranha_death");
		
		fallingSpeed = 0.0f;
		
		// The explosion prefab is picked by world name and stays unset for any other world.
		if (LevelFSM.currentWorld.name == "Antarctic") {
			explosionPrefab = (GameObject) Resources.Load("Worlds/Antarctic/Particles/Explosion art");
		} else if (LevelFSM.currentWorld.name == "Jungle") {
			explosionPrefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/Explosion");
		} else if (LevelFSM.currentWorld.name == "Desert") {
			explosionPrefab = (GameObject) Resources.Load("Worlds/Desert/particles/Explosion des");
		}
		
		animation.PlayAnimation(idle, true);
		
		// Instance Sfx Emitters
		GameObject prefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/bolle");
		GameObject emitter;
		emitter = (GameObject) Instantiate(prefab, waterFx.position, Quaternion.identity);
		emitter.transform.parent = waterFx.transform;
		bubblesEmitter = emitter.GetComponent<ParticleSystem>();
		
		prefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/splash");
		emitter = (GameObject) Instantiate(prefab, waterFx.position, Quaternion.identity);
		emitter.transform.parent = waterFx.transform;
		splashEmitter = emitter.GetComponent<ParticleSystem>();
		// The drops emitter sits under the splash prefab and stays disabled until the first splash
		// emits.
		dropsEmitter = emitter.transform.FindChild("gocce").GetComponent<ParticleEmitter>();
		dropsEmitter.enabled = false;

		isRespawning = false;
		
		InitBounceDirection();
	}
	
	void Update ()
	{
		// Once the player is no longer respawning, the colliders are restored to suit the current
		// phase. The damaging head goes back during ATTACKING and BITING, the hit head otherwise;
		// other states keep isRespawning set.
		if (isRespawning && !hideWhenIdle && !LevelFSM.player.isRespawning()) {
			switch (state) {
				case PiranhaState.IDLE:
				case PiranhaState.JUMPING:
				case PiranhaState.FALLING:
					isRespawning = false;
					SetHitHead();
					myTail.SetActive(true);
					break;
				
				case PiranhaState.ATTACKING: 
				case PiranhaState.BITING: 
					isRespawning = false;
					SetDamageHead();
					myTail.SetActive(true);
					break;
			}
		}
		
		// Each jump phase adds frame time to t0 and tests it against the thresholds set in
		// DoTransitionToJump, so a transition lands on the first frame past its threshold.
		if (state == PiranhaState.JUMPING) {
			t0 += Time.deltaTime;
			MovePiranha(t0, 1.0f);
			if (t0 > endNoAttackTime) {
				ChangeState(PiranhaState.ATTACKING);
				SetDamageHead();
				animation.PlayAnimation(attack, false);
			}
		} else if (state == PiranhaState.ATTACKING) {
			t0 += Time.deltaTime;			
			MovePiranha(t0, 1.0f);
			if (t0 > endAttackTime) {
				AlohaFSM.audioHub.Play(ClipId.PIRANHA_BITE, true);				
				ChangeState(PiranhaState.BITING);
				animation.PlayAnimation(bite, false);
			}
		} else if (state == PiranhaState.BITING) {
			t0 += Time.deltaTime;
			if (t0 > biteTime) {
				ChangeState(PiranhaState.FALLING);
				SetHitHead();
				animation.PlayAnimation(idle, true);
				this.GetComponent<ForgeSprite>().verticalFlip = true;
			}
		} else if (state == PiranhaState.FALLING) {
			t0 += Time.deltaTime;
			// Time is mirrored so the fall retraces the rise. At t0 = biteTime the argument is
			// ascentTime (speed 0). At t0 = endFallTime it is 0 (full startSpeed), with direction
			// -1 pointing it down.
			MovePiranha(2 * endAttackTime - t0 + bite.duration, -1.0f);
			if (t0 > endFallTime) {
				// A stun during the jump takes effect here: the piranha hides on landing.
				if (hideWhenIdle)
					UnsetAll();
					
				splashEmitter.Play();
				dropsEmitter.enabled = true;
				dropsEmitter.Emit();
				ChangeState(PiranhaState.IDLE);
				this.GetComponent<ForgeSprite>().verticalFlip = false;
			}
		} else if (state == PiranhaState.BOUNCING) {
			BouncingUpdate();
		} else if (state == PiranhaState.DEAD) {
			// Rises at 5 units/s while the death animation plays, then falls with 66 units/s²
			// acceleration while spinning at 1500 degrees/s, with no end state.
			transform.Translate(0, 5.0f * Time.deltaTime, 0, Space.World);
			if (!animation.IsPlaying()) {
				ChangeState(PiranhaState.FALLING_DEAD);
			}
		} else if (state == PiranhaState.FALLING_DEAD) {
			fallingSpeed += -66.0f * Time.deltaTime;
			transform.Rotate(0, 0, -Time.deltaTime * 1500, Space.World);
			transform.Translate(0, fallingSpeed * Time.deltaTime, 0, Space.World);
		} else if (state == PiranhaState.IDLE && !bubblesEmitter.isPlaying) {
			bubblesEmitter.Play();        
		}
	}

	/// <summary>
	/// Ignored unless idle and not hidden by a stun.
	/// </summary>
	void activate()
	{
		if (state == PiranhaState.IDLE && !hideWhenIdle) {
			DoTransitionToJump();
		}
	}
	
	void OnPlayerStunned()
	{
		hideWhenIdle = true;
	}
	
	void OnPlayerHit()
	{
		LevelFSM.player.addPoints(AppSettings.PIRANHA_POINTS);
		
		// Play sound effect
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true);
		
		// Instance Particle System
		GameObject explosion = (GameObject) Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;

		// All three colliders go off, so the dead piranha takes no further contacts.
		myHitCollider.enabled = false;
		myDamageCollider.enabled = false;
		myTailCollider.enabled = false;
		
		animation.PlayAnimation(death, false);
		LevelFSM.player.updatePiranhasKilledCounter();
		bubblesEmitter.Stop();
		ChangeState(PiranhaState.DEAD);
	}

	void OnPause()
	{
		ChangeState(PiranhaState.PAUSED);
	}
	
	void OnResume()
	{
		ChangeState(previousState);
	}
	
	void OnRespawnedHit()
	{
		// A respawn hit is ignored while the player is in damage.
		if (!LevelFSM.player.isInDamage()) {
			isRespawning = true;
			UnsetAll();
		}
	}
	
	void OnBarrierHit()
	{
		LevelFSM.player.addPoints(AppSettings.PIRANHA_POINTS);
		LevelFSM.player.barrierImpact();
		ChangeState(PiranhaState.BOUNCING);
		
		bubblesEmitter.Stop();
		UnsetAll();
		LevelFSM.player.updatePiranhasKilledCounter();
	}
	/// <summary>
	/// Every transition goes through here so that previousState is kept for OnResume.
	/// </summary>
	private void ChangeState(PiranhaState s){
		previousState = state;
		state = s;
	}
}
