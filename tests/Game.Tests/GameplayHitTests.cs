/*
 * Builds enemies, collectibles, hazards and walls a set distance ahead of the player in a running
 * level, then steps the engine until the player reaches each one and checks points, hearts, player
 * state and what happens to the enemy. The static helpers all place objects relative to
 * LevelFSM.player, so they only work after LevelKit.Play has started a run. Each test checks its
 * results in the order the player meets the objects, and each StepUntil waits for the previous
 * contact to finish before the next assertion. G9 calls Restart for a second, independent run, and
 * every resource that run needs is placed again afterwards.
 */
using UnityEngine;
using Xunit;

public class GameplayHitTests : EngineTest
{
	// A child collider of an enemy: a damaging one (told through a HitRelay) or the stompable one.
	static Transform Part(GameObject enemy, string name, ActorId id, Vector3 offset)
	{
		// The box is parented to the enemy at its position plus offset, and it passes false where
		// the detection areas pass true.
		GameObject go = LevelKit.Box(name, enemy.transform.position + offset, Vector3.one, false, enemy.transform);
		// ActorHitCollision has to provide the Actor that the id is set on, because this branch
		// adds no Actor of its own; jumpOnHit of 10 is the bounce that a stomp on this part gives.
		if (id == ActorId.HIT_COLLISION) {
			go.AddComponent<ActorHitCollision>().jumpOnHit = 10f;
		} else {
			go.AddComponent<HitRelay>();
			go.AddComponent<Actor>();
		}
		// Both branches leave exactly one Actor on the part, so this finds it whichever id was
		// asked for.
		go.GetComponent<Actor>().id = id;
		return go.transform;
	}

	// A point x ahead of the player, at height y.
	static Vector3 Ahead(float x, float y)
	{
		// Every object goes on the z = 0 plane, and its x is measured from wherever the player is
		// at the moment of the call, not from the level's origin.
		return new Vector3(LevelFSM.player.transform.position.x + x, y, 0f);
	}

	static GameObject Enemy(string name, float x, float y, string shadow)
	{
		// The bare root carries the enemy's sprite and animation, and the named shadow child gets
		// its own renderer.
		GameObject go = new GameObject(name);
		go.transform.position = Ahead(x, y);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ForgeAnimation2d>();
		LevelKit.Child(go, shadow).AddComponent<MeshRenderer>();
		return go;
	}

	// A crab x ahead on the floor: its body in front, its stompable head above and behind the body's face.
	static Crab Crab(float x)
	{
		GameObject go = Enemy("Crab", x, 0.55f, "ShadowA");
		Crab crab = go.AddComponent<Crab>();
		crab.restingTime = 100f;
		crab.damage = Part(go, "Damage", ActorId.DAMAGE_COLLISION, Vector3.zero);
		crab.damageHead = Part(go, "DamageHead", ActorId.DAMAGE_COLLISION, Vector3.zero);
		crab.hitHead = Part(go, "HitHead", ActorId.HIT_COLLISION, new Vector3(0.5f, 0.3f, 0f));
		// This detection area is a trigger the size of the body, whereas the monkey's area is
		// sized by the caller.
		crab.detectionArea = LevelKit.Box("DetectionArea", go.transform.position, Vector3.one, true, go.transform).transform;
		return crab;
	}

	// A monkey x ahead on the floor that sees areaWidth units ahead of it and throws vases from its left.
	static Monkey Monkey(float x, float areaWidth)
	{
		// The vase template is registered under the resource path the monkey loads when it throws,
		// so it has to exist before the monkey is created.
		GameObject vase = new GameObject("MonkeyBullet");
		CapsuleCollider capsule = vase.AddComponent<CapsuleCollider>();
		capsule.radius = capsule.height = 0.25f;
		vase.tag = "Bullet";
		vase.AddComponent<MeshRenderer>();
		vase.AddComponent<ForgeAnimation2d>();
		vase.AddComponent<MonkeyBullet>().bulletSpeed = 5f;
		// MonkeyBullet must supply the Actor here, just as ActorHitCollision does in Part, so a
		// vase hurts like any other damaging collider.
		vase.GetComponent<Actor>().id = ActorId.DAMAGE_COLLISION;
		EngineHost.PlaceResource("Worlds/Desert/Actors/MonkeyBullet", vase);

		GameObject go = Enemy("Monkey", x, 0.6f, "ShadowD");
		// The area is centred half its width behind the monkey. With areaWidth 8 it runs from
		// monkey.x - 8 to monkey.x, 4 high, starting 1.4 above the monkey's origin.
		GameObject area = LevelKit.Box("DetectionArea", go.transform.position + new Vector3(-areaWidth * 0.5f, 1.4f, 0f), new Vector3(areaWidth, 4f, 10f), true, go.transform);
		area.AddComponent<DetectionArea>();
		Monkey monkey = go.AddComponent<Monkey>();
		monkey.damage = Part(go, "Damage", ActorId.DAMAGE_COLLISION, Vector3.zero);
		monkey.hit = Part(go, "Hit", ActorId.HIT_COLLISION, new Vector3(0f, 0.6f, 0f));
		monkey.bulletSpawnPoint = LevelKit.Child(go, "BulletSpawnPoint").transform;
		// The spawn point sits one unit to the monkey's left, which is the side the player
		// approaches from.
		monkey.bulletSpawnPoint.localPosition = new Vector3(-1f, 0f, 0f);
		return monkey;
	}

