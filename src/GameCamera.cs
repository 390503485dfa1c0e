/*
 * Positions an orthographic Unity camera for a side-scrolling level through modes that outside
 * calls set. ResetCameraForGame parks the camera. StartIntro plays an intro animation, StopIntro
 * follows the player rigidly, and StartGame switches to speed-dependent framing with zoom,
 * vertical ground tracking, screen shake and special-move zooms. Update does the per-frame
 * following, while LateUpdate applies the animation-driven intro and game-over pans. Every mode
 * that moves the camera writes that frame's displacement to LevelFSM.gameCameraMovement.
 * StartIntro must run before StartGame, onGameOver or onRespawn, because it caches the player,
 * camera and animation references they read.
 */
using UnityEngine;
using System;

public class GameCamera : MonoBehaviour 
{
	private enum GameCameraState
	{
		UNINITIALIZED,
		MENU,
		LOADING_LEVEL,
		LEVEL_INTRO,
		LEVEL_READY,
		LEVEL_END,
		INGAME,
		GAME_OVER
	}

	/// <summary>
	/// Tracks the player's vertical motion; it only selects how ComputeCameraBaseY moves baseY.
	/// </summary>
	private enum GameCameraVerticalState
	{
		GROUNDED,
		JUMPING,
		FALLING
	}

	/// <summary>
	/// Overrides normal INGAME framing. ATHLETE and ANNIE ease toward fixed zoom and offset
	/// targets. GAMEOVER freezes x and stops recomputing the vertical target. FALLING_DEATH zooms
	/// in and sinks the camera.
	/// </summary>
	private enum GameCameraSpecialMoveState
	{
		NONE,
		ATHLETE,
		ANNIE,
		GAMEOVER,
		FALLING_DEATH
	}

	/// <summary>
	/// Moved by SetBlockDestroyerOffset; it is enabled only by StopIntro and disabled by both reset
	/// methods.
	/// </summary>
	public Transform blockDestroyer;

	public float minOffset;
	public float maxOffset;
	public float minSize;
	public float maxSize;
	public float velocity;
	public float terrainSightOffset = 0.4f;
	public ShakeInfo shakeDamageInfo;
	public ShakeInfo shakeBoneheadInfo;
	public ShakeInfo shakeInvincibilityInfo;
	public ShakeInfo shakeEnemyHitInfo;
	public ShakeInfo shakeFridgeInfo;
	public float groundedOffset;
	public float groundedAdaptionSpeed;
	public float cameraFallingSpeed;
	public float topPositionLimit;
	public float bottomPositionLimit;
	public float fallingStartTime;
	public float cameraZ;
	public float athleteSpecialMoveZoom = 8f;
	public float athleteSpecialMoveOffset = 4f;
	public float athleteSpecialMoveZoomSpeed = 0.2f;
	public float annieSpecialMoveZoom = 3f;
	public float annieSpecialMoveOffset = 4f;
	public float annieSpecialMoveZoomSpeed = 0.2f;
	
	/// <summary>
	/// ResetCameraForGame sets these to the inspector minOffset/maxOffset, which are read as
	/// viewport fractions. StartGame converts them into world-space distances from the player, so
	/// StartGame must not run twice without a reset in between.
	/// </summary>
	private float _minOffset;
	private float _maxOffset;
	private Vector3 offset;
	/// <summary>
	/// Speed blend that starts at 0 at rest and follows the player's speed relative to
	/// player.speed3. It drives offset and zoom through Lerp, which clamps it to 0..1.
	/// </summary>
	private float t;
	private float targetSize;
	private float targetOffsetX;
	/// <summary>
	/// Horizontal anchor that closes 10% of its gap to the player's x on each INGAME frame.
	/// </summary>
	private float baseX;
	private AlohaPlayer player;
	private Transform playerTransform;
	private Transform cameraTransform;
	private Transform cameraYRefTransform;
	private Animation myAnimation;
	private Transform crowdTransform;
	
	
	private GameCameraState cameraState = GameCameraState.UNINITIALIZED;
	private GameCameraVerticalState cameraVerticalState = GameCameraVerticalState.GROUNDED;
	private GameCameraSpecialMoveState cameraSpecialMoveState = GameCameraSpecialMoveState.NONE;
	private Vector3 shakeOffset = Vector3.zero;
	private float shakeTimer = 0f;
	private bool isShaking = false;
	
