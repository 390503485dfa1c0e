/*
 * Moves an object along a chain of locator transforms at constant speed once the player touches it
 * or a linked object notifies it, shaking or wobbling its first child on the way. Each behaviour
 * lives in a nested state object; messages are forwarded to the current state, and a non-null
 * result becomes the next state. _locators and _distances are working copies that a loop reverses,
 * while locators and distances keep the authored order for resets.
 */
using UnityEngine;

public class MovingTrigger : ActorFSM {
	
	public bool shakeOnTrigger;
	public bool wobbleOntrigger;
	public bool loop;
	public float linearSpeed;
	public float movingDelay;
	public GameObject[] triggers;
	public Transform[] locators;

	private ClipId startClipId;
	public AudioClip startClip;
	public bool playSfxOnStart = true;
	public AudioClip endClip;
	public bool playSfxOnEnd = true;
	
	// STATES

	private ActorState IDLE;
	private ActorState COUNTDOWN;
	private ActorState MOVING;
	private ActorState STOPPED;
	private ActorState PAUSED;

	// CACHE

	Transform myTransform;
	Transform myChildTr;

	// STATE VARIABLES
	bool notifyTriggers;
	/// <summary>
	/// distances[i] is the length of the segment from locator i-1 to i; entry 0 is a placeholder of
	/// 0, so at least one locator is required.
	/// </summary>
	float[] distances;
	float shakeTimer;
	float wobbleTimer;
	float oldShakeAmt;
	float oldWobbleAmt;
	
	// RESET VARIABLES
	Transform[] _locators;
	float[] _distances;
	Vector3 initialChildPosition;
	Quaternion initialChildRotation;

	// MONOBEHAVIOUR METHODS

	void Start () {
		id = ActorId.MOVING_TRIGGER;
		IDLE = new IdleState(this);
		MOVING = new MovingState(this);
		COUNTDOWN = new CountdownState(this);
		STOPPED = new StoppedState(this);
		PAUSED = new PausedState(this);

		distances = new float [locators.Length];
		distances[0] = 0;
		for (int i = 1; i < distances.Length; i++) {
			distances[i] = Vector3.Distance(locators[i].position, locators[i-1].position);
		}

		_locators = new Transform[locators.Length];
		for (int i = 0; i < _locators.Length; i++) {
			_locators[i] = locators[i];
		}

		_distances = new float [distances.Length];
		for (int i = 0; i < _distances.Length; i++) {
			_distances[i] = distances[i];
		}

		LevelFSM.resetOnRespawnList.Add(gameObject);

		myTransform = transform;
		// Shake and wobble move only this child, leaving the path pose on the parent alone.
		myChildTr = myTransform.GetChild(0);
		myTransform.position = _locators[0].position;
		myTransform.rotation = _locators[0].rotation;
		// The child's pose right after snapping to the first locator is what onReset restores.
		initialChildPosition = myChildTr.position;
		initialChildRotation = myChildTr.rotation;

		startClipId = ClipId.STONE_PLATFORM_SHAKING;

		initialTransition(IDLE);
	}

	// HANDLE INPUT METHODS

	void OnReset() {
		// Assumes every state is a MovingTriggerState; a null result means staying in the current
		// state.
		ActorState nextState = ((MovingTriggerState)currentState).onReset();
		if (nextState != null) {
			stateTransition(nextState);
		}
	}

	void TriggerNotify() {
		ActorState nextState = ((MovingTriggerState)currentState).onTriggerNotify();
		if (nextState != null) {
			stateTransition(nextState);
		}
	}

	// OTHER METHODS

	void DoNotifyTriggers() {
		LevelFSM.player.updateTriggerPlatformCounter();
		
		for (int i = 0; i < triggers.Length; i++) {
			if (triggers[i] != null) {
				triggers[i].SendMessage("TriggerNotify", SendMessageOptions.RequireReceiver);
			}
		}
	}

	void OnDestroy() {
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}

