/*
 * Runs an enemy that, once activated, loops through charging, casting and recovering; each cast
 * spawns a fireball child, a casting effect and a distance-faded sound. Update advances the state
 * each frame, mostly by waiting for an animation to end or a timer to pass its inspector time,
 * switching body and tail animations together. Hit handlers change the state from outside: a hit
 * kills it, a barrier bounces it, stunning the player makes it wait before casting again, and a
 * hit during the player's respawn turns its colliders off until the respawn ends.
 */
using UnityEngine;

public class CrocodileShaman : ActorBounceable
{
	public float attackTime;
	public float attackIdleTime;
	public float waitOnStunning;
	public Transform bulletSpawnPoint;
	public Transform damage;
	public Transform hit;
	public GameObject tail;

	private enum CrocodileShamanState {
		IDLE,
		ATTACKING_LOADING,
		ASTONISHED,
		ATTACKING_START,
		ATTACKING,
		ATTACKING_END,
		WAITING,
		DEAD,
		BOUNCED,
		PAUSED,
	};

	private CrocodileShamanState state = CrocodileShamanState.IDLE;
	private CrocodileShamanState previousState;
	private float attackTimer;
	private float attackIdleTimer;
	private float waitTimer;
	private GameObject bulletPrefab;
	private GameObject castingExplosionPrefab;
	private GameObject magicExplosionPrefab;
	private GameObject explosionPrefab;
	private Collider detectionArea;
	private ForgeAnimation2d animation;
	private ForgeAnimation2d tailAnimation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo detect;
    private ForgeAnimationInfo attackStart;
    private ForgeAnimationInfo attackIdle;
    private ForgeAnimationInfo attackEnd;
	private ForgeAnimationInfo die;
	private ForgeAnimationInfo tailIdle;
	private ForgeAnimationInfo tailDetect;
	private ForgeAnimationInfo tailAttack;
	private ForgeAnimationInfo tailDie;
	private Transform shadow;
	/// <summary>
	/// Set when OnRespawnedHit turns the colliders off; cleared by Update once the player has
	/// finished respawning.
	/// </summary>
	private bool isRespawning;

    void Start () 
	{
		state = CrocodileShamanState.IDLE;
		attackTimer = attackTime;
		attackIdleTimer = 0;
		waitTimer = 0;
		bulletPrefab = (GameObject) Resources.Load("Worlds/Jungle/Actors/CrocodileShamanFireball");
		castingExplosionPrefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/esplosione_magia_bastone");
		magicExplosionPrefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/esplosione magia");
		explosionPrefab = (GameObject) Resources.Load("Worlds/Jungle/Particles/Explosion");
		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation("croc_shaman_idle_5");
		detect = ForgeAnimationManager.GetAnimation("croc_shaman_astonished");
        attackStart = ForgeAnimationManager.GetAnimation("croc_shaman_atkcharge");
        attackIdle = ForgeAnimationManager.GetAnimation("croc_shaman_atkidle");
        attackEnd = ForgeAnimationManager.GetAnimation("croc_shaman_atkreturn");
		die = ForgeAnimationManager.GetAnimation("croc_shaman_death3");
		tailAnimation = tail.GetComponent<ForgeAnimation2d>();
		tailIdle = ForgeAnimationManager.GetAnimation("tail_shaman_idle");
		tailDetect = ForgeAnimationManager.GetAnimation("tail_shaman_astonished");
		tailAttack = ForgeAnimationManager.GetAnimation("tail_shaman_atk");
		tailDie = ForgeAnimationManager.GetAnimation("tail_shaman_death");
		animation.PlayAnimation(idle, true);
		tailAnimation.PlayAnimation(tailIdle, true);
		detectionArea = transform.FindChild("DetectionArea").gameObject.collider;
		InitBounceDirection();
		shadow = transform.FindChild("Shadow");
		LevelFSM.resetOnRespawnList.Add(gameObject);
		isRespawning = false;
	}
	