	// An actor standing on the floor x ahead, with a sprite animation on it and on each named part.
	static T Actor<T>(ActorId id, float x, params string[] parts) where T : Actor
	{
		// A 0.6 by 1 box centred at y 0.5 rests its bottom on y 0.
		GameObject go = LevelKit.Box(typeof(T).Name, Ahead(x, 0.5f), new Vector3(0.6f, 1f, 10f));
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ForgeAnimation2d>();
		foreach (string part in parts) {
			GameObject child = LevelKit.Child(go, part);
			child.AddComponent<MeshRenderer>();
			child.AddComponent<ForgeAnimation2d>();
		}
		// The actor is added after its parts exist, so anything its Awake looks up among its
		// children is already there.
		T actor = go.AddComponent<T>();
		actor.id = id;
		return actor;
	}

	[Fact]
	public void G6_RunningIntoCollectiblesScoresCountsFindsAStarAddsHeartsAndMakesInvincible()
	{
		AlohaPlayer player = LevelKit.Play();
		Actor<AnimatedCollectible>(ActorId.BONUS_BIG, 12f);
		Actor<StarCollectible>(ActorId.STAR, 14f, "StarBubble", "StarSprite");
		GameObject spikes = Actor<Actor>(ActorId.DAMAGE_COLLISION, 16f).gameObject;
		Actor<HeartCollectible>(ActorId.HEART, 18f, "HeartBubble", "HeartSprite");
		Actor<HeartCollectible>(ActorId.HEART, 19f, "HeartBubble", "HeartSprite");
		Actor<StaticCollectible>(ActorId.INVINCIBILITY, 21f, "BarrierBubble", "BarrierSprite");
		// This is set before any pickup, so the barrier collected at x = 21 uses the 2-second
		// duration.
		player.invincibilityTime = 2f;

		// The points trace as follows: the big bonus gives 300, the star brings the total to 800,
		// and each heart and the barrier add 350 (1150, 1500, 1850).
		LevelKit.StepUntil(() => player.GetNumPoints() == 300);
		Assert.Equal(1, player.getNumCollectibles());
		LevelKit.StepUntil(() => player.isStarFound(0));
		Assert.Equal(800, player.GetNumPoints());
		// Before this the spikes at x = 16 have cost a heart; they are removed afterwards so that
		// running past x = 16 again after the knockback cannot hurt a second time.
		LevelKit.StepUntil(() => player.GetHeartCount() == 2);
		Object.Destroy(spikes);

		LevelKit.StepUntil(() => player.GetNumPoints() == 1150);
		Assert.Equal(3, player.GetHeartCount());
		LevelKit.StepUntil(() => player.GetNumPoints() == 1500);
		// The second heart still scores but leaves the count at 3, which is the cap.
		Assert.Equal(3, player.GetHeartCount());

		GameObject bubble = player.bubbleTransform.gameObject;
		Assert.False(bubble.activeSelf);
		LevelKit.StepUntil(() => player.GetNumPoints() == 1850);
		Assert.True(bubble.activeSelf);
		// The bubble is still on after 110 steps and off by 130, which brackets the
		// invincibilityTime of 2 set above.
		EngineHost.Step(110);
		Assert.True(bubble.activeSelf);
		EngineHost.Step(20);
		Assert.False(bubble.activeSelf);
		// Only the big bonus counts as a collectible; the star, hearts and barrier do not add to
		// it.
		Assert.Equal(1, player.getNumCollectibles());
	}

