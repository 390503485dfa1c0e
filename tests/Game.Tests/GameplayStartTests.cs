/*
 * Drives a level from loading through its intro to the tapped start, then checks running play: the
 * speed ramp and how damage resets it, blocks streamed in ahead and dropped behind, the crowd
 * following, and the camera framing the floors under it. Two tests build hand-placed obstacles a
 * fixed distance ahead of the player, a bounce pad, platforms, a ledge and special-move triggers,
 * and follow the player across them by position and state. The SpecialMove helper registers every
 * resource its trigger loads before building the platform and zone, and a test that plays a second
 * level calls Restart first.
 */
using UnityEngine;
using Xunit;

public class GameplayStartTests : EngineTest
{
	[Fact]
	public void G1_ALevelLoadsInitsPlaysItsIntroAndATapStartsPlayWithPlayerCrowdAndHudJoined()
	{
		// Entering a level shows only the loading screen; there is no player until the first tap.
		LevelKit.Enter();
		Assert.NotNull(GameObject.Find("GuiLoadingLevelRoot"));
		Level level = (Level)Object.FindObjectOfType(typeof(Level));
		Assert.NotNull(level);
		Assert.Null(Object.FindObjectOfType(typeof(AlohaPlayer)));

		EngineHost.Tap(new Vector2(480f, 320f));
		LevelKit.StepUntil(() => GameObject.Find("InGameGuiIntroRoot") != null);
		AlohaPlayer player = LevelFSM.player;
		Assert.Same(level, LevelFSM.level);
		Assert.Same(Object.FindObjectOfType(typeof(AlohaPlayer)), player);
		Assert.Same(Object.FindObjectOfType(typeof(Crowd)), LevelFSM.crowd);
		Assert.True(GameObject.Find("GuiLoadingLevelRoot") == null);

		// The intro ends when its skip button goes away; 30 steps later the player is moving, but
		// more slowly than speed1, and the main HUD has not appeared yet.
		LevelKit.StepUntil(() => GameObject.Find("SkipButton") == null);
		EngineHost.Step(30);
		Assert.InRange(player.getSpeed(), 0.1f, player.speed1);
		Assert.NotNull(Object.FindObjectOfType(typeof(Block)));
		Assert.Null(GameObject.Find("InGameGuiMainRoot"));

		// A second tap starts play: within 3 steps the player is at speed3 and the crowd is 8
		// behind it, an equality that only holds to 0 decimal places.
		EngineHost.Tap(new Vector2(480f, 320f));
		EngineHost.Step(3);
		Assert.Equal(player.speed3, player.getSpeed());
		Assert.Equal(player.transform.position.x - 8f, LevelFSM.crowd.transform.position.x, 0);
		LevelKit.StepUntil(() => LevelFSM.ingameGuiState.GetSceneRoot() != null, 10);
		Assert.Equal("InGameGuiMainRoot", LevelFSM.ingameGuiState.GetSceneRoot().name);
		Assert.True(GameObject.Find("heart3").GetComponent<ForgeOnOffGuiImage>().IsSwitchedOn());
		// The camera leads the player by between 0 and 10 units.
		Assert.InRange(AlohaFSM.gameCamera.transform.position.x - player.transform.position.x, 0f, 10f);
	}

