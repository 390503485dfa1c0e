/*
 * Moves a chasing crowd behind the player: each frame it follows the player's height while the
 * player has no vertical speed, and it is pulled forward whenever it falls more than offset
 * behind. Otherwise it advances by state at a speed scaled to the player's, with a looping sound
 * that grows louder as the gap closes. Outside code drives the states through onGameStart, start,
 * onPlayerDeath, turbo and stay, and in endless levels the allowed gap shrinks as the player
 * covers distance.
 */
using UnityEngine;

public class Crowd : Actor {
	
	private enum CrowdState {
		INTRO_MOVING,
		MOVING,
		DEAD,
		TURBO_MOVING,
		STAYING,
		PAUSED
	};
		
	private const float MIN_VOLUME = 0.05f;

	public float introInitialOffset;
	public float playInitialOffset;
	public float minOffset;
	public float minSpeed;
	public float maxSpeed;
	public float acceleration;
	public float accelerationTime;
	public float crowdZ;
	public float verticalSpeed;
	public float turboSpeed;

	public float minEndlessDistance;
	public float maxEndlessDistance;
	private float deltaEndlessDistance;

	private float offset;
	private float soundOffset;
	private float playerDistanceOffset;
	private float speed;
	private float backwardsTarget;
	private float onDeathTarget;
	private float colliderSize;
	private float colliderCenter;
	private CrowdState state;
	private CrowdState previousState;
	private bool isVisible;
	private bool achievementUnlocked;
	private AudioSource audioSource;
	private bool audioPaused;
	private Level endlessLevel;

	void Start () {
		state = CrowdState.INTRO_MOVING;
		// Half the box width; added to the center x it gives the crowd's front edge.
		colliderSize = ((BoxCollider)collider).size.x * 0.5f;
		colliderCenter = ((BoxCollider)collider).center.x;
		if (LevelFSM.currentLevel is EndlessLevelState) {
			endlessLevel = LevelFSM.level;
		} else {
			endlessLevel = null;
		}
		deltaEndlessDistance = maxEndlessDistance - minEndlessDistance;
		offset = playInitialOffset;
		// Volume bottoms out at MIN_VOLUME at half the starting gap.
		soundOffset = playInitialOffset * 0.5f;
		playerDistanceOffset = 0;
		audioSource = GetComponent<AudioSource>();
		audioSource.loop = true;
		audioSource.volume = 0;
		audioSource.clip = (AudioClip) Resources.Load("Common/Sounds/Effects/alh_s_enemygang");
		audioSource.Play();
		achievementUnlocked = false;
	}
	
