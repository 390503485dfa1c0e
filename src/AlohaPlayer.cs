using UnityEngine;

/// <summary>
/// Player's FSM.
/// </summary>
public class AlohaPlayer : ActorFSM
{
	/// <summary>
	/// Base state of the player.
	/// </summary>
	private class PlayerState : ActorState
	{
		protected AlohaPlayer player;

		/// <summary>
		/// Sets the owner of the state (the state machine).
		/// </summary>
		/// <param name="_player">_player.</param>
		public virtual void setOwner(AlohaPlayer _player)
		{
			player = _player;
		}

		/// <summary>
		/// Base actor collision event.
		/// </summary>
		/// <returns>The actor collision.</returns>
		/// <param name="actor">Actor.</param>
		/// <param name="hit">Hit.</param>
		protected virtual ActorState onActorCollision(Actor actor, ControllerColliderHit hit)
		{
			// Only one damaging or stomping collision is handled per controller Move;
			// actorCollided is cleared just before each Move, so repeated hits reported in the
			// same frame return null here.
			if (actor.id == ActorId.HIT_COLLISION || actor.id == ActorId.DAMAGE_COLLISION) {
				if (player.actorCollided) {
					return null;
				}
				//Pervent multiple collision messages in a single frame.
				else {
					player.actorCollided = true;
				}
			}

			// Every actor except stompable enemies is told how the player touched it, and the
			// message picked depends on state: respawn blinking first, then invincibility, then a
			// normal hit.
			if (actor.id != ActorId.HIT_COLLISION) {
				if (player.isRespawn) {
					hit.gameObject.SendMessage ("OnRespawnedHit", SendMessageOptions.DontRequireReceiver);
				} else if (player.isInvincible) {
					hit.gameObject.SendMessage ("OnInvincibleHit", SendMessageOptions.DontRequireReceiver);
				} else {
					hit.gameObject.SendMessage ("OnPlayerHit", SendMessageOptions.DontRequireReceiver);
				}
			}

			switch (actor.id)
			{
			case ActorId.DAMAGE_COLLISION:
				// During respawn blinking or invincibility, damage collisions cost no heart and
				// cause no state change.
				if (!player.isRespawn && !player.isInvincible) {
					player.isRespawn = true;
					player.numHearts -= 1;
					LevelFSM.ingameGuiState.updateHearts (-1);
					// Losing the last heart goes straight to CROWD_DEATH without passing through
					// DAMAGE; for example, with 1 heart left a hit brings the count to 0 and the
					// player dies.
					if (player.numHearts > 0) {
						player.velocity.x = player.damageVelocity.x;
						player.velocity.y = player.damageVelocity.y;
						return DAMAGE;
					}
					else {
						return CROWD_DEATH;
					}
				}
				break;

			case ActorId.WALL_COLLISION:
				player.velocity.x = player.damageVelocity.x;
				player.velocity.y = player.damageVelocity.y;
				return DAMAGE;

			case ActorId.DEATH_COLLISION:
				// A heart is taken unless the player is still blinking from an earlier hit, so a
				// fall straight after damage does not count twice.
				if (!player.isRespawn) {
					player.numHearts--;
					LevelFSM.ingameGuiState.updateHearts (-1);
				}
				((DeathCollision)actor).collider.enabled = false;
				player.nextRespawnPoint = ((DeathCollision)actor).respawnPoint.position;
				return FALLING_DEATH;

			case ActorId.MOVING_PLATFORM:
				// The player lands only when moving into the surface (negative dot product) and
				// the surface is no steeper than 45 degrees; side contacts leave velocity
				// untouched.
				if (Vector3.Dot (player.velocity, hit.normal) < 0.0f &&
					Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
					player.velocity.y = 0.0f;
					if (!player.IsGrounded ()) {
						player.ground ();
						player.dust.Emit ();
						player.playAnimation (AnimationId.TOUCHING_GROUND, false);
						player.playSound (player.touchingGroundSfx, false);
						return RUNNING;
					}
				}
				break;

			case ActorId.DESERT_MOVING_PLATFORM:
				// Desert platforms also damage on side contact, and the push-back direction
				// follows the normal: a left-facing normal knocks the player back, a right-facing
				// one knocks the player forward.
				if (Vector3.Dot (player.velocity, hit.normal) < 0.0f) {
					if (Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
						player.velocity.y = 0.0f;
						if (!player.IsGrounded ()) {
							player.ground ();
							player.dust.Emit ();
							player.playAnimation (AnimationId.TOUCHING_GROUND, false);
							player.playSound (player.touchingGroundSfx, false);
							return RUNNING;
						}
					} else if (Vector3.Angle (Vector3.left, hit.normal) <= 45.0f) {
						player.velocity.x = player.damageVelocity.x;
						player.velocity.y = player.damageVelocity.y;
						return DAMAGE;
					} else if (Vector3.Angle (Vector3.right, hit.normal) <= 45.0f) {
						player.velocity.x = -player.damageVelocity.x;
						player.velocity.y = player.damageVelocity.y;
						return DAMAGE;
					} else if (Vector3.Angle (Vector3.down, hit.normal) <= 45.0f) {
						player.velocity.y = 0.0f;
					}
				}
				break;

			case ActorId.HIT_COLLISION:
				// A stomp needs a normal within 60 degrees of up, which is wider than the 45
				// degrees used for landing, so glancing hits from above still count as stomps.
				if (Vector3.Angle (hit.normal, Vector3.up) <= 60.0f) {
					hit.gameObject.SendMessage ("OnPlayerHit", SendMessageOptions.DontRequireReceiver);
					ActorHitCollision hitCollision = (ActorHitCollision)actor;
					//Hitting an enemy while downing could yield a fall from speed 1 to speed 0
					if (player.velocity.x < player.speed1) {
						player.velocity.x = player.speed1;
					}
					player.velocity.y = hitCollision.jumpOnHit;
					// combo toggles, so two stomps in a row without touching ground unlock the
					// achievement and reset the flag; RUNNING.onEntry clears it on landing.
					if (!player.combo) {
						player.combo = true;
					}
					else {
						AlohaFSM.gameState.UnlockAchievement (AchievementId.C_C_C_COMBO);
						player.combo = false;
					}
					return JUMPING;
				}
				else {
					if (player.isRespawn) {
						// Side hits on an enemy send the message to its parent, whereas stomps and
						// the generic message above go to the hit object itself.
						hit.transform.parent.SendMessage ("OnRespawnedHit", SendMessageOptions.DontRequireReceiver);
					} else if (!player.isInvincible) {
						hit.transform.parent.SendMessage ("OnPlayerStunned", SendMessageOptions.DontRequireReceiver);
					}

					if (!player.isRespawn && !player.isInvincible) {
						player.isRespawn = true;
						player.numHearts -= 1;
						LevelFSM.ingameGuiState.updateHearts (-1);
						if (player.numHearts > 0) {
							player.velocity.x = player.damageVelocity.x;
							player.velocity.y = player.damageVelocity.y;
							return DAMAGE;
						}
						else {
							return CROWD_DEATH;
						}
					}
				}
				break;

			case ActorId.BOUNCING_PLATFORM:
				BouncingPlatform fridge = (BouncingPlatform)actor;
				if (player.velocity.x < player.speed1) {
					player.velocity.x = player.speed1;
				}
				// The bounce reflects vertical speed, scales it by bounceFactor, then clamps it to
				// the fridge's min/max. For example, falling at -10 with factor 0.8 gives 8, which
				// is then clamped.
				player.velocity.y = -fridge.bounceFactor * player.velocity.y;

				if (player.velocity.y < fridge.minBounceVelocity) {
					player.velocity.y = fridge.minBounceVelocity;
				}
				else if (player.velocity.y > fridge.maxBounceVelocity) {
					player.velocity.y = fridge.maxBounceVelocity;
				}

				AlohaFSM.audioHub.Play (ClipId.BOUNCING_PLATFORM, true, false);

				player.updateBouncingPlatformCounter ();

				return JUMPING;

			case ActorId.BODYGUARD:
				Bodyguard bodyguard = (Bodyguard)actor;
				bodyguard.bounce ();
				player.velocity.x = player.damageVelocity.x;
				player.velocity.y = player.damageVelocity.y;
				return DAMAGE;

			case ActorId.BONUS_BIG:
				AnimatedCollectible bonusBig = (AnimatedCollectible)actor;
				// Disabling the collider first makes each collectible score once, even if more
				// contacts are reported before it is gone.
				if (actor.collider.enabled) {
					actor.collider.enabled = false;
					bonusBig.trigger ();
					player.addPointsWithoutFeedback(300);

					AlohaFSM.audioHub.Play (ClipId.COLLECTIBLE, true, false);

					player.updateCollectiblesCounter ();
				}
				break;

			case ActorId.BONUS_MEDIUM:
				AnimatedCollectible bonusMedium = (AnimatedCollectible)actor;
				if (actor.collider.enabled) {
					actor.collider.enabled = false;
					bonusMedium.trigger ();
					player.addPointsWithoutFeedback(55);

					AlohaFSM.audioHub.Play (ClipId.COLLECTIBLE, true, false);

					player.updateCollectiblesCounter ();
				}
				break;

			case ActorId.BONUS_SMALL:
				AnimatedCollectible bonusSmall = (AnimatedCollectible)actor;
				if (actor.collider.enabled) {
					actor.collider.enabled = false;
					bonusSmall.trigger ();
					player.addPointsWithoutFeedback(30);

					AlohaFSM.audioHub.Play (ClipId.COLLECTIBLE, true, false);

					player.updateCollectiblesCounter ();
				}
				break;

			case ActorId.HEART:
				HeartCollectible heart = (HeartCollectible)actor;
				if (actor.collider.enabled) {
					actor.collider.enabled = false;
					player.addPointsWithoutFeedback (350);
					// A heart pickup is still worth points when hearts are already full, but the
					// count never goes above maxNumHearts. The GUI hearts are not updated here.
					if (player.numHearts < player.maxNumHearts) {
						player.numHearts++;
					}
					heart.trigger ();
				}
				break;

			case ActorId.STAR:
				StarCollectible starCollectible = (StarCollectible)actor;
				if (actor.collider.enabled) {
					actor.collider.enabled = false;
					player.addPointsWithoutFeedback (500);
					// getStarId indexes the 3-slot stars array created in Start, so it must return
					// 0, 1 or 2.
					player.stars [starCollectible.getStarId ()] = true;
					starCollectible.trigger ();
				}
				break;

			case ActorId.INVINCIBILITY:
				player.addPointsWithoutFeedback(350);
				AlohaFSM.gameState.UnlockAchievement(AchievementId.UNBREAKABLE);
				LevelFSM.ingameGuiState.updatePoints();
				player.isInvincible = true;
				player.invincibilityTimer = 0.0f;
				// Invincibility cancels any respawn blinking, so the two timers never both drive
				// the renderer blink at once.
				player.isRespawn = false;
				player.respawnTimer = 0.0f;
				player.barrier.enable();
				AlohaFSM.audioHub.Play (ClipId.HEART_COLLECTIBLE, true, false);
				AlohaFSM.musicHandler.SetCurrentMusic ("Common/Sounds/Musics/alh_m_invincible");
				break;

			case ActorId.COLUMN:
				// Only the BONEHEAD penguin breaks columns; any other penguin takes damage from
				// them.
				if (player.penguinId == PenguinId.BONEHEAD) {
					Column column = (Column)actor;
					column.explode ();
					AlohaFSM.gameCamera.shake (ShakeInfoId.BONEHEAD_SPECIAL_MOVE);
				}
				else {
					player.velocity.x = player.damageVelocity.x;
					player.velocity.y = player.damageVelocity.y;
					return DAMAGE;
				}

				break;
			}
			return null;	
		}

		/// <summary>
		/// Base trigger enter event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
					player.playSpecialMoveSound (player.alertSfx);
					player.baloon.showAlert ();
					break;

				case ActorId.ATHLETE_SPECIAL_MOVE:
					player.playSpecialMoveSound (player.alertSfx);
					player.baloon.showAlert ();
					break;

				case ActorId.BONEHEAD_SPECIAL_MOVE:
					player.playSpecialMoveSound (player.alertSfx);
					player.baloon.showAlert ();
					break;

				case ActorId.BOSS_SPECIAL_MOVE:
					player.playSpecialMoveSound (player.alertSfx);
					player.baloon.showAlert ();
					break;

				case ActorId.ROPE:
					{
						GameObject rope = Utils.FindParentWithTag(actor.gameObject, "Rope");
						Animation ropeAnimation = rope.animation;
						// A rope is made of several bone triggers. Only the first contact starts
						// the swing animation and stores the rope; touching later bones just
						// re-parents the player to them.
						if (player.currentRope == null) {
							ropeAnimation.Play ("ROPE_SWING_START");
							ropeAnimation.PlayQueued ("ROPE_SWING");
							player.currentRope = rope.GetComponent<RopeData> ();
							
							player.velocity.y = player.ropeFallingSpeed;
							
							player.shadow.SetActive (false);
						}
						// The player becomes a child of the rope bone so it moves with the swing.
						// The rotation and position below are in the bone's local space, and only
						// local x is kept so the player slides along the bone.
						player.transform.parent = actor.gameObject.transform;

						Vector3 localPos;
						localPos.x = player.transform.localPosition.x;
						localPos.y = 0.0f;
						localPos.z = 0.1f;
						player.transform.localRotation = Quaternion.Euler (180, 0, -90);
						player.transform.localPosition = localPos;

						// Each bone is disabled after it is entered so it cannot fire again;
						// Swinging.onExit disables the rest of the chain.
						actor.collider.enabled = false;

						return SWINGING;
					}