	void Update () 
	{
		// Only the attack and wait states restore the colliders; in any other state the flag stays
		// set and the colliders stay off.
		if (isRespawning) {
			switch (state) {
			case CrocodileShamanState.ATTACKING_LOADING:
			case CrocodileShamanState.ATTACKING_START:
			case CrocodileShamanState.ATTACKING:
			case CrocodileShamanState.ATTACKING_END:
			case CrocodileShamanState.WAITING:
				if (!LevelFSM.player.isRespawning()) {
					isRespawning = false;
					damage.collider.enabled = true;
					hit.collider.enabled = true;
				}
				break;
			}
		}

		switch(state) {
		case CrocodileShamanState.IDLE:
			break;
		case CrocodileShamanState.ATTACKING_LOADING:
			attackTimer += Time.deltaTime;
			// attackTimer is reset to 0 on the way in from ATTACKING_END, so a new charge starts
			// attackTime seconds after the recovery animation ends.
			if (attackTimer > attackTime) {
				state = CrocodileShamanState.ATTACKING_START;
				animation.PlayAnimation(attackStart, false);
				tailAnimation.PlayAnimation(tailAttack, false);
			}
			break;
		case CrocodileShamanState.ATTACKING_START:
			// Waits for the charge animation to finish, then fires once and enters the hold.
			if (!animation.IsPlaying()) {
				state = CrocodileShamanState.ATTACKING;
				attackIdleTimer = 0;
				animation.PlayAnimation(attackIdle, false);

                GameObject bullet = (GameObject) Instantiate(bulletPrefab, bulletSpawnPoint.position, bulletPrefab.transform.rotation);
                // Parenting to the shaman puts the fireball among the children OnReset scans for
                // the Bullet tag.
                bullet.transform.parent = transform;

                Bullet bulletFSM = bullet.GetComponent<Bullet>();
                bulletFSM.SetCaster(gameObject);

				// Volume falls off with horizontal distance: at 10 units distance is 0 and the
				// volume 1, at 20 units distance is 0.5 and the volume 0.5, and from 30 units on
				// Lerp clamps it to 0.
				float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
				AlohaFSM.audioHub.Play(ClipId.SHAMAN_MAGIC, true, false, Mathf.Lerp(1f, 0f, distance));

				GameObject casting = (GameObject) Instantiate(castingExplosionPrefab, bulletSpawnPoint.position, castingExplosionPrefab.transform.rotation);
				casting.transform.parent = transform;
			}
			break;
		case CrocodileShamanState.ATTACKING:
			attackIdleTimer += Time.deltaTime;
			if (attackIdleTimer > attackIdleTime) {
				state = CrocodileShamanState.ATTACKING_END;
				animation.PlayAnimation(attackEnd, false);
			}
			break;
		case CrocodileShamanState.ATTACKING_END:
			if (!animation.IsPlaying()) {
				// Recovery ends in the loading state, so the shaman repeats charge, cast, hold and
				// recover until something else changes its state.
				state = CrocodileShamanState.ATTACKING_LOADING;
				attackTimer = 0;
				animation.PlayAnimation(idle, true);
				tailAnimation.PlayAnimation(tailIdle, true);
			}
			break;
		case CrocodileShamanState.ASTONISHED:
			if (!animation.IsPlaying()) {
				// No animation is started here, so the check in ATTACKING_START passes on the next
				// frame and the first fireball follows the astonished animation at once.
				state = CrocodileShamanState.ATTACKING_START;
			}
			break;
		case CrocodileShamanState.WAITING:
			waitTimer += Time.deltaTime;
			// After waitOnStunning seconds it resumes with the charge animation, skipping the
			// loading delay.
			if (waitTimer > waitOnStunning) {
				waitTimer = 0;
				state = CrocodileShamanState.ATTACKING_START;
				animation.PlayAnimation(attackStart, false);
				tailAnimation.PlayAnimation(tailAttack, false);
			}
			break;
		case CrocodileShamanState.BOUNCED:
			BouncingUpdate();
			break;
		case CrocodileShamanState.DEAD:
			// The renderer check makes this run once: body, tail and shadow hide on the first
			// frame the death animation has stopped.
			if (!animation.IsPlaying() && renderer.enabled) {
				renderer.enabled = false;
				tail.renderer.enabled = false;
				shadow.renderer.enabled = false;
			}
			break;
		case CrocodileShamanState.PAUSED:
			break;
		}
	}

