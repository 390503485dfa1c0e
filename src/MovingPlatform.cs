/*
 * Raises a platform a set distance after a delay once it is triggered, carrying an overlapping
 * player with it. OnTrigger starts a countdown, Update then moves the platform and either stops it
 * or, when looping, flips its speed so the next trigger drives it back, and LateUpdate lifts the
 * player onto its top. ChangeState keeps the prior state for OnResume and OnReset, and shake and
 * wobble run on their own timers.
 */
using UnityEngine;

public class MovingPlatform : Actor {

	private enum PlatformState {
		IDLE, COUNTDOWN, TRIGGERED, LOOPING, STOPPED, PAUSED
	}

	public bool shakeOnTrigger;
	public bool wobbleOntrigger;
	public bool loop;
	public float movingSpeed;
	public float movingDistance;
	public float activationDelay;
	public GameObject[] triggers;

	private ClipId shakeClipId;
	public AudioClip shakeClip;
	public AudioClip triggeredClip;

	//State
	private PlatformState state;
	private PlatformState previousState;
	private float triggerTimer;
	/// <summary>
	/// Grows by the absolute step each frame, so it also counts up on the downward leg of a loop.
	/// </summary>
	float movedDistance;
	Vector3 motionVec;
	float shakeTimer;
	float wobbleTimer;
	float oldShakeAmt;
	float oldWobbleAmt;

	//Reset values
	private float _movingSpeed;

	//Cache
	private Transform myTr;
	private BoxCollider myBc;
	private Transform playerTr;
	private CharacterController playerCc;
	private float playerSkinWidth;
	/// <summary>
	/// Set when the platform stops so that LateUpdate snaps the player onto it one last time.
	/// </summary>
	private bool adjustPlayerPositionOnce;

	private Vector3 idlePosition;
	private Quaternion idleLocalRotation;


	void Start() {
		state = PlatformState.IDLE;

		movedDistance = 0;
		motionVec = Vector3.zero;
		shakeTimer = wobbleTimer = 0;
		oldShakeAmt = oldWobbleAmt = 0;
		_movingSpeed = movingSpeed;

		myTr = GetComponent<Transform>();
		myBc = GetComponent<BoxCollider>();
		playerTr = LevelFSM.player.GetComponent<Transform>();
		playerCc = LevelFSM.player.GetComponent<CharacterController>();
		playerSkinWidth = 0.0001F;
		adjustPlayerPositionOnce = false;

		shakeClipId = ClipId.STONE_PLATFORM_SHAKING;

		LevelFSM.resetOnRespawnList.Add(gameObject);
	}

	void Update() {
		if (shakeTimer > 0) {
			DoShake();
		}
		if (wobbleTimer > 0) {
			DoWobble();
		}

		if (state == PlatformState.COUNTDOWN) {
			triggerTimer -= Time.deltaTime;
			// Movement starts on the frame the timer goes below zero; RequireReceiver makes Unity
			// log an error if a linked object has no OnTrigger handler.
			if (triggerTimer < 0) {
				ChangeState(PlatformState.TRIGGERED);

				for (int i = 0; i < triggers.Length; i++) {
					if (triggers[i] != null) {
						triggers[i].SendMessage("OnTrigger", null, SendMessageOptions.RequireReceiver);
					}
				}
			}
		}

		if (state == PlatformState.TRIGGERED) {
			// The last step can pass movingDistance: with a distance of 2, a speed of 1 and 0.05 s
			// frames, 1.98 becomes 2.03.
			if (movedDistance < movingDistance) {
				motionVec.y = _movingSpeed * Time.deltaTime;
				myTr.Translate(motionVec, Space.World);
				movedDistance += Mathf.Abs(motionVec.y);
			}

			if (movedDistance >= movingDistance) {
				if (shakeClip != null) {
					AlohaFSM.audioHub.PlayIfNearest(shakeClip, transform.position);
				}
				else {
					AlohaFSM.audioHub.PlayIfNearest(shakeClipId, transform.position);
				}


				if (loop) {
					ChangeState(PlatformState.LOOPING);
					// LOOPING accepts a new trigger, and the negated speed sends the platform back
					// the same distance.
					ResetMovement(_movingSpeed * -1);
				}
				else {
					ChangeState(PlatformState.STOPPED);
					adjustPlayerPositionOnce = true;
				}
			}
		}
	}