	/// <summary>
	/// baseY is the height the camera eases toward and targetY is its goal inside
	/// ComputeCameraBaseY. previousBaseY records baseY when a jump or fall begins.
	/// </summary>
	private float previousBaseY;
	private float baseY;
	private float targetY;
	
	private float currentFallingStartTime;
	
	private ShakeInfo currentShakeInfo = null;	
	
	private bool paused;

	/// <summary>
	/// Blend factor read by LateUpdate during the intro: 0 keeps the camera on the player and 1 on
	/// the crowd. This class only ever writes it back to 0 on reset.
	/// </summary>
	[HideInInspector]
	public float introPosition;
	private bool startFadeIntro;
	
	/// <summary>
	/// Blend from gameOverStartX to gameOverEndX, read by LateUpdate while the game-over clip
	/// plays; this class never writes it.
	/// </summary>
	[HideInInspector]
	public float gameOverPosition;
	private float gameOverStartX;
	private float gameOverEndX;

	/// <summary>
	/// Places the destroyer at -|x| in local space, shifted left by its box half-width so its right
	/// face sits at that point. For example, x = 5 with extents.x = 1 gives local x = -6 and a
	/// right face at -5; the sign of the input makes no difference.
	/// </summary>
	public void SetBlockDestroyerOffset (float x)
	{
		x = -Mathf.Abs (x);
		Vector3 pos = Vector3.zero;
		pos.x = x - ((BoxCollider)blockDestroyer.collider).extents.x;
		blockDestroyer.localPosition = pos;
	}
	
	/// <summary>
	/// Enters LEVEL_INTRO and caches the player, crowd, camera transform and Animation used later.
	/// The fade-in is deferred to the first LateUpdate through startFadeIntro.
	/// </summary>
	public void StartIntro ()
	{
		cameraState = GameCameraState.LEVEL_INTRO;
		cameraTransform = GetComponent<Transform> ();
		playerTransform = LevelFSM.player.GetComponent<Transform> ();
		player = playerTransform.GetComponent<AlohaPlayer> ();
		crowdTransform = LevelFSM.crowd.GetComponent<Transform> ();
		startFadeIntro = true;
		
		myAnimation = base.animation;
		myAnimation.Play ("CameraIntro");
		
		LevelFSM.introAnimEnded = false;	
	}
	