	[Fact]
	public void G2_ThePlayerRunsTheLevelStreamsAndDropsBlocksTheCrowdFollowsAndDamageResetsTheSpeedCap()
	{
		AlohaPlayer player = LevelKit.Play();
		// Both ramp times are shortened to 1 so that the climb back to speed3 fits into the step
		// limits below.
		player.toSpeed2Time = player.toSpeed3Time = 1f;
		Transform crowd = LevelFSM.crowd.transform, camera = AlohaFSM.gameCamera.transform;
		float x = player.transform.position.x, crowdX = crowd.position.x;
		Object first = Object.FindObjectOfType(typeof(Block));
		// Spikes flush with the floor, taken away once they have hurt.
		GameObject spikes = LevelKit.Box("Spikes", new Vector3(x + 40f, -0.25f, 0f), new Vector3(1f, 0.5f, 10f));
		spikes.AddComponent<Actor>().id = ActorId.DAMAGE_COLLISION;

		// The first block is dropped once the player is more than 25 ahead of its start, by which
		// time later blocks reach more than 9 past the camera.
		LevelKit.StepUntil(() => first == null);
		Assert.True(player.transform.position.x > x + 25f);
		Assert.Equal(player.speed3, player.getSpeed());
		float end = 0f;
		foreach (Block block in Object.FindObjectsOfType(typeof(Block)))
			end = Mathf.Max(end, block.endLocator.position.x);
		Assert.True(end > camera.position.x + 9f);
		Assert.True(crowd.position.x > crowdX + 25f && crowd.position.x < player.transform.position.x);

		// The knockback after the spikes makes the speed negative; the run then resumes at speed1
		// and holds it for 20 steps before climbing to speed2 and speed3.
		LevelKit.StepUntil(() => player.getSpeed() < 0f);
		Assert.Equal(2, player.GetHeartCount());
		Object.Destroy(spikes);
		LevelKit.StepUntil(() => player.getSpeed() == player.speed1);
		EngineHost.Step(20);
		Assert.Equal(player.speed1, player.getSpeed());
		LevelKit.StepUntil(() => player.getSpeed() == player.speed2, 60);
		LevelKit.StepUntil(() => player.getSpeed() == player.speed3, 80);
		Assert.True(crowd.position.x < player.transform.position.x - 1f);

		// Camera surfaces under the floor, too far apart to frame both: the camera sinks as far as the upper
		// one stays in view, here to the level's bottom limit.
		x = player.transform.position.x;
		// The camera surfaces have their tops at -1 and -21, 20 apart, and only the CameraLayer
		// marks them as camera floors.
		foreach (float top in new[] { -1f, -21f })
			LevelKit.Box("CameraFloor", new Vector3(x + 25f, top - 0.5f, 0f), new Vector3(40f, 1f, 10f), true).layer = LayerMask.NameToLayer("CameraLayer");
		LevelKit.StepUntil(() => player.transform.position.x > x + 30f);
		Assert.True(player.IsGrounded());
		Assert.Equal(0f, camera.position.y, 2);
	}