	void LateUpdate() {
		if (myBc.enabled) {
			if (myBc.bounds.Intersects(playerCc.bounds)) {
				if (state == PlatformState.TRIGGERED || adjustPlayerPositionOnce) {
					// With the top at 5 and a player half-height of 1, the player's center goes to
					// 6.0001 whether it was at 5.8 or 6.2; only y moves, since x and z of
					// motionVec stay zero.
					float platformTop = myBc.bounds.center.y + myBc.bounds.extents.y;
					float targetPlayerCenter = platformTop + playerCc.bounds.extents.y + playerSkinWidth;

					motionVec.y = targetPlayerCenter - playerCc.bounds.center.y;
					playerTr.position += motionVec;

					adjustPlayerPositionOnce = false;
				}
			}
		}
	}

	void OnPause() {
		ChangeState(PlatformState.PAUSED);
	}

	void OnResume() {
		ChangeState(previousState);
	}

	private void ResetMovement(float speed) {
		movedDistance = 0;
		motionVec = Vector3.zero;
		adjustPlayerPositionOnce = false;
		shakeTimer = wobbleTimer = 0;
		oldShakeAmt = oldWobbleAmt = 0;
		_movingSpeed = speed;
	}

	void OnReset() {
		if (state != PlatformState.IDLE) {
			ChangeState(PlatformState.IDLE);
			
			myTr.position = idlePosition;
			myTr.localRotation = idleLocalRotation;
			ResetMovement(movingSpeed);
			
			// If the reset arrived while paused, the platform stays paused; the two ChangeState
			// calls leave previousState at IDLE, so OnResume then lands in IDLE.
			if (previousState == PlatformState.PAUSED) {
				ChangeState(PlatformState.PAUSED);
			}
		}
	}

	void OnTrigger() {
		if (state == PlatformState.IDLE || state == PlatformState.LOOPING) {
			// Only a trigger from rest saves the pose, so a looping platform still resets to where
			// it first started.
			if (state == PlatformState.IDLE) {
				idlePosition = myTr.position;
				idleLocalRotation = myTr.localRotation;
			}

			ChangeState(PlatformState.COUNTDOWN);
			triggerTimer = activationDelay;
			if (shakeOnTrigger) {
				shakeTimer = AppSettings.PLATFORM_SHAKE_TIME;
			}
			if (wobbleOntrigger) {
				AlohaFSM.audioHub.Play(ClipId.FALLING_PLATFORM);
				wobbleTimer = AppSettings.PLATFORM_WOBBLE_TIME;
			}
		}
	}
	
	void OnPlayerHit() {
		OnTrigger();
	}

	void OnRespawnedHit() {
		OnTrigger();
	}

	void OnInvincibleHit() {
		OnTrigger();
	}

	void OnDestroy() {
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}

	void DoShake() {
		shakeTimer -= Time.deltaTime;

		float t = AppSettings.PLATFORM_SHAKE_TIME - shakeTimer;
		// Sin(10πt) gives five up-down cycles per second; adding only the change since the last
		// frame makes the offset follow the curve without piling up.
		float newShakeAmt = AppSettings.PLATFORM_SHAKE_AMT * Mathf.Sin(10 * Mathf.PI * t);

		Vector3 pos = myTr.position;
		pos.y += newShakeAmt - oldShakeAmt;
		myTr.position = pos;

		oldShakeAmt = newShakeAmt;
	}

	void DoWobble() {
		wobbleTimer -= Time.deltaTime;

		float t = AppSettings.PLATFORM_WOBBLE_TIME - wobbleTimer;

		float newWobbleAmt = AppSettings.PLATFORM_WOBBLE_AMT * Mathf.Sin(20 * Mathf.PI * t);

		myTr.RotateAround(Vector3.forward, newWobbleAmt - oldWobbleAmt);

		oldWobbleAmt = newWobbleAmt;
	}

	void ChangeState(PlatformState s) {
		previousState = state;
		state = s;
	}
}