	/// <summary>
	/// Cancels the intro clip and switches Update to rigid following; the destroyer is enabled
	/// here, not in StartGame.
	/// </summary>
	public void StopIntro ()
	{
		LevelFSM.introAnimEnded = false;
		base.animation.Stop ("CameraIntro");
		cameraState = GameCameraState.LEVEL_READY;
		blockDestroyer.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Must follow ResetCameraForGame and StartIntro, because it reads playerTransform and
	/// cameraTransform and treats _minOffset/_maxOffset as viewport fractions.
	/// </summary>
	public void StartGame ()
	{
		cameraState = GameCameraState.INGAME;
		cameraYRefTransform = LevelFSM.level.transform.FindChild ("CameraYRef").transform;
		
		offset.x = _minOffset;
		offset.y = 0f;
		offset.z = 0f;
		baseY = playerTransform.position.y;
		// Done before the conversions below because ViewportToWorldPoint depends on where the
		// camera currently is.
		Vector3 position = playerTransform.position + offset;
		position.z = cameraTransform.position.z;
		cameraTransform.position = position;
		
		baseX = playerTransform.position.x;
		
		// ViewportToWorldPoint gives the world x of that screen fraction, so the new _minOffset is
		// how far the player sits to the right of it at the current size (minSize after a reset).
		Vector3 borderPos = new Vector3(this._minOffset, 0f, 0f);
		Vector3 borderWorld = camera.ViewportToWorldPoint(borderPos);
		this._minOffset = playerTransform.position.x - borderWorld.x;
		
		// _maxOffset is measured at maxSize because a wider view maps the same fraction further
		// from the centre. The size then goes back to minSize for the start of play.
		camera.orthographicSize = maxSize;

		borderPos = new Vector3(this._maxOffset, 0f, 0f);
		borderWorld = camera.ViewportToWorldPoint(borderPos);
		this._maxOffset = playerTransform.position.x - borderWorld.x;
		
		camera.orthographicSize = minSize;

		shakeOffset = Vector3.zero;
		isShaking = false;
		// Gives the shake code a descriptor even before any shake call.
		currentShakeInfo = shakeDamageInfo;
		
		SetCameraVerticalState (GameCameraVerticalState.GROUNDED);
		paused = false;
	}
	
	void LateUpdate()
	{
		switch(cameraState)
		{
		// Blends between framing the player and framing the crowd, keeping the camera's own z.
		case GameCameraState.LEVEL_INTRO:
			Vector3 oldPos = cameraTransform.position;
			Vector3 pos = Vector3.Lerp (playerTransform.position + offset, crowdTransform.position + offset, introPosition);
			pos.z = oldPos.z;
			cameraTransform.position = pos;
			LevelFSM.gameCameraMovement = cameraTransform.position - oldPos;
			// On the first intro frame, starts the fade-in and reports zero movement, so the jump
			// from the parked position is not passed on as camera motion.
			if (startFadeIntro)
			{
				LevelFSM.fadeOutManager.startFadeIn (true, 0f);
				startFadeIntro = false;
				LevelFSM.gameCameraMovement = Vector3.zero;
			}
			// Tells LevelFSM once the intro clip is no longer playing.
			if (!myAnimation.IsPlaying ("CameraIntro"))
			{
				LevelFSM.introAnimEnded = true;
			}
			break;
		// Pans x from gameOverStartX to gameOverEndX (2.2 units) by gameOverPosition; y and z are
		// untouched.
		case GameCameraState.GAME_OVER:
			oldPos = cameraTransform.position;
			Vector3 newPos = oldPos;
			newPos.x = Mathf.Lerp (gameOverStartX, gameOverEndX, gameOverPosition);
			cameraTransform.position = newPos;
			LevelFSM.gameCameraMovement = cameraTransform.position - oldPos;
			if (!myAnimation.IsPlaying ("CameraGameOver"))
			{
				LevelFSM.gameOverAnimationEnded = true;
			}
			break;
		}
	}

	/// <summary>
	/// Once ForgeGuiRoot.guiLoaded is set, destroys the objects queued in both wrapper destroy
	/// lists just before this camera culls. It then clears the lists and the flag, so the work
	/// happens once per load; null entries are skipped.
	/// </summary>
	void OnPreCull()
	{
		if(ForgeGuiRoot.guiLoaded)
		{
			foreach(var it in IngameMenuSceneWrapper.destroyList)
			{
				if(it != null)
				{
					it.SetActive(false);
					UnityEngine.Object.Destroy(it);
				}
			}
			IngameMenuSceneWrapper.destroyList.Clear();
			foreach(var it in MenuSceneWrapper.destroyList)
			{
				if(it != null)
				{
					it.SetActive(false);
					UnityEngine.Object.Destroy(it);
				}
			}
			MenuSceneWrapper.destroyList.Clear();
			ForgeGuiRoot.guiLoaded = false;
		}
	}
	
	void Update() 
	{
		switch(cameraState)
		{
		case GameCameraState.MENU:
			break;
		// While loading, reports no camera motion.
		case GameCameraState.LOADING_LEVEL:
			LevelFSM.gameCameraMovement = Vector3.zero;
			break;
		case GameCameraState.LEVEL_INTRO:
			break;
		case GameCameraState.LEVEL_READY:
			// Rigid follow at player position plus the current offset, with no smoothing or zoom.
			Vector3 oldPos = cameraTransform.position;
			Vector3 pos = playerTransform.position + offset;
			pos.z = oldPos.z;
			cameraTransform.position = pos;
			LevelFSM.gameCameraMovement = cameraTransform.position - oldPos;
			break;
		case GameCameraState.INGAME:
			// While paused, Update reports zero movement and skips all tracking.
			if(paused)
			{
				LevelFSM.gameCameraMovement = Vector3.zero;
				return;
			}
			
			// Target speed blend: for example, speed 6 with speed3 8 gives 0.75. t moves toward it
			// by at most velocity * deltaTime per frame (about 0.033 for velocity 2 at 60 fps). It
			// is left unchanged once it is within one step.
			float currentT = Mathf.Abs (player.getSpeed ()) / player.speed3;
			float delta = currentT - t;
			float maxV = velocity * Time.deltaTime;
			if (Mathf.Abs (delta) > maxV)
			{
				if (delta > 0f) {
					t += maxV;
				} else {
					t -= maxV;
				}
			}
			
			switch (cameraSpecialMoveState)
			{
			case GameCameraSpecialMoveState.NONE:
				// In NONE the targets are recomputed every frame, so after endSpecialMove the
				// special-move targets are replaced and the camera eases back.
				targetOffsetX = Mathf.Lerp (_minOffset, _maxOffset, t);
			
				targetSize = Mathf.Lerp (minSize, maxSize, t);
			
				baseX += 0.1f * (playerTransform.position.x - baseX);
				// Offset and size close velocity times the gap each frame, a per-frame fraction
				// that is not scaled by deltaTime.
				offset.x += velocity * (targetOffsetX - offset.x);
			
				camera.orthographicSize += velocity * (targetSize - camera.orthographicSize);
				break;
			// The targets were fixed by startSpecialMoveAthlete; only the easing rate differs from
			// NONE.
			case GameCameraSpecialMoveState.ATHLETE:
				camera.orthographicSize += athleteSpecialMoveZoomSpeed*(targetSize - camera.orthographicSize);
			
				baseX += 0.1f * (playerTransform.position.x - baseX);
				offset.x += athleteSpecialMoveZoomSpeed*(targetOffsetX - offset.x);
				break;
			case GameCameraSpecialMoveState.ANNIE:
				camera.orthographicSize += annieSpecialMoveZoomSpeed*(targetSize - camera.orthographicSize);
			
				baseX += 0.1f * (playerTransform.position.x - baseX);
				offset.x += annieSpecialMoveZoomSpeed*(targetOffsetX - offset.x);
				break;
			case GameCameraSpecialMoveState.GAMEOVER:
				break;
			case GameCameraSpecialMoveState.FALLING_DEATH:
				// Zooms in at 0.5 size units per second, never below minSize, and lowers baseY at
				// the same rate. x is left where it was.
				camera.orthographicSize -= (Time.deltaTime*0.5f);
				camera.orthographicSize = Mathf.Clamp(camera.orthographicSize, minSize, maxSize);
				this.baseY -= (Time.deltaTime*0.5f);
				break;
			}
			
			// In GAMEOVER the vertical state and baseY are kept as they are.
			if (cameraSpecialMoveState != GameCameraSpecialMoveState.GAMEOVER)
			{
				CheckCameraState();
				ComputeCameraBaseY();
			}
			
			// The shake decays linearly from full magnitude to zero over shakeTime while
			// oscillating as a sine; for example, shakeTime 0.5 at shakeTimer 0.25 gives half
			// magnitude. Once the ratio reaches 1, Lerp returns zero, so the offsets computed on
			// that last frame are zero.
			if (isShaking)
			{
				shakeTimer += Time.deltaTime;
				float shaker = shakeTimer / currentShakeInfo.shakeTime;
				if (shaker >= 1f)
				{
					shakeOffset = Vector3.zero;
					isShaking = false;
				}
				
				shakeOffset.x = Mathf.Lerp (currentShakeInfo.horizontalShakeMagnitude, 0f, shaker) * Mathf.Sin (shakeTimer * currentShakeInfo.horizontalShakeFrequency);
				shakeOffset.y = Mathf.Lerp (currentShakeInfo.verticalShakeMagnitude, 0f, shaker) * Mathf.Sin (shakeTimer * currentShakeInfo.verticalShakeFrequency);
			}
			
			Vector3 currentPos = cameraTransform.position;
			Vector3 newPos = currentPos;
			if (cameraSpecialMoveState != GameCameraSpecialMoveState.GAMEOVER && cameraSpecialMoveState != GameCameraSpecialMoveState.FALLING_DEATH)
			{
				// Camera x is baseX plus offset plus shake, but never to the left of the player.
				newPos.x = baseX + offset.x + shakeOffset.x; 
				if (newPos.x < playerTransform.position.x)
				{
					newPos.x = playerTransform.position.x;
				}
			}
			// While shaking, y snaps to baseY so the vertical shake is not damped; otherwise y
			// closes 40% of the gap each frame.
			if (isShaking)
			{
				newPos.y = baseY + shakeOffset.y;
			}
			else
			{
				newPos.y = Mathf.Lerp (cameraTransform.position.y, baseY + shakeOffset.y, 0.4f);
			}
			cameraTransform.position = newPos;
			
			// Reports this frame's total displacement, shake included.
			LevelFSM.gameCameraMovement = cameraTransform.position - currentPos;
			break;
		// After the level ends, the camera no longer follows x but still tracks y and shakes.
		case GameCameraState.LEVEL_END:
			CheckCameraState();
			ComputeCameraBaseY();
			
			if (isShaking)
			{
				shakeTimer += Time.deltaTime;
				float shaker = shakeTimer / currentShakeInfo.shakeTime;
				if (shaker >= 1f)
				{
					shakeOffset = Vector3.zero;
					isShaking = false;
				}
				
				shakeOffset.x = Mathf.Lerp (currentShakeInfo.horizontalShakeMagnitude, 0f, shaker) * Mathf.Sin (shakeTimer * currentShakeInfo.horizontalShakeFrequency);
				shakeOffset.y = Mathf.Lerp (currentShakeInfo.verticalShakeMagnitude, 0f, shaker) * Mathf.Sin (shakeTimer * currentShakeInfo.verticalShakeFrequency);
			}
			
			Vector3 prevPos = cameraTransform.position;
			Vector3 newPosition = prevPos;
			// Horizontal shake is added to the current x each frame rather than to a fixed anchor.
			newPosition.x += shakeOffset.x;
			newPosition.y = baseY + shakeOffset.y;
			cameraTransform.position = newPosition;
			LevelFSM.gameCameraMovement = cameraTransform.position - prevPos;
			break;
		case GameCameraState.GAME_OVER:
			break;
		}
	}
	
	/// <summary>
	/// Enters MENU, in which Update and LateUpdate leave the camera alone.
	/// </summary>
	public void ResetCameraForMenu ()
	{
		cameraState = GameCameraState.MENU;
		blockDestroyer.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears per-level state, parks the camera at (10000, 10000, cameraZ) and enters
	/// LOADING_LEVEL. Cached references are nulled, so StartIntro must run before any mode that
	/// reads them.
	/// </summary>
	public void ResetCameraForGame()
	{
		_minOffset = minOffset;
		_maxOffset = maxOffset;
		offset = Vector3.zero;
		t = 0f;
		targetSize = 0f;
		targetOffsetX = 0f;
		
		player = null;
		playerTransform = null;
		cameraTransform = null;
		cameraYRefTransform = null;
		myAnimation = null;
		crowdTransform = null;
		
		shakeOffset = Vector3.zero;
		shakeTimer = 0f;
		isShaking = false;
		
		previousBaseY = 0f;
		baseY = 0f;
		targetY = 0f;
		
		currentFallingStartTime = 0;
		
		currentShakeInfo = null;
		
		paused = false;
		
		introPosition = 0f;
		startFadeIntro = false;

		transform.position = new Vector3(10000, 10000, cameraZ);
		blockDestroyer.gameObject.SetActive(false);
		cameraState = GameCameraState.LOADING_LEVEL;
		cameraVerticalState = GameCameraVerticalState.GROUNDED;
		cameraSpecialMoveState = GameCameraSpecialMoveState.NONE;
		camera.orthographicSize = minSize;
	}
	
	/// <summary>
	/// Starts or restarts a shake from time zero with the descriptor for id; an id not listed keeps
	/// the previous descriptor.
	/// </summary>
	public void shake (ShakeInfoId id)
	{
		isShaking = true;
		shakeTimer = 0f;
		switch (id)
		{
		case ShakeInfoId.DAMAGE:
			currentShakeInfo = shakeDamageInfo;
			break;
		case ShakeInfoId.BONEHEAD_SPECIAL_MOVE:
			currentShakeInfo = shakeBoneheadInfo;
			break;
		case ShakeInfoId.INVINCIBILITY:
			currentShakeInfo = shakeInvincibilityInfo;
			break;
		case ShakeInfoId.ENEMY_HIT:
			currentShakeInfo = shakeEnemyHitInfo;
			break;
		case ShakeInfoId.FRIDGE:
			currentShakeInfo = shakeFridgeInfo;
			break;
		}
	}
	
	/// <summary>
	/// Sets fixed world-space zoom and offset targets that the ATHLETE branch of Update eases
	/// toward; endSpecialMove returns to speed-based targets.
	/// </summary>
	public void startSpecialMoveAthlete ()
	{
		cameraSpecialMoveState = GameCameraSpecialMoveState.ATHLETE;
		targetSize = athleteSpecialMoveZoom;
		targetOffsetX = athleteSpecialMoveOffset;
	}
	
	public void startSpecialMoveAnnie ()
	{
		cameraSpecialMoveState = GameCameraSpecialMoveState.ANNIE;
		targetSize = annieSpecialMoveZoom;
		targetOffsetX = annieSpecialMoveOffset;
	}
	
	/// <summary>
	/// Snaps zoom to minSize and clears horizontal offset and shake. With GAMEOVER active, Update
	/// then leaves x alone.
	/// </summary>
	public void startGameOver ()
	{
		cameraSpecialMoveState = GameCameraSpecialMoveState.GAMEOVER;
		camera.orthographicSize = minSize;
		isShaking = false;
		offset.x = shakeOffset.x = 0f;
	}
	
	public void startFallingDeath()
	{
		cameraSpecialMoveState = GameCameraSpecialMoveState.FALLING_DEATH;
	}
	
	/// <summary>
	/// Resets baseX to the player's x, so the camera does not pan over from its pre-respawn anchor.
	/// </summary>
	public void onRespawn ()
	{
		if (cameraState == GameCameraState.GAME_OVER)
		{
			cameraState = GameCameraState.INGAME;
		}
		
		cameraSpecialMoveState = GameCameraSpecialMoveState.NONE;
		baseX = playerTransform.position.x;
	}
	
	public void resetXPosition()
	{
		baseX = playerTransform.position.x;
	}
	
	public void endSpecialMove()
	{
		cameraSpecialMoveState = GameCameraSpecialMoveState.NONE;
	}
	
	/// <summary>
	/// Advances the vertical state from the player's grounded checks and vertical speed, where zero
	/// vertical speed counts as jumping. Leaving GROUNDED tests IsControllerGrounded, while
	/// returning to it tests IsGrounded.
	/// </summary>
	protected void CheckCameraState()
	{
		switch(cameraVerticalState)
		{
		case GameCameraVerticalState.GROUNDED:
	        if(!player.IsControllerGrounded())
	        {
	           	if (player.getVerticalSpeed() >= 0f)
				{
	        		SetCameraVerticalState(GameCameraVerticalState.JUMPING);
				}
				else
				{
	        		SetCameraVerticalState(GameCameraVerticalState.FALLING);
				}
	        }
			break;
		case GameCameraVerticalState.JUMPING:
			if(player.IsGrounded())
			{
				SetCameraVerticalState(GameCameraVerticalState.GROUNDED);
			}
			else if(player.getVerticalSpeed() < 0f)
			{
				SetCameraVerticalState(GameCameraVerticalState.FALLING);
			}
			break;
		case GameCameraVerticalState.FALLING:
			if(player.IsGrounded())
			{
				SetCameraVerticalState(GameCameraVerticalState.GROUNDED);
			}
			else if(player.getVerticalSpeed() >= 0f)
			{
				SetCameraVerticalState(GameCameraVerticalState.JUMPING);
			}
			break;
		}
	}
	
	/// <summary>
	/// Entering FALLING restarts the fall ramp just above zero and starts targetY at the current
	/// baseY, so the descent in ComputeCameraBaseY begins where the camera already is.
	/// </summary>
	private void SetCameraVerticalState(GameCameraVerticalState newState)
	{
		switch(newState)
		{
		case GameCameraVerticalState.GROUNDED:
			break;
		case GameCameraVerticalState.JUMPING:
			previousBaseY = baseY;
			break;
		case GameCameraVerticalState.FALLING:
			currentFallingStartTime = 0.0001f;
			previousBaseY = baseY;
			targetY = previousBaseY;
			break;
		}
	
		cameraVerticalState = newState;
	}
	
	/// <summary>
	/// Casts down from the player against CameraLayer, falling back to WalkableLayer if that hits
	/// nothing. Hit heights are sorted highest first, so hitHeights[0] is the surface nearest below
	/// the player.
	/// </summary>
	protected void ComputeCameraBaseY()
	{
		RaycastHit[] raycast;
		
		int layermask = 1 << LayerMask.NameToLayer("CameraLayer");
		raycast = Physics.RaycastAll(playerTransform.position, Vector3.down, float.PositiveInfinity, layermask);
		
		if(raycast.Length == 0)
		{
			layermask = 1 << LayerMask.NameToLayer("WalkableLayer");
			raycast = Physics.RaycastAll(playerTransform.position, Vector3.down, float.PositiveInfinity, layermask);
		}
		
		float[] hitHeights = null;
		bool gotRaycast = false;
		bool secondSurfaceDetected = false;
		
		if(raycast.Length > 0)
		{	
			gotRaycast = true;
			
			hitHeights = new float[raycast.Length];
			for(int i=0; i<raycast.Length; i++)
			{
				hitHeights[i] = raycast[i].point.y;
			}
			Array.Sort(hitHeights);
			Array.Reverse(hitHeights);
			if (raycast.Length > 1)
			{
				secondSurfaceDetected = true;
			}
		}
		
		switch(cameraVerticalState)
		{
		case GameCameraVerticalState.GROUNDED:
			{
				// orthographicSize is half the view height, so each check below compares a
				// distance from the camera centre against it.
				targetY = playerTransform.position.y + groundedOffset;
				
				float cameraSize = gameObject.GetComponent<Camera>().orthographicSize;
				// With one surface, the target is lowered just enough to keep that surface
				// terrainSightOffset inside the bottom edge. For example, targetY 10, ground at 2,
				// offset 0.4 and size 5 give distance 8.4, which exceeds 5 by 3.4. targetY becomes
				// 6.6 and the view bottom 1.6.
				if(gotRaycast && !secondSurfaceDetected)
				{
					float distance = targetY - hitHeights[0] + terrainSightOffset;
					if(distance > cameraSize)
					{
						float fallingFactor = distance - cameraSize;
						targetY -= fallingFactor;
					}
				}
				else if(secondSurfaceDetected)
				{
					// With two or more surfaces, the second-highest is brought into view first,
					// then the target is raised back if that pushed the highest one past the top
					// edge. For example, targetY 10, hits 9 and 0, size 5: targetY drops to 4.6,
					// the top check gives -4.8, and since that is not below -5 there is no raise.
					float distance1 = targetY - hitHeights[1] + terrainSightOffset;
					if(distance1 > cameraSize)
					{
						float fallingFactor = distance1 - cameraSize;
						targetY -= fallingFactor;
						
						float distance0 = targetY - hitHeights[0] - terrainSightOffset;
						if(distance0 < -cameraSize)
						{
							float risingFactor = -cameraSize - distance0;
							targetY += risingFactor;
						}
					}
				}
				
				// baseY closes groundedAdaptionSpeed of the gap each frame.
				baseY += groundedAdaptionSpeed*(targetY - baseY);
			}
			break;
		// During a jump, baseY is frozen and also skips the clamp below.
		case GameCameraVerticalState.JUMPING:
			break;
		case GameCameraVerticalState.FALLING:
			// The camera descends only while a surface below is out of view; targetY persists
			// between frames here. Speed ramps linearly to cameraFallingSpeed over
			// fallingStartTime seconds, so fallingStartTime 0.5 gives half speed after 0.25 s, and
			// baseY snaps to the moving target.
			if(gotRaycast)
			{
				float cameraSize = gameObject.GetComponent<Camera>().orthographicSize;
				float distance0 = targetY - hitHeights[0] + terrainSightOffset;
				float distance1 = 0;
				if(secondSurfaceDetected)
				{
					distance1 = targetY - hitHeights[1] + terrainSightOffset;	
				}
				if(distance0 > cameraSize 
					|| (secondSurfaceDetected && distance1 > cameraSize) )
				{
					currentFallingStartTime += Time.deltaTime;
					float fallingFactor = currentFallingStartTime / this.fallingStartTime;
					fallingFactor = Mathf.Clamp (fallingFactor, 0, 1f);
					targetY -= fallingFactor * cameraFallingSpeed*Time.deltaTime;
					baseY = targetY;
				}
			}
			break;
		}

		// Keeps baseY between CameraYRef plus bottomPositionLimit and CameraYRef plus
		// topPositionLimit; StartGame must have found CameraYRef.
		if (cameraVerticalState != GameCameraVerticalState.JUMPING)
		{
			baseY = Mathf.Clamp(baseY, cameraYRefTransform.position.y + bottomPositionLimit, cameraYRefTransform.position.y + topPositionLimit);
		}
	}
	
	/// <summary>
	/// Pausing takes effect only in INGAME.
	/// </summary>
	public void OnPause()
	{
		if(cameraState == GameCameraState.INGAME)
		{
			paused = true;	
		}
	}
	
	/// <summary>
	/// Also accepted in GAME_OVER, so a pause begun in INGAME can be cleared before onRespawn
	/// returns to INGAME.
	/// </summary>
	public void OnResume()
	{
		if(cameraState == GameCameraState.INGAME || cameraState == GameCameraState.GAME_OVER)
		{
			paused = false;	
		}
	}
	
	public void onLevelEnd()
	{
		cameraState = GameCameraState.LEVEL_END;
	}
	
	/// <summary>
	/// Starts the game-over pan from the current x to 2.2 units right, resets LevelFSM's end flag
	/// and hands movement to LateUpdate. It needs the Animation cached by StartIntro.
	/// </summary>
	public void onGameOver()
	{
		gameOverStartX = cameraTransform.position.x;
		gameOverEndX = gameOverStartX + 2.2f;
		LevelFSM.gameOverAnimationEnded = false;
		myAnimation.Play ("CameraGameOver");
		cameraState = GameCameraState.GAME_OVER;
	}
	
	/// <summary>
	/// Once CameraYRef is known, draws the vertical clamp limits in red and the camera's centre
	/// height in white, each 200 units wide.
	/// </summary>
	protected void OnDrawGizmos()
	{
		if (cameraYRefTransform != null)
		{
			Gizmos.color = Color.red;
			Vector3 start = new Vector3 (transform.position.x - 100, cameraYRefTransform.position.y + topPositionLimit, 0f);
			Vector3 end = new Vector3 (transform.position.x + 100,  cameraYRefTransform.position.y + topPositionLimit, 0f);
			Gizmos.DrawLine(start, end);
			
			Gizmos.color = Color.red;
			Vector3 startBottom = new Vector3 (transform.position.x - 100, cameraYRefTransform.position.y + bottomPositionLimit, 0f);
			Vector3 endBottom = new Vector3 (transform.position.x + 100,  cameraYRefTransform.position.y + bottomPositionLimit, 0f);
			Gizmos.DrawLine(startBottom, endBottom);
			
			Gizmos.color = Color.white;
			Vector3 startCenter = new Vector3 (transform.position.x - 100, transform.position.y, 0f);
			Vector3 endCenter = new Vector3 (transform.position.x + 100,  transform.position.y, 0f);
			Gizmos.DrawLine(startCenter, endCenter);
		}
	}
}