	[Fact]
	public void G4_ABouncePadThrowsThePlayerUpThroughAOneWayPlatformOntoAFallingOneAndALedgeHangsAndClimbsIt()
	{
		AlohaPlayer player = LevelKit.Play();
		ActorState running = player.GetCurrentState();
		Transform p = player.transform;
		float a = p.position.x + 20f, w = a + 34f;
		GameObject bouncer = new GameObject("Base"), top = LevelKit.Child(bouncer, "Top");
		bouncer.tag = "BouncingPlatform_base";
		top.tag = "BouncingPlatform_platform";
		// The clips carry the second names in baseAnimName and topAnimName; the idle names have no
		// clip.
		bouncer.AddComponent<Animation>().clip = new AnimationClip { name = "BASE_BOUNCE", length = 0.3f };
		top.AddComponent<Animation>().clip = new AnimationClip { name = "TOP_BOUNCE", length = 0.3f };
		BouncingPlatform pad = LevelKit.Box("Pad", new Vector3(a, -0.25f, 0f), new Vector3(1f, 0.5f, 10f), false, top.transform).AddComponent<BouncingPlatform>();
		pad.id = ActorId.BOUNCING_PLATFORM;
		pad.bounceFactor = 1f;
		// The test waits for an upward speed above 14, just under the pad's minimum bounce
		// velocity of 15.
		pad.minBounceVelocity = 15f;
		pad.maxBounceVelocity = 20f;
		pad.topAnimName = new[] { "TOP_IDLE", "TOP_BOUNCE" };
		pad.baseAnimName = new[] { "BASE_IDLE", "BASE_BOUNCE" };
		EngineHost.PlaceResource("Worlds/Jungle/Particles/Bounce", new GameObject("Bounce"));
		GameObject oneWay = LevelKit.Box("OneWay", new Vector3(a + 7f, 2f, 0f), new Vector3(12f, 0.5f, 10f));
		// The platform's solid collider starts off; the trigger above it, spanning y 2.25 to 3.25,
		// turns it on, so the player rises through it and then lands at 2.85.
		oneWay.collider.enabled = false;
		LevelKit.Box("Top", new Vector3(a + 7f, 2.75f, 0f), new Vector3(12f, 1f, 10f), true, oneWay.transform).AddComponent<PlatformTrigger>();
		MovingPlatform falling = LevelKit.Box("Falling", new Vector3(a + 20f, 1.25f, 0f), new Vector3(12f, 0.5f, 10f)).AddComponent<MovingPlatform>();
		falling.id = ActorId.MOVING_PLATFORM;
		// After 40 steps the platform has fallen its 1 unit, from y 1.25 to about 0.25.
		falling.movingSpeed = -3f;
		falling.movingDistance = 1f;
		falling.activationDelay = 0.1f;
		falling.triggers = new GameObject[0];
		LevelKit.Box("Wall", new Vector3(w + 3f, 0.75f, 0f), new Vector3(6f, 1.5f, 10f));
		GameObject ledge = new GameObject("Ledge");
		ledge.transform.position = new Vector3(w - 0.5f, 1.5f, 0f);
		ledge.AddComponent<CapsuleCollider>().isTrigger = true;
		ledge.AddComponent<HangCollision>().id = ActorId.HANG_COLLISION;
		// The hang locators are positioned from the ledge, so L0 at x -0.45 puts the hanging
		// player at w - 0.5 - 0.45 = w - 0.95.
		Transform hang = GameObject.Find("HangLocators(Clone)").transform;
		hang.Find("L0").localPosition = new Vector3(-0.45f, -0.6f, 0f);
		hang.Find("L2").localPosition = new Vector3(0.9f, 0.62f, 0f);

		LevelKit.StepUntil(() => player.getVerticalSpeed() > 14f);
		Assert.Equal(1, player.getNumBouncingPlatforms());
		Assert.True(top.animation.IsPlaying("TOP_BOUNCE"));
		LevelKit.StepUntil(() => p.position.y > 3.5f);
		Assert.InRange(p.position.x, a + 1f, a + 13f);
		LevelKit.StepUntil(() => player.IsControllerGrounded());
		// The player's origin stands 0.6 above the surface it stands on: 2.25 + 0.6 here, 0.25 +
		// 0.25 + 0.6 on the falling platform, and 1.5 + 0.6 on the wall.
		Assert.Equal(2.85f, p.position.y, 1);
		Assert.True(oneWay.collider.enabled);

		LevelKit.StepUntil(() => p.position.x > a + 16f && player.IsControllerGrounded());
		EngineHost.Step(40);
		Assert.InRange(falling.transform.position.y, 0.19f, 0.26f);
		Assert.Equal(falling.transform.position.y + 0.85f, p.position.y, 2);
		Assert.InRange(p.position.x, a + 14f, a + 26f);

		LevelKit.StepUntil(() => p.position.x > w - 5.5f);
		// Holding the jump near the wall catches the ledge; releasing it climbs onto the wall,
		// whose top is at 1.5, and the player runs again past x = w.
		EngineHost.AddTouch(0, TouchPhase.Began, new Vector2(720f, 160f));
		LevelKit.StepUntil(() => p.position == hang.Find("L0").position, 60);
		Assert.Equal(w - 0.95f, p.position.x, 2);
		EngineHost.AddTouch(0, TouchPhase.Ended, new Vector2(720f, 160f));
		LevelKit.StepUntil(() => player.GetCurrentState() == running, 60);
		EngineHost.Step(5);
		Assert.True(p.position.x > w && player.IsControllerGrounded());
		Assert.Equal(2.1f, p.position.y, 1);
	}

	// A special move a little ahead: the lights and effects its trigger spawns, its platform at x + 5
	// and its trigger's zone from x - 2 to x + 8, ending at x + 16.
	static T SpecialMove<T>(ActorId id, float x, string particles, params string[] fx) where T : SpecialMoveTrigger
	{
		// Every effect the trigger loads is registered under particles + name before the move is
		// built.
		foreach (string f in fx)
			EngineHost.PlaceResource(particles + f, new GameObject(f));
		foreach (string light in new[] { "SMLightBeam", "SMLightBase" }) {
			GameObject go = new GameObject(light);
			go.AddComponent<MeshRenderer>();
			go.AddComponent<ForgeAnimation2d>();
			SMLightAnim anim = go.AddComponent<SMLightAnim>();
			anim.idleAnimation = "balloon_idle";
			anim.fadeOutAnimation = "balloon_ok";
			EngineHost.PlaceResource("Common/Actors/SpecialMoves/" + light, go);
		}
		GameObject move = new GameObject("SpecialMove"), platform = LevelKit.Child(move, "actionPlatform");
		platform.transform.position = new Vector3(x + 5f, 0f, 0f);
		// The platform's trigger radius is 1.5 around x + 5.
		CapsuleCollider radius = platform.AddComponent<CapsuleCollider>();
		radius.radius = 1.5f;
		radius.isTrigger = true;
		foreach (string place in new[] { "emitterPlaceholder", "lightBeamPlaceholder", "LightBasePlaceholder", "perfectEmitterPlaceholder", "dustEmitterPlaceholder" })
			LevelKit.Child(platform, place);
		// The box is centred at x + 3 and is 10 wide, which gives the zone from x - 2 to x + 8.
		T zone = LevelKit.Box("Zone", new Vector3(x + 3f, 1f, 0f), new Vector3(10f, 2f, 10f), true, move.transform).AddComponent<T>();
		zone.id = id;
		zone.actionPlatform = platform.transform;
		zone.endPoint = LevelKit.Child(move, "End").transform;
		zone.endPoint.position = new Vector3(x + 16f, 0f, 0f);
		return zone;
	}