	[Fact]
	public void G7_StompsKillAndBounceSideHitsHurtTheInvincibleKnockEnemiesAwayAndAWokenMonkeyThrowsVases()
	{
		AlohaPlayer player = LevelKit.Play();
		// These resources are loaded by path during the run, so they must be placed before any
		// crab is hit.
		EngineHost.PlaceResource("Worlds/Antarctic/Particles/Explosion art", new GameObject("Explosion"));
		ForgeAnimationManager.LoadLibrary("Worlds/Desert/Animations/desert_2");
		// A held jump lands on the first crab, whose bounce lands on the second.
		Crab(6.5f);
		Crab(13.8f);
		Crab(28f);
		Actor<StaticCollectible>(ActorId.INVINCIBILITY, 32f, "BarrierBubble", "BarrierSprite");
		Crab bounced = Crab(35f);
		Monkey monkey = Monkey(50f, 8f);
		// Still blinking when it reaches the crab that hurt it; no longer invincible near the monkey.
		player.respawnTime = 3f;
		player.invincibilityTime = 1f;
		// The jump touch is held for 20 steps before it is released.
		EngineHost.AddTouch(0, TouchPhase.Began, new Vector2(720f, 160f));
		EngineHost.Step(20);
		EngineHost.AddTouch(0, TouchPhase.Ended, new Vector2(720f, 160f));

		// The upward speed checked after each stomp shows the head's bounce; the combo achievement
		// unlocks only on the second stomp in a row.
		LevelKit.StepUntil(() => player.GetNumPoints() == AppSettings.CRAB_POINTS);
		Assert.True(player.getVerticalSpeed() > 5f);
		Assert.False(AlohaFSM.gameState.GetAchievement(AchievementId.C_C_C_COMBO).Unlocked);
		LevelKit.StepUntil(() => player.GetNumPoints() == 2 * AppSettings.CRAB_POINTS);
		Assert.True(player.getVerticalSpeed() > 5f);
		Assert.True(AlohaFSM.gameState.GetAchievement(AchievementId.C_C_C_COMBO).Unlocked);
		Assert.Equal(3, player.GetHeartCount());

		// The crab at x = 28 is met side-on, so it costs a heart instead of dying.
		LevelKit.StepUntil(() => player.isInDamage());
		Assert.Equal(2, player.GetHeartCount());

		Vector3 crabAt = bounced.transform.position;
		// The barrier at x = 32 adds 350. After that, a side hit on the crab at x = 35 still
		// scores the crab's points, throws it more than 1 unit forward and up, and costs no heart.
		LevelKit.StepUntil(() => player.GetNumPoints() == 2 * AppSettings.CRAB_POINTS + 350);
		LevelKit.StepUntil(() => player.GetNumPoints() == 3 * AppSettings.CRAB_POINTS + 350);
		EngineHost.Step(10);
		Assert.True(bounced.transform.position.x > crabAt.x + 1f);
		Assert.True(bounced.transform.position.y > crabAt.y + 1f);
		Assert.Equal(2, player.GetHeartCount());

		// The player is now 9 from the monkey, just short of its 8-wide area, so no vase may exist
		// yet; one must appear within 60 steps of entering.
		LevelKit.StepUntil(() => player.transform.position.x > monkey.transform.position.x - 9f);
		Assert.Null(monkey.GetComponentInChildren<MonkeyBullet>());
		LevelKit.StepUntil(() => monkey.GetComponentInChildren<MonkeyBullet>() != null, 60);
		GameObject vase = monkey.GetComponentInChildren<MonkeyBullet>().gameObject;
		LevelKit.StepUntil(() => player.isInDamage(), 120);
		Assert.Equal(1, player.GetHeartCount());
		// A vase that hits is deactivated and costs the last heart but one.
		Assert.False(vase.activeSelf);
	}

	[Fact]
	public void G8_DamageCostsAHeartBlinksStunsOnLandingAndRunsAgainAndAWallOnlyKnocksBack()
	{
		AlohaPlayer player = LevelKit.Play();
		// The spikes cost a heart, and the wall at x = 22 is met later, after the blinking has
		// ended.
		GameObject spikes = Actor<Actor>(ActorId.DAMAGE_COLLISION, 13f).gameObject;
		LevelKit.Box("Wall", Ahead(22f, 1f), new Vector3(1f, 2f, 10f));
		Renderer look = player.renderer;
		ActorState running = player.GetCurrentState();

		LevelKit.StepUntil(() => player.isInDamage());
		Assert.Equal(2, player.GetHeartCount());
		Assert.True(player.isRespawning());
		Assert.True(player.getSpeed() < 0f);
		Object.Destroy(spikes);
		// The renderer turning off and then on again within 10 steps each is the blink that
		// respawning shows.
		LevelKit.StepUntil(() => !look.enabled, 10);
		LevelKit.StepUntil(() => look.enabled, 10);

		// Once damage ends, the player is grounded in a state other than running and holds its x
		// (to 3 decimals) for 60 steps, which is the stun, before it runs again within 30.
		LevelKit.StepUntil(() => !player.isInDamage(), 60);
		Assert.NotSame(running, player.GetCurrentState());
		Assert.True(player.IsGrounded());
		float stunnedAt = player.transform.position.x;
		EngineHost.Step(60);
		Assert.Equal(stunnedAt, player.transform.position.x, 3);
		LevelKit.StepUntil(() => player.GetCurrentState() == running, 30);

		// After respawning ends, the wall knocks the player back and puts it in damage without
		// costing a heart or starting a new blink.
		LevelKit.StepUntil(() => !player.isRespawning(), 120);
		Assert.True(look.enabled);
		LevelKit.StepUntil(() => player.isInDamage());
		Assert.Equal(2, player.GetHeartCount());
		Assert.False(player.isRespawning());
		Assert.True(player.getSpeed() < 0f);
	}