	private void activate() {
		// Only an idle shaman reacts, so activation during an attack changes nothing.
		if (state == CrocodileShamanState.IDLE) {
			state = CrocodileShamanState.ASTONISHED;
			animation.PlayAnimation(detect, false);
			tailAnimation.PlayAnimation(tailDetect, false);
		}			
	}

	private void OnPlayerHit() {
		LevelFSM.player.addPoints(AppSettings.CROCODILE_SHAMAN_POINTS);
		// Damage, hit and detection colliders all go off here, and the DEAD branch of Update hides
		// the sprites when the death animation ends.
		state = CrocodileShamanState.DEAD;
		disable();
		detectionArea.enabled = false;
		AlohaFSM.audioHub.Play(ClipId.ENEMY_EXPLOSION, true, false, 1);

		GameObject explosion = (GameObject) Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
		animation.PlayAnimation(die, false);
		tailAnimation.PlayAnimation(tailDie, false);
		LevelFSM.player.updateCrocodilesKilledCounter();
	}

	private void OnBarrierHit() {
		LevelFSM.player.addPoints(AppSettings.CROCODILE_SHAMAN_POINTS);
		LevelFSM.player.barrierImpact();
		// From here each frame goes to BouncingUpdate; the shadow hides at once, unlike the death
		// path, which hides it after its animation.
		state = CrocodileShamanState.BOUNCED;
		shadow.renderer.enabled = false;
		disable();
		detectionArea.enabled = false;
		LevelFSM.player.updateCrocodilesKilledCounter();
	}

	private void OnPlayerStunned() {
	}

	private void OnRespawnedHit() {
		// Ignored while the player is in damage; otherwise the colliders stay off until Update
		// sees the respawn finish.
		if (!LevelFSM.player.isInDamage()) {
			isRespawning = true;
			disable();
		}
	}

	private void OnPlayerStunnedByBullet() {
		state = CrocodileShamanState.WAITING;
		animation.PlayAnimation(idle, true);
		tailAnimation.PlayAnimation(tailIdle, true);
		waitTimer = 0;
		// The effect spawns at the player's position but is parented to the shaman.
		GameObject explosion = (GameObject) Instantiate(magicExplosionPrefab, LevelFSM.player.transform.position, magicExplosionPrefab.transform.rotation);
		explosion.transform.parent = transform;
	}

	private void disable() {
		damage.collider.enabled = false;
		hit.collider.enabled = false;
	}

	public void OnPause () {
		// The guard keeps a second pause from saving PAUSED as previousState, which would leave
		// OnResume restoring PAUSED.
		if (state != CrocodileShamanState.PAUSED) {
			previousState = state;
			state = CrocodileShamanState.PAUSED;
			animation.IsPaused = true;
			tailAnimation.IsPaused = true;
		}
	}
		
	public void OnResume () {
		if (state == CrocodileShamanState.PAUSED) {
			state = previousState;
			animation.IsPaused = false;
			tailAnimation.IsPaused = false;
		}
	}
		
	void OnReset()
	{
		// Destroy takes effect after the current frame, so childCount and the indices stay valid
		// during this loop.
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i).gameObject;
			if (child.CompareTag("Bullet")) {
				Destroy(child);
			}
		}
	}

	void OnDestroy()
	{
		// Undoes the registration made in Start.
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}
}