	[Fact]
	public void G5_SwitchingOnASpecialMovePlatformPicksItsPenguinScoresPerfectAndPerformsTheMove()
	{
		AlohaPlayer player = LevelKit.Play();
		ActorState running = player.GetCurrentState();
		Transform p = player.transform;
		float a = p.position.x + 20f;
		BoneheadSMT zone = SpecialMove<BoneheadSMT>(ActorId.BONEHEAD_SPECIAL_MOVE, a, "Worlds/Antarctic/Particles/", "shine_special art", "star_specialmove art 2", "explosion_special_matto art");
		Column column = LevelKit.Box("Column", new Vector3(a + 11f, 1f, 0f), new Vector3(1f, 2f, 10f), false, zone.transform.parent).AddComponent<Column>();
		column.id = ActorId.COLUMN;
		column.fragments = new Transform[0];
		zone.column = column.transform;

		Assert.NotEqual(PenguinId.BONEHEAD, player.GetPenguinId());
		LevelKit.StepUntil(() => p.position.x > a + 4f);
		// The tap comes one step after the player passes a + 4, inside the platform's radius; it
		// switches the penguin and scores a perfect at once.
		EngineHost.Tap(new Vector2(240f, 160f));
		EngineHost.Step();
		Assert.Equal(PenguinId.BONEHEAD, player.GetPenguinId());
		Assert.Equal(AppSettings.SM_PERFECT_POINTS, player.GetNumPoints());
		Assert.Equal(1, player.getNumFoolPerfect());

		LevelKit.StepUntil(() => player.GetCurrentState() != running);
		// The move stops the player on the platform, between a + 5 and a + 5.5, and running
		// resumes only past the end point at a + 16, by which point the column at a + 11 has lost
		// its collider.
		Assert.InRange(p.position.x, a + 5f, a + 5.5f);
		LevelKit.StepUntil(() => player.GetCurrentState() == running);
		Assert.True(p.position.x > a + 16f);
		Assert.False(column.collider.enabled);

		// The athlete, in a desert, winds up on its platform and leaps a wall to the end.
		Restart();
		player = LevelKit.Play("Desert_01");
		running = player.GetCurrentState();
		p = player.transform;
		a = p.position.x + 20f;
		AthleteSMT leap = SpecialMove<AthleteSMT>(ActorId.ATHLETE_SPECIAL_MOVE, a, "Worlds/Desert/particles/", "shine_special des", "star_specialmove des 2");
		leap.heightPoint = LevelKit.Child(leap.gameObject, "Height").transform;
		leap.heightPoint.localPosition = new Vector3(0f, 0f, 4f);
		// The wall top is at 3, so the rise above 3.5 clears it.
		LevelKit.Box("Wall", new Vector3(a + 11f, 1.5f, 0f), new Vector3(1f, 3f, 10f));

		LevelKit.StepUntil(() => p.position.x > a + 4f);
		EngineHost.Tap(new Vector2(240f, 160f));
		EngineHost.Step();
		Assert.Equal(PenguinId.ATHLETE, player.GetPenguinId());
		Assert.Equal(AppSettings.SM_PERFECT_POINTS, player.GetNumPoints());
		LevelKit.StepUntil(() => player.GetCurrentState() != running);
		Assert.Equal("AthleteSpecialMove", player.GetCurrentState().GetType().Name);
		// The athlete holds its x for 5 steps before it leaps, and it lands between a + 15 and a +
		// 17 standing at 0.6.
		float x = p.position.x;
		EngineHost.Step(5);
		Assert.Equal(x, p.position.x);
		LevelKit.StepUntil(() => p.position.y > 3.5f);
		LevelKit.StepUntil(() => player.GetCurrentState() == running);
		Assert.InRange(p.position.x, a + 15f, a + 17f);
		Assert.Equal(0.6f, p.position.y, 2);
	}
}