	[Fact]
	public void G9_FallingIntoADeathColliderRespawnsAfterTheFadeTheLastHeartEndsTheRunAndSoDoesTheCrowdOffScreen()
	{
		AlohaPlayer player = LevelKit.Play();
		EngineHost.PlaceResource("Common/Actors/LightBeamGameOver", new GameObject("LightBeam").With<LightBeamGameOver>());
		// The first block past the intro's without its floor, over a death collider that respawns 8 before it.
		Transform pit = GameObject.Find("Plain(Clone)").transform;
		// Disabling the floor collider of the first Plain block leaves a pit, with the death box
		// 3.5 below the block and 10 wide.
		pit.Find("Floor").collider.enabled = false;
		GameObject bottom = LevelKit.Box("DeathCollision", pit.position + new Vector3(5f, -3.5f, 0f), new Vector3(10f, 1f, 10f));
		DeathCollision death = bottom.AddComponent<DeathCollision>();
		death.id = ActorId.DEATH_COLLISION;
		death.respawnPoint = new GameObject("RespawnPoint").transform;
		death.respawnPoint.position = pit.position + new Vector3(-8f, 0.6f, 0f);
		ActorState running = player.GetCurrentState();
		// A boss move's guard far below, triggered as its zone does: it rises toward the player until the respawn puts it back.
		GameObject guard = LevelKit.Box("Bodyguard", pit.position + new Vector3(0f, -100f, 0f), Vector3.one, true).With<MeshRenderer>().With<ForgeAnimation2d>();
		Bodyguard bodyguard = guard.AddComponent<Bodyguard>();
		bodyguard.maxDisplacement = 0.01f;
		// The guard is stepped once after it is created and only then triggered.
		EngineHost.Step();
		bodyguard.trigger();

		LevelKit.StepUntil(() => player.GetHeartCount() == 2);
		int fellAt = Time.frameCount;
		// When the fall costs the heart, the guard has already risen from its start 100 below the
		// pit.
		Assert.True(guard.transform.position.y > pit.position.y - 100f);
		LevelKit.StepUntil(() => player.transform.position.x < pit.position.x);
		// The respawn comes at least 90 steps after the fall, lands exactly on the respawn point
		// in the same running state, and puts the guard back at its start.
		Assert.True(Time.frameCount - fellAt >= 90);
		Assert.Equal(death.respawnPoint.position, player.transform.position);
		Assert.Same(running, player.GetCurrentState());
		Assert.Equal(pit.position.y - 100f, guard.transform.position.y, 3);

		LevelKit.StepUntil(() => player.GetHeartCount() == 0);
		LevelKit.StepUntil(() => LevelFSM.gameOver);
		// Each fall costs a heart; when the last is gone, the game is over and the player has left
		// the running state.
		Assert.NotSame(running, player.GetCurrentState());

		Restart();
		player = LevelKit.Play();
		// The second run needs the game-over beam resource as well.
		EngineHost.PlaceResource("Common/Actors/LightBeamGameOver", new GameObject("LightBeam").With<LightBeamGameOver>());
		// A wall knocks the player back until the crowd runs it over.
		LevelKit.Box("Wall", Ahead(10f, 1f), new Vector3(1f, 2f, 10f));
		Renderer look = player.renderer;
		// Here the game ends with all 3 hearts: the fade only starts once the player, pushed
		// behind the crowd, is no longer visible.
		LevelKit.StepUntil(() => player.transform.position.x < LevelFSM.crowd.transform.position.x);
		Assert.True(look.isVisible);
		Assert.True(LevelFSM.fadeOutManager.isDisabled());
		LevelKit.StepUntil(() => !look.isVisible);
		Assert.False(LevelFSM.fadeOutManager.isDisabled());
		Assert.Equal(3, player.GetHeartCount());
		Assert.False(LevelFSM.gameOver);
		LevelKit.StepUntil(() => LevelFSM.gameOver);

		// The game-over screen's camera pan, half way as its animation sets it: the layers are told the move.
		AlohaFSM.gameCamera.onGameOver();
		// gameOverPosition is set after onGameOver and takes effect on the next step, when the
		// camera movement handed to LevelFSM is checked.
		AlohaFSM.gameCamera.gameOverPosition = 0.5f;
		EngineHost.Step();
		Assert.Equal(1.1f, LevelFSM.gameCameraMovement.x, 3);
	}
}