	void Update () {
		float verticalDiff = LevelFSM.player.transform.position.y - transform.position.y;
		float verticalMovement;
		if (verticalDiff != 0 && LevelFSM.player.getVerticalSpeed() == 0) {
			float absDiff = Mathf.Abs(verticalDiff);
			// The step is capped at the remaining difference; a difference of -3 with
			// verticalSpeed 2 and deltaTime 0.5 moves it by -1.
			verticalMovement = Mathf.Min(verticalSpeed * Time.deltaTime, absDiff);
			verticalMovement *= verticalDiff / absDiff;
		} else {
			verticalMovement = 0;
		}
		if (endlessLevel != null) {
			// Lerp clamps t, so the gap stays playInitialOffset up to minEndlessDistance and
			// reaches minOffset at maxEndlessDistance, counted from playerDistanceOffset; with
			// bounds 100 and 300, a distance of 200 gives the midpoint.
			float t = (endlessLevel.GetPlayerDistance() - playerDistanceOffset - minEndlessDistance) / deltaEndlessDistance;
			offset = Mathf.Lerp(playInitialOffset, minOffset, t);
		}
		// When the gap exceeds offset the crowd snaps to exactly offset behind, and the state
		// logic, including volume and the death target check, is skipped this frame.
		if (LevelFSM.player.transform.position.x - transform.position.x > offset) {
			Vector3 pos = transform.position;
			pos.x = LevelFSM.player.transform.position.x - offset;
			transform.position = pos;
			transform.Translate(0, verticalMovement, 0);
		} else {
			switch (state) {
			case CrowdState.INTRO_MOVING:
				float speedFraction = LevelFSM.player.getSpeed() / LevelFSM.player.speed3;
				speed = Mathf.Lerp(minSpeed, maxSpeed, speedFraction);
				// Volume is 1 at zero distance and MIN_VOLUME at soundOffset or beyond; with
				// soundOffset 10, a gap of 5 gives 0.525.
				audioSource.volume = Mathf.Lerp(1, MIN_VOLUME, (AlohaFSM.gameCamera.transform.position.x - transform.position.x) / soundOffset);
				transform.Translate(speed * Time.deltaTime, verticalMovement, 0);
				break;
			case CrowdState.MOVING:
				if (!achievementUnlocked) {
					float crowdFrontX = transform.position.x + colliderCenter + colliderSize;
					Camera cam = Camera.mainCamera;
					float cameraLeftX = AlohaFSM.gameCamera.transform.position.x
						- cam.orthographicSize * cam.aspect;
					// The achievement needs the front edge to get more than one unit past the
					// camera's left edge and later fall behind it, and is granted at most once.
					if (!isVisible) {
						if (crowdFrontX - 1 > cameraLeftX) {
							isVisible = true;
						}
					} else if (crowdFrontX < cameraLeftX) {
						achievementUnlocked = true;
						AlohaFSM.gameState.UnlockAchievement(AchievementId.SO_LONG_BAD_GUYS);
					}
				}
				audioSource.volume = Mathf.Lerp(1, MIN_VOLUME, (LevelFSM.player.transform.position.x - transform.position.x) / soundOffset);
				speedFraction = LevelFSM.player.getSpeed() / LevelFSM.player.speed3;
				speed = Mathf.Lerp(minSpeed, maxSpeed, speedFraction);
				transform.Translate(speed * Time.deltaTime, verticalMovement, 0);
				break;
			case CrowdState.DEAD:
				transform.Translate(speed * Time.deltaTime, verticalMovement, 0);
				// Moves at maxSpeed until it passes the x where the player died, then stops.
				if (transform.position.x > onDeathTarget) {
					stay();
				}
				break;
			case CrowdState.TURBO_MOVING:
				// Unity clamps AudioSource.volume at 0, so this fades to silence at half a unit
				// per second.
				audioSource.volume -= 0.5f * Time.deltaTime;
				transform.Translate(speed * Time.deltaTime, 0, 0);
				break;
			case CrowdState.STAYING:
				audioSource.volume -= 0.5f * Time.deltaTime;
				break;
			}
		}
	}
	
	private void OnPause() {
		// Remembers whether the sound was playing so OnResume restarts it only in that case.
		audioPaused = audioSource.isPlaying;
		audioSource.Pause();
		ChangeState(CrowdState.PAUSED);
	}
	
	private void OnResume() {
		if (audioPaused) {
			audioSource.Play();
		}
		ChangeState(previousState);
	}

	public void stay() {
		ChangeState(CrowdState.STAYING);
	}
	
	public void start(bool setMaxDistance = false) {
		if (setMaxDistance) {
			Vector3 pos = transform.position;
			// Also restarts endless distance counting from the respawn point.
			pos.x = LevelFSM.player.getNextRespawnPointX() - playInitialOffset;
			transform.position = pos;
			playerDistanceOffset = LevelFSM.player.getNextRespawnPointX();
		} else if (LevelFSM.player.transform.position.x - transform.position.x < minOffset) {
			Vector3 pos = transform.position;
			pos.x = LevelFSM.player.getNextRespawnPointX() - minOffset;
			transform.position = pos;
		} else {
			Vector3 pos = transform.position;
			pos.x = LevelFSM.player.getNextRespawnPointX() - (LevelFSM.player.transform.position.x - transform.position.x);
			transform.position = pos;
		}
		isVisible = false;
		audioSource.Play();
		ChangeState(CrowdState.MOVING);
	}
	
	public void onGameStart() {
		isVisible = false;
		audioSource.volume = MIN_VOLUME;
		ChangeState(CrowdState.MOVING);
	}

	public void onPlayerDeath() {
		isVisible = false;
		speed = maxSpeed;
		onDeathTarget = LevelFSM.player.transform.position.x;
		audioSource.Stop();
		ChangeState(CrowdState.DEAD);
	}
	
	public void turbo() {
		speed = turboSpeed;
		isVisible = false;
		// Set directly, so previousState keeps its old value.
		state = CrowdState.TURBO_MOVING;
	}
	
	private void ChangeState(CrowdState s) {
		previousState = state;
		state = s;
	}
}