	void DoShake() {
		shakeTimer -= Time.deltaTime;
		
		float t = AppSettings.PLATFORM_SHAKE_TIME - shakeTimer;
		float newShakeAmt = AppSettings.PLATFORM_SHAKE_AMT * Mathf.Sin(10 * Mathf.PI * t);
		
		Vector3 pos = myChildTr.position;
		pos.y += newShakeAmt - oldShakeAmt;
		myChildTr.position = pos;
		
		oldShakeAmt = newShakeAmt;
	}
	
	void DoWobble() {
		wobbleTimer -= Time.deltaTime;
		
		float t = AppSettings.PLATFORM_WOBBLE_TIME - wobbleTimer;
		float newWobbleAmt = AppSettings.PLATFORM_WOBBLE_AMT * Mathf.Sin(20 * Mathf.PI * t);
		
		myChildTr.RotateAround(Vector3.forward, newWobbleAmt - oldWobbleAmt);
		
		oldWobbleAmt = newWobbleAmt;
	}

	// STATE CLASSES

	private abstract class MovingTriggerState: ActorState {
		protected MovingTrigger _owner;
		public MovingTriggerState(MovingTrigger owner): base() {
			_owner = owner;
		}
		public override ActorState onUpdate () {
			// Shake and wobble freeze while paused and keep running in every other state,
			// including countdown and movement.
			if (this != _owner.PAUSED) {
				if (_owner.shakeTimer > 0) {
					_owner.DoShake();
				}
				if (_owner.wobbleTimer > 0) {
					_owner.DoWobble();
				}
			}
			return null;
		}
		public override ActorState onPause() {
			if (this != _owner.PAUSED) {
				return _owner.PAUSED;
			}
			return null;
		}
		public override ActorState onTriggerEnter(Collider other) {
			// Paused ignores player contact; the flag lets the linked objects be notified only
			// once until IdleState re-arms it.
			if (!(this is PausedState) && other.tag == "Player" && _owner.notifyTriggers) {
				_owner.notifyTriggers = false;
				_owner.DoNotifyTriggers();
			}
			return null;
		}
		public virtual ActorState onTriggerNotify() {
			return null;
		}
		public virtual ActorState onReset() {
			// A reset while paused is ignored. Copying back the authored arrays undoes any
			// reversal a loop made.
			if (this != _owner.PAUSED) {
				for (int i = 0; i < _owner._locators.Length; i++) {
					_owner._locators[i] = _owner.locators[i];
				}
				
				for (int i = 0; i < _owner._distances.Length; i++) {
					_owner._distances[i] = _owner.distances[i];
				}
				
				_owner.myTransform.position = _owner._locators[0].position;
				_owner.myTransform.rotation = _owner._locators[0].rotation;
				_owner.myChildTr.position = _owner.initialChildPosition;
				_owner.myChildTr.rotation = _owner.initialChildRotation;
				
				return _owner.IDLE;
			}
			return null;
		}
	}

	private class IdleState: MovingTriggerState {
		public IdleState(MovingTrigger owner): base(owner) {}
		public override void onEntry() {
			base.onEntry();
			// Coming back from pause keeps the shake and notify state; any other entry re-arms
			// notification and clears the shake.
			if (_owner.GetPreviousState() != _owner.PAUSED) {
				_owner.notifyTriggers = true;
				
				_owner.shakeTimer = _owner.wobbleTimer = 0;
				_owner.oldShakeAmt = _owner.oldWobbleAmt = 0;
			}
		}
		public override ActorState onTriggerNotify() {
			base.onTriggerNotify();
			if (_owner.shakeOnTrigger) {
				if (_owner.playSfxOnStart) {
					if (_owner.startClip != null) {
						AlohaFSM.audioHub.Play(_owner.startClip);
					}
					else {
						AlohaFSM.audioHub.Play(_owner.startClipId);
					}
				}

				_owner.shakeTimer = AppSettings.PLATFORM_SHAKE_TIME;
			}
			
			if (_owner.wobbleOntrigger) {
				AlohaFSM.audioHub.Play(ClipId.FALLING_PLATFORM);
				_owner.wobbleTimer = AppSettings.PLATFORM_WOBBLE_TIME;
			}
			return _owner.COUNTDOWN;
		}
		public override ActorState onTriggerEnter(Collider other) {
			// The base call notifies linked objects first, and then the player's touch starts this
			// object too.
			base.onTriggerEnter(other);
			if (other.tag == "Player") {
				return onTriggerNotify();
			}
			return null;
		}
	}