				case ActorId.START_LEVEL:
					other.enabled = false;
					LevelFSM.level.OnLevelStarted ();
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// Base trigger exit event.
		/// </summary>
		/// <returns>The trigger exit.</returns>
		/// <param name="other">Other.</param>
		public override ActorState onTriggerExit(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
					player.baloon.hide ();
					// Leaving any special-move zone resets the once-per-zone flag and any pending
					// switch press, so the next zone can be used again.
					player.specialMoveActivated = false;
					player.switchPenguin = false;
					LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
					LevelFSM.ingameGuiState.SetJumpButtonActive(true);
					break;

				case ActorId.ATHLETE_SPECIAL_MOVE:
					player.baloon.hide ();
					player.specialMoveActivated = false;
					player.switchPenguin = false;
					LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
					LevelFSM.ingameGuiState.SetJumpButtonActive(true);
					break;

				case ActorId.BONEHEAD_SPECIAL_MOVE:
					player.baloon.hide ();
					player.specialMoveActivated = false;
					player.switchPenguin = false;
					LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
					LevelFSM.ingameGuiState.SetJumpButtonActive(true);
					break;

				case ActorId.BOSS_SPECIAL_MOVE:
					player.baloon.hide ();
					player.specialMoveActivated = false;
					player.switchPenguin = false;
					LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
					LevelFSM.ingameGuiState.SetJumpButtonActive(true);
					break;
				}
			}