	private class CountdownState: MovingTriggerState {
		private float countdownTimer;
		public CountdownState(MovingTrigger owner): base(owner) {}
		public override void onEntry() {
			// Resuming from pause keeps the remaining time; any other entry restarts it from
			// movingDelay.
			if (_owner.GetPreviousState() != _owner.PAUSED) {
				countdownTimer = _owner.movingDelay;
			}
		}
		public override ActorState onUpdate() {
			base.onUpdate(); //to continue shaking during countdown
			countdownTimer -= Time.deltaTime;
			if (countdownTimer <= 0) {
				return _owner.MOVING;
			}
			return null;
		}
	}

	private class MovingState: MovingTriggerState {
		private int locatorIndex;
		private float lerpFactor;
		public MovingState(MovingTrigger owner): base(owner) {}
		public override void onEntry() {
			if (_owner.GetPreviousState() != _owner.PAUSED) {
				locatorIndex = 1;
				lerpFactor = 0;
			}
		}
		public override ActorState onUpdate() {
			base.onUpdate(); //to continue shaking while moving
			if (locatorIndex < _owner._locators.Length) {
				// Progress per frame is the distance covered over the segment length, so the speed
				// is constant: a speed of 2, a 0.1 s frame and a 4-unit segment add 0.05.
				lerpFactor += _owner.linearSpeed * Time.deltaTime / _owner._distances[locatorIndex];
			}
			if (locatorIndex < _owner._locators.Length) {
				_owner.myTransform.position = Vector3.Lerp(_owner._locators[locatorIndex-1].position, _owner._locators[locatorIndex].position, lerpFactor);
				_owner.myTransform.rotation = Quaternion.Slerp(_owner._locators[locatorIndex-1].rotation, _owner._locators[locatorIndex].rotation, lerpFactor);
				// Lerp and Slerp clamp to 1, so an overshooting frame lands on the locator;
				// subtracting 1 carries the excess, such as 1.2 becoming 0.2, into the next
				// segment.
				if (lerpFactor >= 1) {
					locatorIndex++;
					lerpFactor--;
				}
			}
			if (locatorIndex == _owner._locators.Length) {
				if (_owner.playSfxOnEnd) {
					if (_owner.endClip != null) {
						AlohaFSM.audioHub.Play(_owner.endClip);
					}
					else {
						AlohaFSM.audioHub.Play(_owner.startClipId);
					}
				}

				if (_owner.loop) {
					System.Array.Reverse(_owner._locators);
					// Entry 0 stays in place: for A, B, C with [0, AB, BC], the reversal yields C,
					// B, A with [0, BC, AB], so _distances[i] still matches the segment ending at
					// locator i.
					System.Array.Reverse(_owner._distances, 1, _owner._distances.Length - 1);
					// Returning to IDLE lets the next trigger drive the object back along the
					// reversed path.
					return _owner.IDLE;
				}
				return _owner.STOPPED;
			}
			return null;
		}
	}

	/// <summary>
	/// Reached only without loop; it stays here until a reset.
	/// </summary>
	private class StoppedState: MovingTriggerState {
		public StoppedState(MovingTrigger owner): base(owner) {}
	}

	private class PausedState: MovingTriggerState {
		public PausedState(MovingTrigger owner): base(owner) {}
		public override ActorState onResume() {
			// Returns to whichever state was active before the pause; the onEntry checks for a
			// PAUSED previous state keep that state's timers and progress.
			return _owner.GetPreviousState();
		}
	}
}