			return null;
		}

		/// <summary>
		/// Base became invisible event.
		/// </summary>
		/// <returns>The became invisible.</returns>
		public override ActorState onBecameInvisible ()
		{
			return null;
		}

		/// <summary>
		/// On application paused by OS event.
		/// </summary>
		/// <returns>The application pauses.</returns>
		public override ActorState onPause()
		{
			// Any state can be paused by default; Paused overrides this to avoid pausing twice.
			return PAUSED;
		}
	}

	/// <summary>
	/// Running state.
	/// </summary>
	private class Running : PlayerState
	{
		private float stepTimer;
		private float stepTime;
		private int runAudioClipIndex;

		/// <summary>
		/// On entry.
		/// From Jumping
		/// From Special Move
		/// </summary>
		public override void onEntry()
		{
			// All entry work is skipped when coming back from pause, because resume re-enters the
			// earlier state and must not reset it. This pattern is used by almost every state.
			if(player.GetPreviousState() != PAUSED){
				player.combo = false;
				if (player.isGrounded) {
					player.velocity.y = 0;
				}
				stepTimer = 0;
				runAudioClipIndex = 0;
				LevelFSM.ingameGuiState.SetJumpButtonActive(true);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			updateAnimation();

			//Runnig step sounds
			if (player.isGrounded) {
				stepTime = 0.0f;
				// Step sounds only play at speed1 and speed2; at speed3 stepTime stays 0 and the
				// turbo loop plays once instead.
				if (player.velocity.x <= player.speed1) {
					if (player.penguinId == PenguinId.BONEHEAD) {
						stepTime = player.foolStepTimeRun1;
					}
					else {
						stepTime = player.stepTimeRun1;
					}
				}
				else if(player.velocity.x <= player.speed2) {
					if (player.penguinId == PenguinId.BONEHEAD) {
						stepTime = player.foolStepTimeRun2;
					}
					else {
						stepTime = player.stepTimeRun2;
					}
				}

				if (stepTime > 0.0f) {
					stepTimer += Time.deltaTime;
					if (stepTimer > stepTime) {
						stepTimer = 0.0f;
						// Random.Range(0, 9) returns 0 to 8, so the step clip moves back on 5 of 9
						// frames and forward on 4 of 9, wrapping across the 3 clips.
						if (Random.Range (0, 9) < 5) {
							runAudioClipIndex = runAudioClipIndex == 0 ? 2 : runAudioClipIndex - 1;
						}
						else {
							runAudioClipIndex = runAudioClipIndex == 2 ? 0 : runAudioClipIndex + 1;
						}
						player.playSound (player.runSfx [runAudioClipIndex], false);
					}
				}
				else if(player.playTurboSound) {
					player.turboAudioSource.Play ();
					player.playTurboSound = false;
				}
			}

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateChangeSpeedTimer();

			player.updateGroundedState();
			player.updateKinematic();

			return null;
		}

		/// <summary>
		/// Updates the character's animation.
		/// </summary>
		public void updateAnimation()
		{
			if (!player.isGrounded)
			{
				player.audioSource.Stop ();
				player.playAnimation (AnimationId.JUMPING_DOWN, false);
			}
			else if (!player.isPlayingAnimation(AnimationId.TOUCHING_GROUND) && 
				!player.isPlayingAnimation(AnimationId.DAMAGE_DOWN))
			{
				if (player.velocity.x <= player.speed1) {
					player.playTurboSound = true;
					player.playAnimation (AnimationId.RUN, true);
				}
				else if(player.velocity.x <= player.speed2) {
					player.playAnimation (AnimationId.RUN2, true);
				}
				else {
					player.playAnimation (AnimationId.RUN3, true);
					if (!player.trail.enabled) {
						player.trail.enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				// Tops within 45 degrees of up are ground; faces within 45 degrees of left are
				// walls in front, which cause damage. Any other contact is ignored.
				if (Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
					player.velocity.y = 0.0f;
					if (!player.isGrounded) {
						player.ground ();
						player.dust.Emit ();
						player.playAnimation (AnimationId.TOUCHING_GROUND, false);
						player.playSound (player.touchingGroundSfx, false);
					}
				}
				else if (Vector3.Angle (Vector3.left, hit.normal) <= 45.0f) {
					player.velocity.x = player.damageVelocity.x;
					player.velocity.y = player.damageVelocity.y;
					return DAMAGE;
				}
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
				case ActorId.ATHLETE_SPECIAL_MOVE:
				case ActorId.BONEHEAD_SPECIAL_MOVE:
				case ActorId.BOSS_SPECIAL_MOVE:
					return player.onSpecialMoveStay (actor, other);

				case ActorId.HANG_COLLISION:
					//Avoid hanging while grounded
					if (player.IsGrounded()) {
						return null;
					}
					// The shared hang locators are moved to the ledge that was hit;
					// Hanging.onEntry reads its positions from them.
					player.hangLocators.transform.position = actor.transform.position;
					return HANGING;

				case ActorId.CROWD:
					// The crowd and the level end only take effect when the controller itself
					// reports ground contact, so brushing their triggers in mid-air does nothing.
					if (player.IsControllerGrounded()) {
						return CROWD_DEATH;
					}
					break;

				case ActorId.END_LEVEL:
					if (player.IsControllerGrounded()) {
						EndLevelTrigger endLevelTrigger = ((EndLevelTrigger)actor);
						player.fridgeTriggerX = endLevelTrigger.fridgeTriggerLocator.position.x;
						player.fridgeSpawnPosition = endLevelTrigger.fridgePlaceholder.position;
						return ENDING_LEVEL;
					}
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// On jump button pressed event.
		/// </summary>
		public override ActorState onJumpButtonPressed()
		{
			player.velocity.y = player.maxJumpingVelocity;
			player.endJump = false;
			// The timer starts at one frame so the variable-height formula in Jumping never
			// divides by a zero elapsed time.
			player.jumpingTimer = Time.deltaTime;
			return JUMPING;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Jumping state.
	/// </summary>
	private class Jumping : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Running
		/// From Double jumping
		/// From Swinging
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.playSound (player.jumpSfx, false);
				player.horizontalAcceleration = 0.0f;
				LevelFSM.ingameGuiState.SetJumpButtonActive (true);
				if (player.GetPreviousState() == SWINGING) {
					player.playAnimation(AnimationId.SWINGING_END, false);
				}
				else {
					player.playAnimation (AnimationId.JUMPING_UP, false);
				}
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			//Apply progressive variable jump height
			player.jumpingTimer += Time.deltaTime;
			// On release, vertical speed is recomputed as if the jump had started with a speed
			// interpolated from min to max by hold time, then had gravity applied. For example,
			// releasing halfway through jumpingTime uses the midpoint speed plus gravity times the
			// elapsed time. A release after jumpingTime keeps full height.
			if (player.endJump && player.jumpingTimer <= player.jumpingTime) {
				float holdRatio = player.jumpingTimer / player.jumpingTime;
				float startVelocity = player.minJumpingVelocity + holdRatio * (player.maxJumpingVelocity - player.minJumpingVelocity);
				player.velocity.y = startVelocity + player.gravity * player.jumpingTimer;
				player.endJump = false;
			}

			updateAnimation();

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateChangeSpeedTimer();

			player.updateGroundedState();
			player.updateKinematic();

			return null;
		}

		/// <summary>
		/// Updates the character's animation.
		/// </summary>
		public void updateAnimation()
		{
			//We wait until the jump reaches its peak to play the falling animation
			if (player.velocity.y < (0.5f - 1.0f)) {
				player.playAnimation (AnimationId.JUMPING_DOWN, false);
			}
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				if (Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
					player.ground ();
					player.dust.Emit ();
					player.playAnimation (AnimationId.TOUCHING_GROUND, false);
					player.playSound (player.touchingGroundSfx, false);
					return RUNNING;
				}
				else if (Vector3.Angle (Vector3.left, hit.normal) <= 45.0f) {
					player.velocity.x = player.damageVelocity.x;
					player.velocity.y = player.damageVelocity.y;
					return DAMAGE;
				}
				else if (Vector3.Angle (Vector3.down, hit.normal) <= 45.0f) {
					player.velocity.y = 0.0f;
				}
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
				case ActorId.ATHLETE_SPECIAL_MOVE:
				case ActorId.BONEHEAD_SPECIAL_MOVE:
				case ActorId.BOSS_SPECIAL_MOVE:
					return player.onSpecialMoveStay (actor, other);

				case ActorId.HANG_COLLISION:
					//Avoid hanging while grounded
					if (player.IsGrounded()) {
						return null;
					}
					player.hangLocators.transform.position = actor.transform.position;
					return HANGING;
				}
			}
			return null;
		}

		/// <summary>
		/// On jump button pressed event.
		/// </summary>
		public override ActorState onJumpButtonPressed()
		{
			player.velocity.y = player.doubleJumpingInitialVelocity;
			return DOUBLE_JUMPING;
		}

		/// <summary>
		/// On jump button released event.
		/// </summary>
		public override ActorState onJumpButtonReleased()
		{
			player.endJump = true;
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			// Acceleration stays off in the air and is restored only on a real exit, not when
			// pausing.
			if (player.GetCurrentState () != PAUSED) {
				player.horizontalAcceleration = player.runningAcceleration;
				player.endJump = false;
			}
		}
	}

	/// <summary>
	/// Double jumping state.
	/// </summary>
	private class DoubleJumping : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Jumping (on jump button pressed)
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.playSound (player.doubleJumpSfx, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				player.playAnimation (AnimationId.DOUBLE_JUMPING_UP, false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			updateAnimation();

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateChangeSpeedTimer();

			player.updateGroundedState();
			player.updateKinematic();

			return null;
		}

		/// <summary>
		/// Updates the character's animation.
		/// </summary>
		public void updateAnimation()
		{
			switch (player.currentAnimationIndex)
			{
			//Wait until the ascending animation is over to jump into this one
			case AnimationId.DOUBLE_JUMPING_UP:
				// animation.IsPlaying is false once a non-looping clip ends, and that is used here
				// to chain the clips.
				if (!player.animation.IsPlaying()) {
					player.playAnimation (AnimationId.DOUBLE_JUMPING_IDLE, true);
				}
				break;

			//We wait until the jump reaches its peak to play the falling animation
			case AnimationId.DOUBLE_JUMPING_IDLE:
				if (player.velocity.y < (0.5f - 1.0f)) {
					player.playAnimation (AnimationId.DOUBLE_JUMPING_DOWN, false);
				}
				break;

			//Wait until the falling animation is over to jump into this one
			case AnimationId.DOUBLE_JUMPING_DOWN:
				if (!player.animation.IsPlaying()) {
					player.playAnimation (AnimationId.JUMPING_DOWN, false);
				}
				break;
			}
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				if (Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
					player.ground ();
					player.dust.Emit ();
					player.playAnimation (AnimationId.TOUCHING_GROUND, false);
					player.playSound (player.touchingGroundSfx, false);
					return RUNNING;
				}
				else if (Vector3.Angle (Vector3.left, hit.normal) <= 45.0f) {
					player.velocity.x = player.damageVelocity.x;
					player.velocity.y = player.damageVelocity.y;
					return DAMAGE;
				}
				else if (Vector3.Angle (Vector3.down, hit.normal) <= 45.0f) {
					player.velocity.y = 0.0f;
				}
			}

			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
				case ActorId.ATHLETE_SPECIAL_MOVE:
				case ActorId.BONEHEAD_SPECIAL_MOVE:
				case ActorId.BOSS_SPECIAL_MOVE:
					return player.onSpecialMoveStay (actor, other);

				case ActorId.HANG_COLLISION:
					//Avoid hanging while grounded
					if (player.IsGrounded()) {
						return null;
					}
					player.hangLocators.transform.position = actor.transform.position;
					return HANGING;
				}
			}
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			if (player.GetCurrentState () != PAUSED) {
				player.horizontalAcceleration = player.runningAcceleration;
			}
		}
	}

	/// <summary>
	/// Damage state.
	/// Entered when the player collides against an enemy or a wall.
	/// </summary>
	private class Damage : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Running (when collided against an enemy or a wall).
		/// From Running Moving platform (when collided against a wall).
		/// From Hanging (when collided against an enemy).
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.combo = false;
				// Damage removes all built-up speed: the speed cap drops to speed1 and the
				// speed-up timer starts over.
				player.speedChangeTimer = 0.0f;
				player.maxRunningSpeed = player.speed1;
				player.playAnimation (AnimationId.DAMAGE_UP, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
				player.playSound (player.damageSfx, false);
				AlohaFSM.gameCamera.shake(ShakeInfoId.DAMAGE);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			//Update timers
			player.updateInvincibilityTimer();
			player.updateRespawnTimer();

			player.updateGroundedState();

			//Gravity
			player.velocity.y += player.gravity * Time.deltaTime;
			player.displacement = player.velocity * Time.deltaTime;
			player.actorCollided = false;
			player.controller.Move(player.displacement);

			return null;
		}

		/// <summary>
		/// On character collider event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				// Only surfaces the player is moving into count. While invincible, landing skips
				// the stun; hitting a side wall bounces the player back at half the damage
				// velocity.
				if (Vector3.Dot (player.velocity, hit.normal) < 0) {
					if (Vector3.Angle (Vector3.up, hit.normal) <= 45.0f) {
						if (!player.isInvincible) {
							return STUNNING;
						}
						else {
							player.ground ();
							player.dust.Emit ();
							return RUNNING;
						}
					}
					else if (Vector3.Angle (Vector3.left, hit.normal) <= 45.0f) {
						player.velocity.x = player.damageVelocity.x * 0.5f;
						player.velocity.y = player.damageVelocity.y * 0.5f;
						player.playAnimation (AnimationId.DAMAGE_UP, false);
						player.playSound (player.damageSfx, false);
					}
					else if (Vector3.Angle (Vector3.right, hit.normal) <= 45.0f) {
						player.velocity.x = -player.damageVelocity.x * 0.5f;
						player.velocity.y = player.damageVelocity.y * 0.5f;
						player.playAnimation (AnimationId.DAMAGE_UP, false);
						player.playSound (player.damageSfx, false);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// On Collider trigger enter event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Stunning state.
	/// This is the ending animation of the damage state.
	/// </summary>
	private class Stunning : PlayerState
	{
		private float stunningTimer;

		/// <summary>
		/// On state entry.
		/// From Damage.
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				// Being stunned is what loses the perfect-game flag; a hit while invincible never
				// reaches this state.
				player.perfectGame = false;
				player.velocity.x = 0.0f;
				player.velocity.y = 0.0f;
				stunningTimer = 0.0f;
				player.playAnimation(AnimationId.DAMAGE_DOWN, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				player.ground();
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			//Update timers
			player.updateRespawnTimer();

			//Transition cases
			switch (player.currentAnimationIndex)
			{
			case AnimationId.DAMAGE_DOWN:
				if (!player.animation.IsPlaying()) {
					player.playAnimation(AnimationId.STUNNING_IDLE, true);
				}
				break;

			case AnimationId.STUNNING_IDLE:
				stunningTimer += Time.deltaTime;
				if (stunningTimer >= player.stunningTime) {
					player.playAnimation(AnimationId.STUNNING_END, false);
				}
				break;

			case AnimationId.STUNNING_END:
				if (!player.animation.IsPlaying()) {
					return RUNNING;
				}
				break;
			}

			//Necessary to trigger the platforms enter/exit events
			player.controller.Move(new Vector3(-0.000001f, 0, 0));
			return null;
		}

		/// <summary>
		/// On character collider stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					return CROWD_DEATH;
				}
			}
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			player.trail.enabled = false;
		}
	}

	private class FallingDeath : PlayerState
	{
		private enum FallingDeathState { FALLING, FADING_OUT };
		private FallingDeathState state;

		private float fallingTime;
		private float fallingTimer;

		private bool isEndless;

		/// <summary>
		/// On state entry.
		/// Six states arrive to this state: Running, Running Moving Platform,
		/// Jumping, Double Jumping, Damage, Stunning.
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.combo = false;
				player.perfectGame = false;
				player.renderer.enabled = true;
				// A fall with no hearts left reports death to the level right away; the state
				// still waits for the fade before choosing the game-over state.
				if (player.numHearts <= 0) {
					LevelFSM.level.OnPlayerDeath();
				}
				player.horizontalAcceleration = 0.0f;
				state = FallingDeathState.FALLING;
				fallingTimer = 0.0f;
				fallingTime = 1.0f;
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				AlohaFSM.gameCamera.startFallingDeath();
				player.playSound(player.deathSfx, false);
				LevelFSM.crowd.stay();
				isEndless = LevelFSM.currentLevel is EndlessLevelState;
			}

		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (state)
			{
			case FallingDeathState.FALLING:
				player.updateKinematic ();

				fallingTimer += Time.deltaTime;
				if (fallingTimer > fallingTime) {
					//For endless don't fade out until we know if we're respawning or not
					if (!isEndless || (isEndless && player.numHearts > 0)) {
						LevelFSM.fadeOutManager.startFadeOut (false, 0.0f);
					}
					state = FallingDeathState.FADING_OUT;
				}
				break;

			case FallingDeathState.FADING_OUT:
				// In endless mode with 0 hearts there is no fade to wait for, so the state moves
				// on at once.
				if (LevelFSM.fadeOutManager.hasFadeEnded() || (isEndless && player.numHearts == 0)) {
					if (player.numHearts > 0) {
						LevelFSM.crowd.start (false);
						//Respawn: restart kinematics, restart level state, restart camera movement.
						Vector3 respawnPos = player.nextRespawnPoint;
						// Only x and y come from the respawn point; depth is kept, because the
						// transform z may differ from the stored point.
						respawnPos.z = player.transform.position.z;
						player.transform.position = respawnPos;
						player.reset ();
						AlohaFSM.gameCamera.onRespawn ();
						// A zero Move senses no contact: the controller reads as not grounded until
						// the first real frame.
						player.controller.Move (Vector3.zero);
						GameObject[] resetOnRespawnObjects = LevelFSM.resetOnRespawnList.ToArray ();
						for (int i = 0; i < resetOnRespawnObjects.Length; i++) {
							// RequireReceiver makes Unity log an error for any listed object that
							// has no OnReset handler.
							resetOnRespawnObjects [i].SendMessage ("OnReset", SendMessageOptions.RequireReceiver);
						}
						LevelFSM.fadeOutManager.startFadeIn (true, 0.0f);
						return RUNNING;
					}
					else if(!isEndless) {
						return GAMEOVER;
					}
					else {
						return ENDLESS_GAMEOVER;
					}
				}
				break;
			}

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Crowd death state.
	/// The player dies on collision with the crowd.
	/// </summary>
	private class CrowdDeath : PlayerState
	{
		private enum CrowdDeathState { BOUNCING, FALLING, FADING_OUT };
		private CrowdDeathState state;

		private float bouncingTimer;

		private bool isEndless;

		/// <summary>
		/// On entry.
		/// From Running and Sliding (on collision with the crowd).
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				state = CrowdDeathState.BOUNCING;
				LevelFSM.level.OnPlayerDeath();
				player.velocity.x = player.velocity.y = 0;
				player.horizontalAcceleration = 0.0f;
				player.renderer.enabled = true;
				player.playAnimation (AnimationId.DEATH_LOOP, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				player.disableSpecialEffects();
				player.playSound(player.deathSfx, false);
				bouncingTimer = 0;
				LevelFSM.crowd.turbo ();
				player.shadow.SetActive (false);
				AlohaFSM.gameCamera.SendMessage ("OnPause");
				isEndless = LevelFSM.currentLevel is EndlessLevelState;
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (state)
			{
			case CrowdDeathState.BOUNCING:
				bouncingTimer += Time.deltaTime;
				if (bouncingTimer > player.bouncingTime) {
					state = CrowdDeathState.FALLING;
				}
				else {
					// Knock-back speed falls linearly to 0 over bouncingTime while the body spins,
					// for example half speed at bouncingTime/2.
					float atenuatedSpeed = Mathf.Lerp(player.bouncingSpeed, 0, bouncingTimer / player.bouncingTime);
					player.transform.Rotate(new Vector3(0.0f, 0.0f, player.bouncingAngularVelocity * Time.deltaTime), Space.World);
					player.transform.Translate(player.bouncingDirection * atenuatedSpeed * Time.deltaTime, Space.World);
				}
				break;

			case CrowdDeathState.FALLING:
				player.velocity.y += player.gravity * Time.deltaTime;
				Vector3 displacement = player.velocity * Time.deltaTime;
				player.transform.Rotate(new Vector3(0.0f, 0.0f, player.bouncingAngularVelocity * Time.deltaTime), Space.World);
				player.transform.Translate(displacement, Space.World);
				break;

			case CrowdDeathState.FADING_OUT:
				// Endless mode never starts a fade here, so it hands over to ENDLESS_GAMEOVER at
				// once.
				if (LevelFSM.fadeOutManager.hasFadeEnded() || isEndless) {
					player.transform.localRotation = player.standardLocalRotation;
					if (!isEndless) {
						return GAMEOVER;
					}
					else {
						return ENDLESS_GAMEOVER;
					}
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// On collider triger enter event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			return null;
		}

		/// <summary>
		/// On became invisible event.
		/// </summary>
		/// <returns>The became invisible.</returns>
		public override ActorState onBecameInvisible()
		{
			// FADING_OUT is only reached once the falling body leaves the camera view.
			switch (state)
			{
			case CrowdDeathState.FALLING:
				state = CrowdDeathState.FADING_OUT;
				if (!isEndless) {
					LevelFSM.fadeOutManager.startFadeOut (false, 0.0f);
				}
				break;
			}

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Swinging state.
	/// </summary>
	private class Swinging : PlayerState
	{
		private enum SwingingState { FALLING, SWINGING };
		private SwingingState state;

		/// <summary>
		/// On entry.
		/// From Running (on rope trigger enter).
		/// Does nothing if entered from Swinging (for jumps without letting the rope).
		/// </summary>
		public override void onEntry()
		{
			// Re-entering from SWINGING, which Swinging.onExit also checks for, keeps the swing
			// running without resetting it.
			if(player.GetPreviousState() != PAUSED && player.GetPreviousState() != SWINGING){
				player.combo = false;
				state = SwingingState.FALLING;
				player.velocity.x = 0.0f;
				player.playAnimation(AnimationId.SWINGING_START, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			updateAnimation ();

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();

			player.updateGroundedState();

			switch (state) {
			case SwingingState.FALLING:
				// Falling happens along the parent bone's local x axis (the player is rotated -90
				// degrees about z), so velocity.y is applied as -x in the bone's space.
				float verticalDisplacement = player.velocity.y * Time.deltaTime;
				//Same as: displacement = player.velocity * Time.deltaTime
				player.transform.Translate (-verticalDisplacement, 0, 0, player.transform.parent);
				Vector2 endPos = player.currentRope.endLocator.position;
				// Sliding stops at the rope's end locator; the jump button is only enabled from
				// then on.
				if (player.transform.position.y <= endPos.y) {
					player.velocity.y = 0;
					Vector3 auxEndPos = player.currentRope.endLocator.position;
					auxEndPos.z = auxEndPos.z - 0.1f;
					player.transform.position = auxEndPos;
					LevelFSM.ingameGuiState.SetJumpButtonActive(true);
					state = SwingingState.SWINGING;
				}
				break;

			case SwingingState.SWINGING:
				//Necessary to sense it's grounded: small hack, as it has no specific kinematic
				player.actorCollided = false;
				player.controller.Move (new Vector3(0.000001f, 0, 0));
				break;
			}

			return null;
		}

		/// <summary>
		/// Updates the character's animation.
		/// </summary>
		private void updateAnimation()
		{
			switch (player.currentAnimationIndex)
			{
			case AnimationId.SWINGING_START:
				if (!player.animation.IsPlaying()) {
					player.playAnimation (AnimationId.SWINGING_IDLE, true);
				}
				break;
			}
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					return CROWD_DEATH;
				}
			}
			return null;
		}

		/// <summary>
		/// On jump button pressed event.
		/// </summary>
		public override ActorState onJumpButtonPressed()
		{
			GameObject rope = Utils.FindParentWithTag(player.gameObject, "Rope");
			Animation ropeAnimation = rope.animation;
			RopeData ropeData = rope.GetComponent<RopeData> ();
			foreach (AnimationState animationState in ropeAnimation) {
				// Only the first animation state is read. Its time is wrapped into one loop, then
				// mapped onto [minTime, maxTime]: outside that window the launch uses minVelocity,
				// inside it interpolates up to maxVelocity. For example, at a third of the way
				// through the window the launch speed is a third of the way from min to max.
				float normalizedProgress = animationState.time / animationState.length;
				float actualProgress = (normalizedProgress - Mathf.Floor (normalizedProgress)) * animationState.length;
				
				if (actualProgress <= ropeData.minTime || actualProgress > ropeData.maxTime) {
					player.velocity.x = ropeData.minVelocity;
				} else {
					normalizedProgress = (actualProgress - ropeData.minTime) / (ropeData.maxTime - ropeData.minTime);
					player.velocity.x = Mathf.Lerp (ropeData.minVelocity, ropeData.maxVelocity, normalizedProgress);
				}
				break;
			}

			player.velocity.y = player.maxJumpingVelocity * ropeData.jumpFactor;
			return JUMPING;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			if (player.currentState != PAUSED && player.currentState != SWINGING) {
				GameObject ropeBone = player.transform.parent.gameObject;
				// Climbs up the RopeBone chain disabling every bone, so the rope cannot grab the
				// player again while it is still in reach.
				while (ropeBone.tag=="RopeBone") {
					ropeBone.collider.enabled = false;
					ropeBone = ropeBone.transform.parent.gameObject;
				}

				// The original parent, rotation and depth stored in Start are put back.
				player.transform.parent = player.parent;
				player.transform.localRotation = player.standardLocalRotation;
				Vector3 position = player.transform.position;
				position.z = player.startingZ;
				player.transform.position = position;
				player.shadow.SetActive (true);
				player.currentRope = null;
			}
		}
	}

	/// <summary>
	/// Hanging state.
	/// Hang after stumbling against a platform in jumping/double jumping/side collision.
	/// </summary>
	private class Hanging : PlayerState
	{
		private enum HangingState { HANGING, CLIMBING };
		private HangingState state;

		/// <summary>
		/// On state entry.
		/// From Running, double jumping or jumping (collides vertically against a platform).
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.combo = false;
				player.velocity.y = 0.0f;
				player.speedChangeTimer = 0.0f;
				player.trail.enabled = false;
				// Locator 0 is the hang pose and locator 2 is the top of the climb; this depends
				// on how the HangLocators prefab is laid out.
				Vector3 auxPosition = player.hangLocators.locators [0].position;
				auxPosition.z = player.playerZ;
				player.transform.position = auxPosition;
				// The zero Move senses no contact: the controller reads as not grounded.
				player.controller.Move(Vector3.zero);
				state = HangingState.HANGING;
				LevelFSM.ingameGuiState.SetJumpButtonActive(true);
				player.ground();
				player.playAnimation(AnimationId.HANGING, false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();

			switch (state) {
			case HangingState.HANGING:
				if (!player.animation.IsPlaying ()) {
					state = HangingState.CLIMBING;
					player.playAnimation (AnimationId.CLIMBING, false);
					Vector3 auxPosition = player.hangLocators.locators[2].position;
					auxPosition.z = player.playerZ;
					player.transform.position = auxPosition;
					player.actorCollided = false;
					player.controller.Move(Vector3.zero);
				}
				break;

			case HangingState.CLIMBING:
				if (!player.animation.IsPlaying()) {
					return RUNNING;
				}
				break;
			}

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					return CROWD_DEATH;
				}
			}
			return null;
		}

		/// <summary>
		/// On jump button pressed event.
		/// </summary>
		public override ActorState onJumpButtonPressed()
		{
			// Pressing jump skips the rest of the hang and starts the climb at once.
			state = HangingState.CLIMBING;
			player.playAnimation (AnimationId.CLIMBING, false);
			Vector3 auxPosition = player.hangLocators.locators[2].position;
			auxPosition.z = player.playerZ;
			player.transform.position = auxPosition;
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			// Leaving while still hanging (for example through damage or crowd death) drops the
			// speed cap by one step and stops the player; a finished climb keeps its speed.
			if (state == HangingState.HANGING) {
				if (player.maxRunningSpeed == player.speed2) {
					player.maxRunningSpeed = player.speed1;
				}
				else if (player.maxRunningSpeed == player.speed3) {
					player.maxRunningSpeed = player.speed2;
					player.trail.enabled = false;
				}
				player.velocity.x = 0.0f;
			}
		}
	}

	/// <summary>
	/// Game over state.
	/// </summary>
	private class GameOver : PlayerState
	{
		private enum GameOverState { FALLING, DYING };
		private GameOverState state;
		
		private Vector3 startingPosition;
		private float endingPositionY;
		
		/// <summary>
		/// On state entry.
		/// From falling death.
		/// </summary>
		public override void onEntry()
		{
			// The pause button is disabled even when coming back from pause.
			LevelFSM.ingameGuiState.SetPauseButtonActive (false);
			if(player.GetPreviousState() != PAUSED){
				player.velocity.x = player.velocity.y = 0.0f;
				player.horizontalAcceleration = 0.0f;
				player.renderer.enabled = true;
				
				Camera camera = AlohaFSM.gameCamera.camera;
				float fadeOutManagerZ = LevelFSM.fadeOutManager.transform.position.z;
				//Camera
				AlohaFSM.gameCamera.startGameOver();

				//FX
				player.disableSpecialEffects();
				
				GameObject lightBeamPrefab = (GameObject)Resources.Load("Common/Actors/LightBeamGameOver");
				GameObject lightBeam = (GameObject)GameObject.Instantiate(lightBeamPrefab);
				lightBeam.name = "LightBeamGameOver";

				Vector3 lightBeamPosition = camera.transform.position;
				lightBeamPosition.y += lightBeam.GetComponent<LightBeamGameOver>().cameraVerticalOffset;
				lightBeamPosition.z = fadeOutManagerZ - 0.05f;
				lightBeam.transform.position = lightBeamPosition;

				float penguingInitialOffsetX = 0;
				switch (player.penguinId) {
					// Per-penguin offsets scaled by ForgeSprite.uniformScale line each sprite up
					// under the light beam.
					case PenguinId.BOSS: penguingInitialOffsetX = 29 * ForgeSprite.uniformScale; break;
					case PenguinId.ANNIE: penguingInitialOffsetX = -59 * ForgeSprite.uniformScale; break;
					case PenguinId.ATHLETE: penguingInitialOffsetX = 52 * ForgeSprite.uniformScale; break;
					case PenguinId.BONEHEAD: penguingInitialOffsetX = 14 * ForgeSprite.uniformScale; break;
				}
				startingPosition.x = camera.transform.position.x - penguingInitialOffsetX;
				// The player starts at the top edge of the orthographic view and drops to its
				// centre.
				startingPosition.y = (camera.transform.position.y + camera.orthographicSize);
				startingPosition.z = fadeOutManagerZ - 0.1f;

				endingPositionY = camera.transform.position.y;
				
				player.transform.position = startingPosition;
				player.playAnimation(AnimationId.JUMPING_DOWN, false);
				AlohaFSM.musicHandler.SetFadeTime(1.0f);
				AlohaFSM.musicHandler.SetCurrentMusic(null);

				AlohaFSM.audioHub.Play (ClipId.GAME_OVER_JINGLE, true, false);

				state = GameOverState.FALLING;
			}
		}
		
		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (state)
			{
			case GameOverState.FALLING:
				player.updateKinematic();
				//End animation
				if (player.transform.position.y <= endingPositionY) {
					Vector3 auxPosition = player.transform.position;
					auxPosition.y = endingPositionY;
					player.transform.position = auxPosition;

					//Annie's flower
					if (player.penguinId == PenguinId.ANNIE) {
						player.flower.SetActive (true);
						player.flower.GetComponent<ForgeAnimation2d> ().PlayAnimation (player.flowerDeath, false);
					}
					player.playAnimation (AnimationId.DEATH, false);
					state = GameOverState.DYING;
				}
				break;
				
			case GameOverState.DYING:
				// revive is set from outside; it restores all hearts and respawns at the nearest
				// spawn point instead of ending the game.
				if (player.revive) {
					player.revive = false;
					// updateHearts receives the difference so the GUI gains exactly the missing
					// hearts; it is called before numHearts is overwritten.
					LevelFSM.ingameGuiState.updateHearts(player.maxNumHearts - player.numHearts);
					player.numHearts = player.maxNumHearts;
					player.nextRespawnPoint = LevelFSM.level.GetNearestSpawnPoint ();
					LevelFSM.crowd.start(true);
					Vector3 respawnPos = player.nextRespawnPoint;
					respawnPos.z = player.playerZ;
					player.transform.position = respawnPos;
					player.reset();
					player.shadow.SetActive (true);
					AlohaFSM.gameCamera.onRespawn();
					player.controller.Move(Vector3.zero);
					player.isRespawn = true;
					GameObject[] resetOnRespawnObjects = LevelFSM.resetOnRespawnList.ToArray ();
					for (int i = 0; i < resetOnRespawnObjects.Length; i++) {
						resetOnRespawnObjects [i].SendMessage ("OnReset", SendMessageOptions.RequireReceiver);
					}
					Object.Destroy (GameObject.Find ("LightBeamGameOver"));
					player.flower.SetActive (false);
					LevelFSM.level.ResetOldStepCounter();
					LevelFSM.fadeOutManager.startFadeIn(true, 0.0f);
					LevelFSM.ingameGuiState.SetPauseButtonActive (true);
					LevelFSM.PlayLevelMusic(true);
					return RUNNING;
				}
				else if (!player.animation.IsPlaying()) {
					// With no revive, the game is flagged over only after the death animation
					// finishes.
					LevelFSM.gameOver = true;
				}
				break;
			}
			
			return null;
		}
		
		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		protected override ActorState onActorCollision(Actor actor, ControllerColliderHit hit)
		{
			return null;
		}
		
		/// <summary>
		/// On actor collider trigger enter event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			return null;
		}
		
		/// <summary>
		/// On actor collider trigger exit event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerExit(Collider other)
		{
			return null;
		}
		
		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Ending level state.
	/// </summary>
	private class EndingLevel : PlayerState
	{
		private enum EndingLevelState { RUNNING, ENTERING_FRIDGE, FADING_OUT };
		private EndingLevelState state;
	
		/// <summary>
		/// On state entry.
		/// From Running: collision with an ending level trigger, event called in
		/// railing's end.
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				state = EndingLevelState.RUNNING;
				player.renderer.enabled = true;
				LevelFSM.crowd.stay();
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
				if (!player.isGrounded) {
					player.ground();
					player.dust.Emit ();
					player.playAnimation (AnimationId.TOUCHING_GROUND, false);
					player.playSound (player.touchingGroundSfx, false);
				}
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			if (!player.animation.IsPlaying()) {
				// The limits here are one step above those in Running (below speed2 counts as
				// RUN), so the chosen clips differ slightly.
				if (player.getSpeed() < player.speed2) {
					player.playAnimation (AnimationId.RUN, true);
				}
				else if(player.getSpeed() < player.speed3) {
					player.playAnimation (AnimationId.RUN2, true);
				}
				else {
					player.playAnimation (AnimationId.RUN3, true);
				}
			} 

			switch (state)
			{
			case EndingLevelState.RUNNING:
				player.updateKinematic();
				//Inside the fridge
				if (player.transform.position.x > player.fridgeTriggerX) {
					AlohaFSM.musicHandler.SetFadeTime(2.0f);
					AlohaFSM.musicHandler.SetCurrentMusic(null);
					state = EndingLevelState.ENTERING_FRIDGE;
					GameObject fridgeInstance = (GameObject)GameObject.Instantiate(Resources.Load("Worlds/" + LevelFSM.currentWorld.name + "/Actors/Fridge"), player.fridgeSpawnPosition, Quaternion.identity);
					fridgeInstance.transform.parent = player.parent;
					player.fridgeTriggerX = fridgeInstance.GetComponent<Fridge>().fridgeLocator.position.x;
					AlohaFSM.gameCamera.onLevelEnd();
				}
				break;

			case EndingLevelState.ENTERING_FRIDGE:
				player.updateKinematic();
				//Transition to FADING OUT
				if (player.transform.position.x > player.fridgeTriggerX) {
					state = EndingLevelState.FADING_OUT;
					player.disableSpecialEffects();
					player.renderer.enabled = false;
					player.animation.StopAnimation();
					player.shadow.SetActive (false);
					LevelFSM.fadeOutManager.startFadeOut(false, 1.0f);
					AlohaFSM.audioHub.Play (ClipId.FADE, true, false);
					if (LevelFSM.currentLevel is LevelState) {
						LevelFSM.playMovieBeforeLevelClear = ((LevelState)LevelFSM.currentLevel).endMovie;
					}
				}
				break;

			case EndingLevelState.FADING_OUT:
				if (LevelFSM.fadeOutManager.hasFadeEnded ()) {
					LevelFSM.levelEnded = true;
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			player.velocity.y = 0.0f;
			return null;
		}

		/// <summary>
		/// On character collider triger enter event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			return null;
		}

		/// <summary>
		/// On character collider trigger exit event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerExit(Collider other)
		{
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}

	/// <summary>
	/// Endless game over state.
	/// </summary>
	private class EndlessGameOver : PlayerState
	{
		private enum EndlessGameOverState { REVIVE, FADING_OUT };
		private EndlessGameOverState state;
		
		/// <summary>
		/// On state entry.
		/// From FallingDeath when no hearts remaining.
		/// </summary>
		public override void onEntry()
		{
			if (player.GetPreviousState() != PAUSED) {
				state = EndlessGameOverState.REVIVE;
				AlohaFSM.gameCamera.OnPause ();
				LevelFSM.crowd.stay();
			}
		}
		
		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (state)
			{
			case EndlessGameOverState.FADING_OUT:
				if (LevelFSM.fadeOutManager.hasFadeEnded ()) {
					LevelFSM.levelEnded = true;
				}
				break;

			case EndlessGameOverState.REVIVE:
				// This waits for LevelFSM to set doDie or for player.revive; until then
				// reviveEndless stays set, presumably for the GUI to offer a revive.
				if (LevelFSM.doDie) {
					LevelFSM.doDie = false;
					LevelFSM.reviveEndless = false;
					state = EndlessGameOverState.FADING_OUT;
					LevelFSM.ingameGuiState.SetJumpButtonActive(false);
					AlohaFSM.gameCamera.onLevelEnd();
					player.renderer.enabled = false;
					player.animation.StopAnimation();
					player.shadow.SetActive (false);
					AlohaFSM.musicHandler.SetCurrentMusic(null);

					AlohaFSM.audioHub.Play (ClipId.FADE, true, false);

					LevelFSM.fadeOutManager.startFadeOut(false, 1.0f);
				}
				else if (player.revive) {
					player.revive = false;
					LevelFSM.reviveEndless = false;
					LevelFSM.ingameGuiState.updateHearts(player.maxNumHearts - player.numHearts);
					player.numHearts = player.maxNumHearts;
					player.nextRespawnPoint = LevelFSM.level.GetNearestSpawnPoint ();
					LevelFSM.crowd.start(true);
					Vector3 respawnPos = player.nextRespawnPoint;
					respawnPos.z = player.playerZ;
					player.transform.position = respawnPos;
					player.reset();
					player.shadow.SetActive (true);
					AlohaFSM.gameCamera.onRespawn();
					player.controller.Move(Vector3.zero);
					player.isRespawn = true;
					LevelFSM.level.ResetOldStepCounter();
					GameObject[] resetOnRespawnObjects = LevelFSM.resetOnRespawnList.ToArray ();
					for (int i = 0; i < resetOnRespawnObjects.Length; i++) {
						resetOnRespawnObjects [i].SendMessage ("OnReset", SendMessageOptions.RequireReceiver);
					}
					LevelFSM.level.SetEndlessStateActive (true);
					LevelFSM.fadeOutManager.startFadeIn(true, 0.0f);
					AlohaFSM.musicHandler.SetCurrentMusic (player.worldMusic);
					return RUNNING;
				}
				else {
					LevelFSM.reviveEndless = true;
				}
				break;
			}
			
			return null;
		}
		
		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			player.velocity.y = 0.0f;
			return null;
		}
		
		/// <summary>
		/// On character collider triger enter event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerEnter(Collider other)
		{
			return null;
		}
		
		/// <summary>
		/// On character collider trigger exit event.
		/// </summary>
		/// <param name="other">Collider</param>
		public override ActorState onTriggerExit(Collider other)
		{
			return null;
		}
		
		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}
	}
	
	/// <summary>
	/// Paused state.
	/// </summary>
	private class Paused : PlayerState
	{
		bool audioPaused;
		bool specialMoveAudioPaused;
		bool turboAudioPaused;

		/// <summary>
		/// On entry.
		/// </summary>
		public override void onEntry()
		{
			// Only the sources that were playing are marked, so resume restarts just those.
			audioPaused = specialMoveAudioPaused = turboAudioPaused = false;
			if (player.audioSource.isPlaying) {
				player.audioSource.Pause ();
				audioPaused = true;
			}
			if (player.specialMoveSource.isPlaying) {
				player.specialMoveSource.Pause ();
				specialMoveAudioPaused = true;
			}
			if (player.turboAudioSource.isPlaying) {
				player.turboAudioSource.Pause ();
				turboAudioPaused = true;
			}

			player.animation.IsPaused = true;
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
		}

		/// <summary>
		/// Overrides pause event, prevents double pause.
		/// </summary>
		/// <returns>The pause.</returns>
		public override ActorState onPause ()
		{
			return null;
		}

		/// <summary>
		/// On resume event.
		/// </summary>
		/// <returns>The state to go back to.</returns>
		public override ActorState onResume()
		{
			//Resume sounds
			if (audioPaused) {
				player.audioSource.Play ();
			}
			if (specialMoveAudioPaused) {
				player.specialMoveSource.Play ();
			}
			if (turboAudioPaused) {
				player.turboAudioSource.Play ();
			}
			player.animation.IsPaused = false;
			// Resuming returns to the previous state; those states skip their entry setup because
			// the previous state is PAUSED.
			return player.GetPreviousState ();
		}
	}

	/// <summary>
	/// Annie special move state.
	/// </summary>
	private class AnnieSpecialMove : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Running
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.playAnimation(AnimationId.SPECIAL_MOVE1, false);
				player.trail.enabled = false;
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (player.currentAnimationIndex)
			{
			//Wait until the jump up ends
			case AnimationId.SPECIAL_MOVE1:
				if (!player.animation.IsPlaying()) {
					// At speed1 or less the slide plays without its trail or camera effect.
					if (player.velocity.x <= player.speed1) {
						player.playAnimation (AnimationId.SPECIAL_MOVE3, true);
					} else {
						player.playSound (player.narrowSlideSfx, false);
						player.playAnimation (AnimationId.SPECIAL_MOVE2, true);
						player.annieSmTrail.Play ();
						AlohaFSM.gameCamera.startSpecialMoveAnnie();
					}
				}
				break;

			//Check player position against special move end
			case AnimationId.SPECIAL_MOVE2:
			case AnimationId.SPECIAL_MOVE3:
				// The slide goes on until x passes endSpecialMove, which the trigger sets when the
				// move starts.
				if (player.transform.position.x > player.endSpecialMove) {
					player.playAnimation(AnimationId.SPECIAL_MOVE4, false);
					player.annieSmTrail.Stop ();
				}
				break;

			//Wait until the falling animation ends
			case AnimationId.SPECIAL_MOVE4:
				if (!player.animation.IsPlaying()) {
					AlohaFSM.gameCamera.endSpecialMove();
					return RUNNING;
				}
				break;
			}

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateChangeSpeedTimer();

			player.updateGroundedState();
			player.updateKinematic();

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				player.velocity.y = 0.0f;
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					return CROWD_DEATH;
				}
			}
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			LevelFSM.ingameGuiState.SetJumpButtonActive(true);
		}
	}

	/// <summary>
	/// Athlete special move state.
	/// </summary>
	private class AthleteSpecialMove : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Running (on jump button pressed).
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.trail.enabled = false;
				player.playAnimation(AnimationId.SPECIAL_MOVE1, false);
				player.playSound (player.rocketJumpSfx, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (player.currentAnimationIndex)
			{
			//Wait until the jump up ends
			case AnimationId.SPECIAL_MOVE1:
				if (!player.animation.IsPlaying()) {
					player.playAnimation(AnimationId.SPECIAL_MOVE2, false);
					player.athleteSmTrail.Play ();
					AlohaFSM.gameCamera.startSpecialMoveAthlete();
				}
				break;

			//Wait until the falling animation starts
			case AnimationId.SPECIAL_MOVE2:
				if (player.velocity.y < (0.5f - 1.0f)) {
					player.playAnimation(AnimationId.SPECIAL_MOVE3, false);
					player.athleteSmTrail.Stop ();
				}
				break;

			//Wait until the jump up ends
			case AnimationId.SPECIAL_MOVE3:
				if (!player.animation.IsPlaying()) {
					player.playAnimation(AnimationId.SPECIAL_MOVE4, false);
				}
				break;
			}

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateGroundedState();

			// Physics only runs after the wind-up clip; until then the player stays in place. This
			// depends on enum order, with SPECIAL_MOVE2 and later placed after SPECIAL_MOVE1.
			if ((int)player.currentAnimationIndex > (int)AnimationId.SPECIAL_MOVE1) {
				//Gravity
				player.velocity.y += player.gravity * Time.deltaTime;
				player.displacement = player.velocity * Time.deltaTime;
			 }
			else {
				player.displacement = Vector3.zero;
			}

			player.actorCollided = false;
			player.controller.Move(player.displacement);

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				// Any contact with static geometry ends the leap, and the player lands already at
				// top speed.
				player.ground ();
				player.dust.Emit ();
				player.playAnimation (AnimationId.TOUCHING_GROUND, false);
				player.playSound (player.touchingGroundSfx, false);
				player.maxRunningSpeed = player.speed3;
				player.velocity.x = player.speed3;
				player.speedChangeTimer = 0.0f;
				AlohaFSM.gameCamera.endSpecialMove();
				return RUNNING;
			}
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					if (player.IsControllerGrounded()) {
						return CROWD_DEATH;
					}
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			LevelFSM.ingameGuiState.SetJumpButtonActive(true);
		}
	}

	/// <summary>
	/// Bonehead special move state.
	/// </summary>
	private class BoneheadSpecialMove : PlayerState
	{
		/// <summary>
		/// On entry.
		/// From Running.
		/// </summary>
		public override void onEntry()
		{
			if(player.GetPreviousState() != PAUSED){
				player.playAnimation(AnimationId.SPECIAL_MOVE1, false);
				LevelFSM.ingameGuiState.SetJumpButtonActive(false);
			}
		}

		/// <summary>
		/// On update.
		/// </summary>
		public override ActorState onUpdate()
		{
			switch (player.currentAnimationIndex)
			{
			//Wait until the jump up ends
			case AnimationId.SPECIAL_MOVE1:
				if (!player.animation.IsPlaying()) {
					player.playAnimation(AnimationId.SPECIAL_MOVE2, true);
				}
				break;

			//Check player position against special move end
			case AnimationId.SPECIAL_MOVE2:
				if (player.transform.position.x > player.endSpecialMove) {
					player.playAnimation(AnimationId.SPECIAL_MOVE3, false);
				}
				break;

			//Wait until the falling animation ends
			case AnimationId.SPECIAL_MOVE3:
				if (!player.animation.IsPlaying()) {
					return RUNNING;
				}
				break;
			}

			//Update timers
			player.updateRespawnTimer();
			player.updateInvincibilityTimer();
			player.updateChangeSpeedTimer();

			player.updateGroundedState();
			player.updateKinematic();

			return null;
		}

		/// <summary>
		/// On character collision event.
		/// </summary>
		/// <param name="hit">Hit.</param>
		public override ActorState onCollision(ControllerColliderHit hit)
		{
			Actor actor = hit.gameObject.GetComponent<Actor>();
			//Collision with an actor
			if(actor != null){
				return onActorCollision(actor, hit);
			}
			//Collision with a static platform
			else {
				player.velocity.y = 0.0f;
			}
			return null;
		}

		/// <summary>
		/// On collider trigger stay event.
		/// </summary>
		/// <param name="other">Collider.</param>
		public override ActorState onTriggerStay(Collider other)
		{
			Actor actor = other.GetComponent<Actor>();
			if (actor != null) {
				switch (actor.id) {
				case ActorId.CROWD:
					return CROWD_DEATH;
				}
			}
			return null;
		}

		/// <summary>
		/// On state exit.
		/// </summary>
		public override void onExit()
		{
			LevelFSM.ingameGuiState.SetJumpButtonActive(true);
		}
	}

	private static PlayerState RUNNING;
	private static PlayerState JUMPING;
	private static PlayerState DOUBLE_JUMPING;
	private static PlayerState DAMAGE;
	private static PlayerState STUNNING;
	private static PlayerState FALLING_DEATH;
	private static PlayerState CROWD_DEATH;
	private static PlayerState SWINGING;
	private static PlayerState ANNIE_SPECIAL_MOVE;
	private static PlayerState ATHLETE_SPECIAL_MOVE;
	private static PlayerState BONEHEAD_SPECIAL_MOVE;
	private static PlayerState HANGING;
	private static PlayerState GAMEOVER;
	private static PlayerState ENDING_LEVEL;
	private static PlayerState ENDLESS_GAMEOVER;
	private static PlayerState PAUSED;

	public float runningAcceleration;
	public float doubleJumpingInitialVelocity;
	public float minJumpingVelocity;
	public float maxJumpingVelocity;
	public float speed1;
	public float speed2;
	public float speed3;
	public float stunningTime;
	public float toSpeed2Time;
	public float toSpeed3Time;
	public float athleteJumpLoadingTime;
	public float jumpingTime;
	public float respawnTime;
	public float invincibilityTime;
	public float blinkTime;
	public float hangSpeed1;
	public float hangSpeed2;
	public float ropeFallingSpeed;
	public int maxNumHearts;
	public Vector2 damageVelocity;
	public Vector3 bouncingDirection;
	public float bouncingSpeed;
	public float bouncingAngularVelocity;
	public float bouncingTime;
	public float stepTimeRun1;
	public float stepTimeRun2;
	public float foolStepTimeRun1;
	public float foolStepTimeRun2;
	public bool revive;
	public float perfectSpecialTolerance;
	public Transform bubbleTransform;
	public float playerZ;

	private Vector3 velocity;
	private Vector3 displacement;
	private Vector3 nextRespawnPoint;
	private float maxRunningSpeed;
	private float speedChangeTimer;
	private float respawnTimer;
	private float invincibilityTimer;
	private float blinkTimer;
	private float jumpingTimer;
	private float endSpecialMove;
	private float gravity;
	private float horizontalAcceleration;
	private float startingZ;
	private float fridgeTriggerX;
	private bool specialMoveActivated;
	private bool isRespawn;
	private bool isInvincible;
	private bool isGrounded;
	private bool endJump;
	private bool switchPenguin;
	private bool actorCollided;
	private bool playTurboSound;
	private float groundedTime;
	private float notGroundedTime;
	private Vector3 fridgeSpawnPosition;
	private byte levelType;
	private int numPoints;
	private int numHearts;
	private bool[] stars;
	private bool perfectGame;
	private bool combo;

	private int numCrocodilesKilled;
	private int numCollectibles;
	private int numBouncingPlatforms;
	private int numPiranhasKilled;
	private int numTriggerPlatforms;
	private int numAnniePerfect;
	private int numAthletePerfect;
	private int numBossPerfect;
	private int numFoolPerfect;

	/// <summary>
	/// One row per penguin, indexed by the PenguinId cast, so the row order in initAnimations
	/// (boss, athlete, annie, fool) must match the enum values.
	/// </summary>
	private ForgeAnimationInfo[,] anim = new ForgeAnimationInfo[4, (int)AnimationId.SPECIAL_MOVE4 + 1];

	//Current animation
	private AnimationId currentAnimationIndex;

	//Current penguin id
	private PenguinId penguinId;

	private Quaternion standardLocalRotation;

	private HangLocators hangLocators;
	private Dust dust;
	private ParticleSystem annieSmTrail;
	private ParticleSystem athleteSmTrail;
	private TrailRenderer trail;
	private Baloon baloon;
	private Barrier barrier;
	private RopeData currentRope;
	private GameObject flower;
	private GameObject shadow;
	private Transform parent;
	private Transform myTransform;

	private string worldMusic;
	private AudioClip fastRunSfx;
	private AudioClip damageSfx;
	private AudioClip deathSfx;
	private AudioClip jumpSfx;
	private AudioClip doubleJumpSfx;
	private AudioClip touchingGroundSfx;
	private AudioClip alertSfx;
	private AudioClip switchSfx;
	private AudioClip perfectSfx;
	private AudioClip moneyPowerSfx;
	private AudioClip narrowSlideSfx;
	private AudioClip rocketJumpSfx;

	private AudioClip[] runSfx;

	private CharacterController controller;
	private new MeshRenderer renderer;
	private AudioSource audioSource;
	private AudioSource turboAudioSource;
	private AudioSource specialMoveSource;
	private ForgeAnimation2d animation;

	private ForgeAnimationInfo flowerDeath;

	//A level just started, player movement speed is updated.
	public void onLevelStart()
	{
		velocity.x = speed3;
		maxRunningSpeed = speed3;
	}

	/// <summary>
	/// Gets the next respawn point x.
	/// </summary>
	/// <returns>The next respawn point x.</returns>
	public float getNextRespawnPointX()
	{
		return nextRespawnPoint.x;
	}

	/// <summary>
	/// Determines whether the player is in damage.
	/// </summary>
	/// <returns><c>true</c> if this instance is in damage otherwise, <c>false</c>.</returns>
	public bool isInDamage()
	{
		return GetCurrentState() == DAMAGE;
	}

	/// <summary>
	/// Determines whether the player is respawning.
	/// </summary>
	/// <returns><c>true</c> if this instance is respawning otherwise, <c>false</c>.</returns>
	public bool isRespawning()
	{
		return isRespawn;
	}

	/// <summary>
	/// Gets the speed.
	/// </summary>
	/// <returns>The speed.</returns>
	public float getSpeed()
	{
		return velocity.x;
	}

	/// <summary>
	/// Gets the vertical speed.
	/// </summary>
	/// <returns>The vertical speed.</returns>
	public float getVerticalSpeed()
	{
		return velocity.y;
	}

	/// <summary>
	/// Determines if a star was found.
	/// </summary>
	/// <param name="index">Index.</param>
	public bool isStarFound(int index)
	{
		return stars[index];
	}

	/// <summary>
	/// Makes the barrier impact effect when hit.
	/// </summary>
	public void barrierImpact()
	{
		barrier.goToImpact ();
		AlohaFSM.gameCamera.shake (ShakeInfoId.INVINCIBILITY);
	}

	/// <summary>
	/// Determines whether the player killed the game on perfect.
	/// </summary>
	/// <returns><c>true</c> if this instance is perfect game; otherwise, <c>false</c>.</returns>
	public bool isPerfectGame()
	{
		return perfectGame;
	}

	/// <summary>
	/// Updates the crocodiles killed counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateCrocodilesKilledCounter()
	{
		// The counters stop at their achievement threshold, so each achievement unlocks exactly
		// once.
		if (numCrocodilesKilled < 30) {
			numCrocodilesKilled++;
			if (numCrocodilesKilled == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.MY_NEW_BOOTS);
			}
		}
	}

	/// <summary>
	/// Gets the number of crocodiles killed.
	/// </summary>
	/// <returns>The number crocodiles killed.</returns>
	public int getNumCrocodilesKilled()
	{
		return numCrocodilesKilled;
	}

	/// <summary>
	/// Updates the collectibles counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateCollectiblesCounter()
	{
		if (numCollectibles < 1000) {
			numCollectibles++;
			// The 100 milestone is unlocked on the way up; counting stops at 1000.
			if (numCollectibles == 100) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.FRESHNESS);
			} else if (numCollectibles == 1000) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.SO_SWEET);
			}
		}
	}

	/// <summary>
	/// Gets the number of collectibles collected.
	/// </summary>
	/// <returns>The number collectibles.</returns>
	public int getNumCollectibles()
	{
		return numCollectibles;
	}

	/// <summary>
	/// Updates the bouncing platform counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateBouncingPlatformCounter()
	{
		if (numBouncingPlatforms < 30) {
			numBouncingPlatforms++;
			if (numBouncingPlatforms == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.HAVING_FUN);
			}
		}
	}

	/// <summary>
	/// Gets the number of bouncing platforms.
	/// </summary>
	/// <returns>The number bouncing platforms.</returns>
	public int getNumBouncingPlatforms()
	{
		return numBouncingPlatforms;
	}

	/// <summary>
	/// Updates the piranhas killed counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updatePiranhasKilledCounter()
	{
		if (numPiranhasKilled < 30) {
			numPiranhasKilled++;
			if (numPiranhasKilled == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.THANKS_FOR_ALL_THE_FISH);
			}
		}
	}

	/// <summary>
	/// Gets the number of piranhas killed.
	/// </summary>
	/// <returns>The number piranhas killed.</returns>
	public int getNumPiranhasKilled()
	{
		return numPiranhasKilled;
	}

	/// <summary>
	/// Updates the trigger platform counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateTriggerPlatformCounter()
	{
		if (numTriggerPlatforms < 100) {
			numTriggerPlatforms++;
			if (numTriggerPlatforms == 100) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.ENGINEER);
			}
		}
	}

	/// <summary>
	/// Gets the number of trigger platforms used.
	/// </summary>
	/// <returns>The number trigger platforms.</returns>
	public int getNumTriggerPlatforms()
	{
		return numTriggerPlatforms;
	}

	/// <summary>
	/// Updates the annie perfect counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateAnniePerfectCounter()
	{
		if (numAnniePerfect < 30) {
			numAnniePerfect++;
			if (numAnniePerfect == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.DUST);
			}
		}
	}

	/// <summary>
	/// Gets the number of annie perfects.
	/// </summary>
	/// <returns>The number annie perfect.</returns>
	public int getNumAnniePerfect()
	{
		return numAnniePerfect;
	}

	/// <summary>
	/// Updates the athlete perfect counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateAthletePerfectCounter()
	{
		if (numAthletePerfect < 30) {
			numAthletePerfect++;
			if (numAthletePerfect == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.PARKOUR_PARKOUR);
			}
		}
	}

	/// <summary>
	/// Gets the number of athlete perfects.
	/// </summary>
	/// <returns>The number athlete perfect.</returns>
	public int getNumAthletePerfect()
	{
		return numAthletePerfect;
	}

	/// <summary>
	/// Updates the boss perfect counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateBossPerfectCounter()
	{
		if (numBossPerfect < 30) {
			numBossPerfect++;
			if (numBossPerfect == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.LIKE_A_BOSS);
			}
		}
	}

	/// <summary>
	/// Gets the number of boss perfects.
	/// </summary>
	/// <returns>The number boss perfect.</returns>
	public int getNumBossPerfect()
	{
		return numBossPerfect;
	}

	/// <summary>
	/// Updates the fool perfect counter.
	/// Adds achievement if reachs enough progress.
	/// </summary>
	public void updateFoolPerfectCounter()
	{
		if (numFoolPerfect < 30) {
			numFoolPerfect++;
			if (numFoolPerfect == 30) {
				AlohaFSM.gameState.UnlockAchievement (AchievementId.FOOL);
			}
		}
	}

	/// <summary>
	/// Gets the number of fool perfects.
	/// </summary>
	/// <returns>The number fool perfect.</returns>
	public int getNumFoolPerfect()
	{
		return numFoolPerfect;
	}

	/// <summary>
	/// Sets and plays an audio source.
	/// </summary>
	/// <param name="clip">Audio clip.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private void playSound(AudioClip clip, bool loop = false)
	{
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.Play ();
	}

	/// <summary>
	/// Sets and plays an audio source for special moves.
	/// </summary>
	/// <param name="clip">Audio clip.</param>
	private void playSpecialMoveSound(AudioClip clip)
	{
		specialMoveSource.clip = clip;
		specialMoveSource.Play ();
	}

	/// <summary>
	/// On application pause event.
	/// Override FSM behaviour.
	/// </summary>
	/// <param name="paused">If set to <c>true</c> paused.</param>
	private void OnApplicationPause(bool paused)
	{
		// Before Start, currentState is null and the in-game GUI is not ready, so pause events are
		// ignored then.
		if(paused && currentState != PAUSED && currentState != null)
		{
			//If it's still null it means it's the first level of the game session
			//and invoking the gui state will throw a NPE
			LevelFSM.ingameGuiState.OnApplicationPause ();
		}
	}

	/// <summary>
	/// On Unity script instance awake event.
	/// </summary>
	private void Awake()
	{
		controller = GetComponent<CharacterController> ();
		renderer = GetComponent<MeshRenderer> ();
		AudioSource[] audioSources = GetComponents<AudioSource> ();
		// The component order matters: the first AudioSource is general sfx, the second special
		// moves, the third turbo.
		audioSource = audioSources [0];
		specialMoveSource = audioSources [1];
		turboAudioSource = audioSources [2];
	}

	/// <summary>
	/// Initializes the object's variables.
	/// </summary>
	private void Start()
	{
		//Variables
		velocity.Set(0.0f, 0.0f, 0.0f);
		displacement.Set(0.0f, 0.0f, 0.0f);
		maxRunningSpeed = speed1;
		speedChangeTimer = 0.0f;
		respawnTimer = 0.0f;
		invincibilityTimer = 0.0f;
		blinkTimer = 0.0f;
		specialMoveActivated = false;
		isRespawn = false;
		isInvincible = false;
		isGrounded = false;
		endJump = switchPenguin = false;
		playTurboSound = false;
		groundedTime = 0.0f;
		
		//Store standard rotation
		standardLocalRotation = transform.localRotation;

		//Random first penguin on certain levels
		if (LevelFSM.currentLevel.name == "Antarctic_01") {
			// The modulo keeps the id below 3 here and below 4 otherwise; the index must stay a
			// valid row of anim.
			penguinId = (PenguinId)(Random.Range (0, 30) % 3);
		} else {
			penguinId = (PenguinId)(Random.Range (0, 40) % 4);
		}

		//Revive on endless mode when the coin is clicked
		revive = false;

		//Store the initial transform
		parent = transform.parent;
		myTransform = transform;
		
		//Hang locators
		GameObject hangLocatorsPrefab = (GameObject)Resources.Load ("Common/Platforms/HangLocators");
		hangLocators = ((GameObject)Instantiate(hangLocatorsPrefab)).GetComponent<HangLocators>();
		
		// dust
		GameObject dustPrefab = null;
		// An unrecognized world name leaves levelType at 0, so the Antarctic assets are used.
		if (LevelFSM.currentWorld.name == "Antarctic") {
			levelType = 0;
		}
		else if(LevelFSM.currentWorld.name == "Jungle") {
			levelType = 1;
		}
		else if(LevelFSM.currentWorld.name == "Desert") {
			levelType = 2;
		}
		if (levelType == 0) {
			dustPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/ICE_snow_floor");
		}
		else if(levelType == 1) {
			dustPrefab = (GameObject)Resources.Load("Worlds/Jungle/Particles/JUNGLE_grass");
		}
		else if(levelType == 2) {
			dustPrefab = (GameObject)Resources.Load("Worlds/Desert/particles/DESERT_powder_floor");
		}
		GameObject fxInstance = (GameObject)Instantiate (dustPrefab);
		fxInstance.transform.parent = transform;
		fxInstance.transform.localPosition = dustPrefab.transform.position;
		dust = fxInstance.GetComponent<Dust>();
		
		//Baloon
		baloon = transform.FindChild("Baloon").gameObject.GetComponent<Baloon>();
		
		//Invincibility trail
		trail = GetComponent<TrailRenderer>();
		trail.enabled = false;

		//FX
		GameObject fx = (GameObject)Resources.Load("Common/Actors/AnnieFlower");
		flower = (GameObject)Instantiate(fx);
		flower.transform.parent = transform;
		Vector3 flowerPosition = transform.position;
		flowerPosition.z -= 0.1f;
		flower.transform.position = flowerPosition;
		flower.SetActive(false);
		
		//Flower death animation
		flowerDeath = ForgeAnimationManager.GetAnimation ("annie_fiore");
		
		//Special move trails
		if (levelType == 0) {
			fx = (GameObject)Resources.Load("Worlds/Antarctic/Particles/ANNIE_special_scia art");
		}
		else if(levelType == 1) {
			fx = (GameObject)Resources.Load("Worlds/Jungle/Particles/ANNIE_special_scia");
		}
		else if(levelType == 2) {
			fx = (GameObject)Resources.Load("Worlds/Desert/particles/ANNIE_special_scia des");
		}
		fxInstance = (GameObject)Instantiate(fx);
		fxInstance.transform.parent = transform;
		fxInstance.transform.localPosition = fx.transform.position;
		annieSmTrail = fxInstance.GetComponent<ParticleSystem>();
		if (levelType == 0) {
			fx = (GameObject)Resources.Load("Worlds/Antarctic/Particles/ATLETA_special art");
		}
		else if(levelType == 1) {
			fx = (GameObject)Resources.Load("Worlds/Jungle/Particles/ATLETA_special");
		}
		else if(levelType == 2) {
			fx = (GameObject)Resources.Load("Worlds/Desert/particles/ATLETA_special des");
		}
		fxInstance = (GameObject)Instantiate(fx);
		fxInstance.transform.parent = transform;
		fxInstance.transform.localPosition = fx.transform.position;
		athleteSmTrail = fxInstance.GetComponent<ParticleSystem>();
		
		//Shadow
		shadow = transform.FindChild ("Shadow").gameObject;
		
		// Gravity is fixed here, and the athlete jump maths depend on it.
		gravity = AppSettings.GRAVITY;
		numPoints = 0;
		numHearts = maxNumHearts;
		
		//Stars
		stars = new bool[AppSettings.STARS_PER_LEVEL];

		if (LevelFSM.currentLevel is LevelState) {
			for (int i = 0; i < 3; i++) {
				stars [i] = ((LevelState)LevelFSM.currentLevel).IsStarFound (i);
			}
		}

		//Animations
		animation = GetComponent<ForgeAnimation2d>();
		initAnimations();
		playAnimation(AnimationId.RUN, true);
		
		//Sounds
		initSounds();

		//World music
		if (levelType == 0){
			worldMusic = "Worlds/Antarctic/Sounds/Musics/alh_m_antarctic";
		}
		else if(levelType == 1){
			worldMusic = "Worlds/Jungle/Sounds/Musics/alh_m_jungle";
		}
		else if(levelType == 2){
			worldMusic = "Worlds/Desert/Sounds/Musics/alh_m_desert";
		}

		//Barrier
		barrier = bubbleTransform.GetComponent<Barrier>();
		
		//Buttons
		LevelFSM.ingameGuiState.SetSwitchButtonActive(false);
		
		//Acceleration and starting depth
		horizontalAcceleration = runningAcceleration;
		startingZ = transform.position.z;
		
		// bouncingDirection is normalised so bouncingSpeed alone sets the crowd-death knock-back
		// speed.
		bouncingDirection.Normalize();
		
		//Controller colliders triggers multiple collision events per frame.
		//We need to detect that and prevent our value systems from
		//doing the same.
		actorCollided = false;

		//Perfect game and combos
		perfectGame = true;
		combo = false;

		//Achievements
		numCrocodilesKilled = AlohaFSM.gameState.NumCrocodilesKilled;
		numCollectibles = AlohaFSM.gameState.NumCollectibles;
		numBouncingPlatforms = AlohaFSM.gameState.NumBouncingPlatforms;
		numPiranhasKilled = AlohaFSM.gameState.NumPiranhasKilled;
		numTriggerPlatforms = AlohaFSM.gameState.NumTriggerPlatforms;
		numAnniePerfect = AlohaFSM.gameState.NumAnniePerfect;
		numAthletePerfect = AlohaFSM.gameState.NumAthletePerfect;
		numBossPerfect = AlohaFSM.gameState.NumBossPerfect;
		numFoolPerfect = AlohaFSM.gameState.NumFoolPerfect;

		//FSM
		RUNNING = new Running();
		RUNNING.setOwner(this);
		JUMPING = new Jumping();
		JUMPING.setOwner(this);
		DOUBLE_JUMPING = new DoubleJumping();
		DOUBLE_JUMPING.setOwner(this);
		DAMAGE = new Damage();
		DAMAGE.setOwner(this);
		STUNNING = new Stunning();
		STUNNING.setOwner(this);
		FALLING_DEATH = new FallingDeath();
		FALLING_DEATH.setOwner(this);
		CROWD_DEATH = new CrowdDeath();
		CROWD_DEATH.setOwner(this);
		SWINGING = new Swinging();
		SWINGING.setOwner(this);
		ANNIE_SPECIAL_MOVE = new AnnieSpecialMove();
		ANNIE_SPECIAL_MOVE.setOwner(this);
		ATHLETE_SPECIAL_MOVE = new AthleteSpecialMove();
		ATHLETE_SPECIAL_MOVE.setOwner(this);
		BONEHEAD_SPECIAL_MOVE = new BoneheadSpecialMove();
		BONEHEAD_SPECIAL_MOVE.setOwner(this);
		HANGING = new Hanging();
		HANGING.setOwner(this);
		GAMEOVER = new GameOver();
		GAMEOVER.setOwner(this);
		PAUSED = new Paused ();
		PAUSED.setOwner (this);
		ENDING_LEVEL = new EndingLevel();
		ENDING_LEVEL.setOwner(this);
		ENDLESS_GAMEOVER = new EndlessGameOver();
		ENDLESS_GAMEOVER.setOwner(this);
		
		// Each level starts in RUNNING and then goes straight into PAUSED, so resuming enters
		// RUNNING with its previous state set to PAUSED.
		initialTransition (RUNNING);
		stateTransition (PAUSED);
	}

	/// <summary>
	/// Initializes the player's animations.
	/// </summary>
	private void initAnimations()
	{
		//Animations are initialized per penguin
		string[] animationPrefixes = new string[] {
			"boss", "athlete",
			"annie", "fool"
		};
		// Only annie, athlete and fool get special-move clips below; the boss row stays empty
		// there.
		for (int i = 0; i < 4; i++) {
			//Animation prefix
			string prefix = animationPrefixes[i];
			
			//Animations
			anim [i,(int)AnimationId.RUN] = ForgeAnimationManager.GetAnimation (prefix + "_run1");
			anim [i,(int)AnimationId.RUN2] = ForgeAnimationManager.GetAnimation (prefix + "_run2");
			anim [i,(int)AnimationId.RUN3] = ForgeAnimationManager.GetAnimation (prefix + "_run3");
			anim [i,(int)AnimationId.TOUCHING_GROUND] = ForgeAnimationManager.GetAnimation (prefix + "_touchingground");
			anim [i,(int)AnimationId.JUMPING_DOWN] = ForgeAnimationManager.GetAnimation (prefix + "_jumping_start");
			anim [i,(int)AnimationId.JUMPING_UP] = ForgeAnimationManager.GetAnimation (prefix + "_jumping_end");
			anim [i,(int)AnimationId.DOUBLE_JUMPING_UP] = ForgeAnimationManager.GetAnimation (prefix + "_doublejumping_start");
			anim [i,(int)AnimationId.DOUBLE_JUMPING_IDLE] = ForgeAnimationManager.GetAnimation (prefix + "_doublejumping_idle");
			anim [i,(int)AnimationId.DOUBLE_JUMPING_DOWN] = ForgeAnimationManager.GetAnimation (prefix + "_doublejumping_fall");
			anim [i,(int)AnimationId.DAMAGE_UP] = ForgeAnimationManager.GetAnimation (prefix + "_damage_start");
			anim [i,(int)AnimationId.DAMAGE_DOWN] = ForgeAnimationManager.GetAnimation (prefix + "_damage_end");
			anim [i,(int)AnimationId.STUNNING_IDLE] = ForgeAnimationManager.GetAnimation (prefix + "_stunning_idle");
			anim [i,(int)AnimationId.STUNNING_END] = ForgeAnimationManager.GetAnimation (prefix + "_stunning_end");
			anim [i,(int)AnimationId.HANGING] = ForgeAnimationManager.GetAnimation (prefix + "_hanging");
			anim [i,(int)AnimationId.CLIMBING] = ForgeAnimationManager.GetAnimation (prefix + "_climbing");
			anim [i,(int)AnimationId.SWINGING_IDLE] = ForgeAnimationManager.GetAnimation (prefix + "_swinging_hang");
			anim [i,(int)AnimationId.SWINGING_START] = ForgeAnimationManager.GetAnimation (prefix + "_swinging_swing");
			anim [i,(int)AnimationId.SWINGING_END] = ForgeAnimationManager.GetAnimation (prefix + "_jumping_start");
			//Death animations
			anim [i,(int)AnimationId.DEATH] = ForgeAnimationManager.GetAnimation (prefix + "_death");
			anim [i,(int)AnimationId.CLEAR1] = ForgeAnimationManager.GetAnimation (prefix + "_clear1");
			anim [i,(int)AnimationId.CLEAR2] = ForgeAnimationManager.GetAnimation (prefix + "_2");
			//Animation for bounces and sarrondins
			anim [i,(int)AnimationId.DEATH_LOOP] = ForgeAnimationManager.GetAnimation (prefix + "_death_loop");
		}
		//Special moves
		anim [2,(int)AnimationId.SPECIAL_MOVE1] = ForgeAnimationManager.GetAnimation ("annie_specialmove_start");
		anim [2,(int)AnimationId.SPECIAL_MOVE2] = ForgeAnimationManager.GetAnimation ("annie_specialmove_idle_1");
		anim [2,(int)AnimationId.SPECIAL_MOVE3] = ForgeAnimationManager.GetAnimation ("annie_specialmove_idle_2");
		anim [2,(int)AnimationId.SPECIAL_MOVE4] = ForgeAnimationManager.GetAnimation ("annie_specialmove_end");
		anim [1,(int)AnimationId.SPECIAL_MOVE1] = ForgeAnimationManager.GetAnimation ("athlete_specialmove_start");
		anim [1,(int)AnimationId.SPECIAL_MOVE2] = ForgeAnimationManager.GetAnimation ("athlete_specialmove_idle");
		anim [1,(int)AnimationId.SPECIAL_MOVE3] = ForgeAnimationManager.GetAnimation ("athlete_specialmove_end");
		anim [1,(int)AnimationId.SPECIAL_MOVE4] = ForgeAnimationManager.GetAnimation ("athlete_specialmove_jumpend");
		anim [3,(int)AnimationId.SPECIAL_MOVE1] = ForgeAnimationManager.GetAnimation ("fool_specialmove_start");
		anim [3,(int)AnimationId.SPECIAL_MOVE2] = ForgeAnimationManager.GetAnimation ("fool_specialmove_idle");
		anim [3,(int)AnimationId.SPECIAL_MOVE3] = ForgeAnimationManager.GetAnimation ("fool_specialmove_end");
	}

	/// <summary>
	/// Initializes the sound clips, using the sounds of the current world.
	/// </summary>
	private void initSounds()
	{
		runSfx = new AudioClip[3];

		if (levelType == 0) {
			runSfx [0] = (AudioClip)Resources.Load ("Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_01");
			runSfx [1] = (AudioClip)Resources.Load ("Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_02");
			runSfx [2] = (AudioClip)Resources.Load ("Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_03");
			touchingGroundSfx = (AudioClip)Resources.Load ("Worlds/Antarctic/Sounds/Effects/alh_s_land_ic");
		}
		else if (levelType == 1) {
			runSfx [0] = (AudioClip)Resources.Load ("Worlds/Jungle/Sounds/Effects/alh_s_step_gr_01");
			runSfx [1] = (AudioClip)Resources.Load ("Worlds/Jungle/Sounds/Effects/alh_s_step_gr_02");
			runSfx [2] = (AudioClip)Resources.Load ("Worlds/Jungle/Sounds/Effects/alh_s_step_gr_03");
			touchingGroundSfx = (AudioClip)Resources.Load ("Worlds/Jungle/Sounds/Effects/alh_s_land_gr");
		}
		else {
			runSfx [0] = (AudioClip)Resources.Load ("Worlds/Desert/Sounds/Effects/alh_s_step_st_01");
			runSfx [1] = (AudioClip)Resources.Load ("Worlds/Desert/Sounds/Effects/alh_s_step_st_02");
			runSfx [2] = (AudioClip)Resources.Load ("Worlds/Desert/Sounds/Effects/alh_s_step_st_03");
			touchingGroundSfx = (AudioClip)Resources.Load ("Worlds/Desert/Sounds/Effects/alh_s_land_st");
		}

		damageSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_damage");
		deathSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_death");
		jumpSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_jump");
		doubleJumpSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_jump_double");
		fastRunSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_turbo");
		alertSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_switch_alert");
		switchSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_switch_ok");
		perfectSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_switch_perfect");
		moneyPowerSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_moneypower");
		narrowSlideSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_narrowslide");
		rocketJumpSfx = (AudioClip)Resources.Load ("Common/Sounds/Effects/alh_s_rocketjump");

		turboAudioSource.clip = fastRunSfx;
	}

	/// <summary>
	/// Gets the player position x.
	/// </summary>
	/// <returns>The position x.</returns>
	public float GetPositionX()
	{
		return myTransform.position.x;
	}

	/// <summary>
	/// Gets the player position.
	/// </summary>
	/// <returns>The position.</returns>
	public Vector2 GetPositionXY()
	{
		return new Vector2(myTransform.position.x, myTransform.position.y);
	}

	/// <summary>
	/// Adds points without showing any feedback on screen.
	/// </summary>
	/// <param name="pointsToAdd">Points to add.</param>
	public void addPointsWithoutFeedback(int pointsToAdd)
	{
		Utils.Log ("--> score normal start {0}, add {1}", numPoints, pointsToAdd);
		numPoints += pointsToAdd;
		LevelFSM.ingameGuiState.updatePoints ();
	}

	/// <summary>
	/// Adds points remarking them with a feedback on screen.
	/// Not to be used in normal gameplay.
	/// </summary>
	/// <param name="pointsToAdd">Points to add.</param>
	public void addPoints(int pointsToAdd)
	{
		Utils.Log ("--> score extra start {0}, add {1}", numPoints, pointsToAdd);
		numPoints += pointsToAdd;
		LevelFSM.ingameGuiState.SpawnPointsFromPlayer (pointsToAdd);
		LevelFSM.ingameGuiState.updatePoints();
	}

	/// <summary>
	/// Gets the number points.
	/// </summary>
	/// <returns>The num points.</returns>
	public int GetNumPoints()
	{
		return numPoints;
	}

	/// <summary>
	/// Resets the number points.
	/// </summary>
	public void ResetNumPoints()
	{
		numPoints = 0;
	}

	/// <summary>
	/// Gets the penguin id.
	/// </summary>
	/// <returns>The penguin id.</returns>
	public PenguinId GetPenguinId()
	{
		return penguinId;
	}

	/// <summary>
	/// Updates the player grounded state.
	/// </summary>
	private void ground()
	{
		isGrounded = true;
		groundedTime = notGroundedTime = 0;
	}

	/// <summary>
	/// Determines whether the player is grounded.
	/// </summary>
	/// <returns><c>true</c> if this instance is grounded; otherwise, <c>false</c>.</returns>
	public bool IsGrounded()
	{
		return isGrounded;
	}

	/// <summary>
	/// Determines whether controller character is grounded.
	/// </summary>
	/// <returns><c>true</c> if controller character is grounded; otherwise, <c>false</c>.</returns>
	public bool IsControllerGrounded()
	{
		return controller.isGrounded;
	}

	/// <summary>
	/// Gets the controller vertical size.
	/// Used by platform to not kill character on side collision.
	/// </summary>
	/// <returns>The controller half height.</returns>
	public float GetColliderHalfHeight()
	{
		return controller.height * 0.5f;
	}

	/// <summary>
	/// On switch button pressed event.
	/// </summary>
	public void OnSwitchButtonPressed()
	{
		switchPenguin = true;
	}

	/// <summary>
	/// Gets the penguin animation.
	/// </summary>
	/// <returns>The animation.</returns>
	/// <param name="penguinId">Penguin identifier.</param>
	/// <param name="animationId">Animation identifier.</param>
	private ForgeAnimationInfo getAnimation(PenguinId penguinId, AnimationId animationId)
	{
		return anim[(int)penguinId, (int)animationId];
	}

	/// <summary>
	/// Plays an animation.
	/// </summary>
	/// <param name="id">Animatiom identifier.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private void playAnimation(AnimationId id, bool loop)
	{
		// Asking for the clip that is already current does nothing, so looping clips can be
		// requested every frame without restarting.
		if (currentAnimationIndex == id) {
			return;
		}

		currentAnimationIndex = id;
		animation.PlayAnimation (getAnimation (penguinId, id), loop);
	}

	/// <summary>
	/// Determines if the specified animation is playing.
	/// </summary>
	/// <returns><c>true</c> if the specified animation is playing; otherwise, <c>false</c>.</returns>
	/// <param name="id">Animation identifier.</param>
	private bool isPlayingAnimation(AnimationId id)
	{
		return currentAnimationIndex == id && animation.IsPlaying ();
	}

	/// <summary>
	/// Updates the change speed timer.
	/// </summary>
	private void updateChangeSpeedTimer()
	{
		speedChangeTimer += Time.deltaTime;
		// Speed only ratchets up: speed1 to speed2 after toSpeed2Time, then speed2 to speed3 after
		// toSpeed3Time more, each time restarting the timer.
		if(maxRunningSpeed == speed3) {
			return;
		}

		if(maxRunningSpeed == speed1
		&& speedChangeTimer >= toSpeed2Time) {
			maxRunningSpeed = speed2;
			speedChangeTimer = 0.0f;
		}
		else if(speedChangeTimer > toSpeed3Time) {
			maxRunningSpeed = speed3;
			speedChangeTimer = 0.0f;
		}
	}

	/// <summary>
	/// Updates the respawn timer.
	/// </summary>
	private void updateRespawnTimer()
	{
		if (!isRespawn) {
			return;
		}

		respawnTimer += Time.deltaTime;
		
		blinkTimer += Time.deltaTime;
		// Respawn and invincibility share blinkTimer, so when both are active it advances twice
		// per frame.
		if (blinkTimer > blinkTime) {
			blinkTimer = 0.0f;
			if (renderer.enabled) {
				renderer.enabled = false;
			}
			else {
				renderer.enabled = true;
			}
		}

		if(respawnTimer >= respawnTime) {
			isRespawn = false;
			respawnTimer = 0.0f;
			renderer.enabled = true;
		}
	}

	/// <summary>
	/// Updates the invincibility timer.
	/// </summary>
	private void updateInvincibilityTimer()
	{
		if (!isInvincible) {
			return;
		}
	
		invincibilityTimer += Time.deltaTime;
		
		blinkTimer += Time.deltaTime;
		if (blinkTimer > blinkTime) {
			blinkTimer = 0.0f;
			if (renderer.enabled) {
				renderer.enabled = false;
			}
			else {
				renderer.enabled = true;
			}
		}

		if(invincibilityTimer >= invincibilityTime) {
			isInvincible = false;
			invincibilityTimer = 0.0f;
			renderer.enabled = true;
			barrier.disable();

			AlohaFSM.musicHandler.SetCurrentMusic (worldMusic);
		}
	}

	/// <summary>
	/// Updates the player grounded state.
	/// </summary>
	private void updateGroundedState()
	{
		if (controller.isGrounded) {
			groundedTime += Time.deltaTime;
			notGroundedTime = 0;
		}
		else {
			notGroundedTime += Time.deltaTime;
			groundedTime = 0;
		}
		// Grounded changes only after about 0.27 s of a steady controller reading, which filters
		// out single-frame contact loss on slopes and edges.
		if (isGrounded && notGroundedTime > 0.266666f) {
			isGrounded = false;
		}
		else if (!isGrounded && groundedTime > 0.266666f) {
			isGrounded = true;
		}
	}

	/// <summary>
	/// Updates the player kinematics.
	/// </summary>
	private void updateKinematic()
	{
		velocity.x += horizontalAcceleration * Time.deltaTime;
		// Horizontal speed is clamped to [0, maxRunningSpeed], so the player never runs backwards,
		// and a speed above the cap, such as after a bounce, is cut back in the same frame.
		velocity.x = Mathf.Clamp(velocity.x, 0, maxRunningSpeed);
		velocity.y += gravity * Time.deltaTime;
		displacement = velocity * Time.deltaTime;
		actorCollided = false;
		controller.Move(displacement);
	}

	/// <summary>
	/// Resets the player's variables.
	/// Used after level loading and after falling death.
	/// </summary>
	private void reset()
	{
		maxRunningSpeed = speed1;
		renderer.enabled = true;
		trail.enabled = false;
		isRespawn = isInvincible = false;
		specialMoveActivated = false;
		respawnTimer = invincibilityTimer = speedChangeTimer = 0.0f;
		horizontalAcceleration = runningAcceleration;
		velocity.x = velocity.y = 0.0f;
		barrier.disable ();
		AlohaFSM.musicHandler.SetCurrentMusic (worldMusic);
		revive = false;
	}

	/// <summary>
	/// Disables the invincibility and athlete ending trail effect.
	/// </summary>
	private void disableSpecialEffects()
	{
		trail.enabled = false;
		baloon.gameObject.SetActive(false);
		barrier.disable();
		athleteSmTrail.Stop();
		annieSmTrail.Stop();
	}

	/// <summary>
	/// Gets the number of player's hit points.
	/// </summary>
	/// <returns>The heart count.</returns>
	public int GetHeartCount()
	{
		return numHearts;
	}

	/// <summary>
	/// On special move pressed or trigger stay event.
	/// </summary>
	/// <param name="actor">Actor.</param>
	/// <param name="other">Collider.</param>
	private ActorState onSpecialMoveStay(Actor actor, Collider other)
	{
		SpecialMoveTrigger specialMoveTrigger = (SpecialMoveTrigger)actor;
		//Player action
		if (Input.GetButtonDown("ChangeCharacter") || switchPenguin) {
			//Update only able to used once per level
			if (!specialMoveActivated) {
				switchPenguin = false;
				specialMoveActivated = true;
				specialMoveTrigger.OnActivate();

				PenguinId oldPenguinId = penguinId;
				bool isPerfect = false;
				switch (actor.id)
				{
				case ActorId.ANNIE_SPECIAL_MOVE:
					penguinId = PenguinId.ANNIE;
					//As it's unable to use jump and double jump simultaneously jump is disabled while using the special move 
					LevelFSM.ingameGuiState.SetJumpButtonActive(false);
					// A perfect switch needs the player to be on the trigger's platform and
					// touching ground. Otherwise points are interpolated by
					// getPlatformRelativeDistance, expected to be in [0, 1], from SM_MIN_POINTS to
					// SM_MAX_POINTS.
					if ((specialMoveTrigger.isOnPlatform (transform.position.x)) && controller.isGrounded) {
						isPerfect = true;
						updateAnniePerfectCounter ();
					}
					break;
				case ActorId.ATHLETE_SPECIAL_MOVE:
					penguinId = PenguinId.ATHLETE;
					if ((specialMoveTrigger.isOnPlatform (transform.position.x)) && controller.isGrounded) {
						LevelFSM.ingameGuiState.SetJumpButtonActive(false);
						isPerfect = true;
						updateAthletePerfectCounter ();
					}
					break;
				case ActorId.BONEHEAD_SPECIAL_MOVE:
					penguinId = PenguinId.BONEHEAD;
					//As it's unable to use jump and double jump simultaneously jump is disabled while using the special move 
					LevelFSM.ingameGuiState.SetJumpButtonActive(false);
					if ((specialMoveTrigger.isOnPlatform (transform.position.x)) && controller.isGrounded) {
						isPerfect = true;
						updateFoolPerfectCounter ();
					}
					break;
				case ActorId.BOSS_SPECIAL_MOVE:
					//If boss from the beginning play an animation and sound here and prevent sound and animation within special move
					penguinId = PenguinId.BOSS;	
					playSound(moneyPowerSfx, false);
					if ((specialMoveTrigger.isOnPlatform (transform.position.x)) && controller.isGrounded) {
						isPerfect = true;
						updateBossPerfectCounter ();
					}
					break;
				}

				if (isPerfect) {
					playSpecialMoveSound (perfectSfx);
					specialMoveTrigger.OnPerfect();
					addPoints(AppSettings.SM_PERFECT_POINTS);
					LevelFSM.ingameGuiState.ShowPerfectBonus();
				} else {
					playSpecialMoveSound(switchSfx);
					float platformRelativeDistance = specialMoveTrigger.getPlatformRelativeDistance(transform.position.x);
					addPoints(Mathf.RoundToInt(Mathf.Lerp(AppSettings.SM_MIN_POINTS, AppSettings.SM_MAX_POINTS, platformRelativeDistance)));
				}

				// A new penguin takes over the current animation slot and keeps the looping state.
				if (oldPenguinId != penguinId) {
					//Keeps animations by keeping track of the animation indexes, but adapting to the new penguin's animations
					animation.PlayAnimation(getAnimation(penguinId, currentAnimationIndex), animation.IsLooping);
				}
			}
		}

		LevelFSM.ingameGuiState.SetSwitchButtonActive(!specialMoveActivated);
		if (specialMoveTrigger.isOnPlatform (transform.position.x)) {
			baloon.showPerfect();
			LevelFSM.ingameGuiState.NotifySwitchButton(true);
		}
		else if (specialMoveTrigger.isBeyondPlatform (transform.position.x) && penguinId != PenguinId.BOSS) {
			baloon.hidePerfect();
			LevelFSM.ingameGuiState.NotifySwitchButton(false);
		}

		//Switch to the special move's ending states
		if (transform.position.x > specialMoveTrigger.getPlatformCenter()) {
			switch (actor.id)
			{
			case ActorId.ANNIE_SPECIAL_MOVE:
				if (penguinId == PenguinId.ANNIE && controller.isGrounded) {
					AnnieSMT annieSpecialMoveTrigger = (AnnieSMT)actor;
					annieSpecialMoveTrigger.disableCollider();
					endSpecialMove = specialMoveTrigger.getEndSpecialMove();
					baloon.hidePerfect();
					return ANNIE_SPECIAL_MOVE;
				}
				break;

			case ActorId.ATHLETE_SPECIAL_MOVE:
				if (penguinId == PenguinId.ATHLETE && controller.isGrounded) {
					AthleteSMT athleteSpecialMoveTrigger = (AthleteSMT)actor;
					endSpecialMove = specialMoveTrigger.getEndSpecialMove();
					float jumpHeight = athleteSpecialMoveTrigger.getJumpHeight();
					
					//A bit of vertical speed to move forward
					//equation = v^2 = v0^2 - 2*a*s where v = 0 m/s
					velocity.y = Mathf.Sqrt (jumpHeight * 2 * -gravity);
					
					//Horizontal speed needed
					//equation = s = v0 + 0.5*a*t^2 where a = 0
					float timeToPeak = (velocity.y + Mathf.Sqrt(velocity.y * velocity.y - 2 * -gravity * (athleteSpecialMoveTrigger.endPoint.position.y - transform.position.y))) / -gravity;

					velocity.x = (athleteSpecialMoveTrigger.endPoint.position.x - transform.position.x) / timeToPeak;
					
					baloon.hidePerfect();
					return ATHLETE_SPECIAL_MOVE;
				}
				break;

			case ActorId.BONEHEAD_SPECIAL_MOVE:
				if (penguinId == PenguinId.BONEHEAD && controller.isGrounded) {
					endSpecialMove = specialMoveTrigger.getEndSpecialMove();
					baloon.hidePerfect();
					return BONEHEAD_SPECIAL_MOVE;
				}
				break;

			case ActorId.BOSS_SPECIAL_MOVE:
				BossSMT bossSpecialMoveTrigger = (BossSMT)actor;
				if (penguinId == PenguinId.BOSS) {
					endSpecialMove = specialMoveTrigger.getEndSpecialMove();
					bossSpecialMoveTrigger.disableBodyguards();
					baloon.showMoney();
				}
				else if (transform.position.x > bossSpecialMoveTrigger.getBodyguardsTriggerTreshold()) {
					bossSpecialMoveTrigger.triggerBodyguards();
				}
				break;
			}
		}

		return null;
	}
}
