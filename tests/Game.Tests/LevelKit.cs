/*
 * Fakes the assets and scenes a level run needs by building GameObjects in code, handing them to
 * EngineHost as resources under load paths or as scene builders under scene names, and then drives
 * the app through taps and frame steps. PlacePlayer and Scenes must register everything before
 * EnterBuilt starts the app: Enter chains all three, and Play adds Begin. StepUntil is the waiting
 * primitive every flow uses, and it fails the test when its frame budget runs out. EnterBuilt also
 * writes LevelFSM's current world and level statics, which the run then reads.
 */
using UnityEngine;

// Builds what gameplay tests need of a level: boxes, the scenes LevelFSM loads, and the player
// prefab Level instantiates (Common/Actors/Player) with the assets its Start loads.
public static class LevelKit
{
	/// <summary>
	/// Instantiate returns a copy, so the resource held at the path is left as it was for the next
	/// load.
	/// </summary>
	public static GameObject Spawn(string path)
	{
		return (GameObject)Object.Instantiate(Resources.Load(path));
	}

	/// <summary>
	/// Parent is set before position, so center is a world position. Size is the full extent: size
	/// (10,1,10) at center (5,-0.5,0) spans x 0 to 10, with its top at y 0.
	/// </summary>
	public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = center;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		// A zero local position puts the child exactly on its parent's origin.
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// Per world: dust, then the special-move trails.
	static readonly string[][] PlayerEffects = {
		new[] { "Antarctic/Particles/ICE_snow_floor", "Antarctic/Particles/ANNIE_special_scia art", "Antarctic/Particles/ATLETA_special art" },
		new[] { "Jungle/Particles/JUNGLE_grass", "Jungle/Particles/ANNIE_special_scia", "Jungle/Particles/ATLETA_special" },
		new[] { "Desert/particles/DESERT_powder_floor", "Desert/particles/ANNIE_special_scia des", "Desert/particles/ATLETA_special des" },
	};

	public static void PlacePlayer()
	{
		GameObject hang = new GameObject("HangLocators");
		HangLocators locators = hang.AddComponent<HangLocators>();
		locators.locators = new[] { Child(hang, "L0").transform, Child(hang, "L1").transform, Child(hang, "L2").transform };
		EngineHost.PlaceResource("Common/Platforms/HangLocators", hang);
		foreach (string[] world in PlayerEffects) {
			GameObject dust = new GameObject("Dust");
			dust.AddComponent<ParticleEmitter>();
			dust.AddComponent<Dust>();
			EngineHost.PlaceResource("Worlds/" + world[0], dust);
			// Starts at 1 because index 0 of each world row is the dust, placed above with an
			// emitter and a Dust component rather than a ParticleSystem.
			for (int i = 1; i < world.Length; i++) {
				GameObject trail = new GameObject("Trail");
				trail.AddComponent<ParticleSystem>();
				EngineHost.PlaceResource("Worlds/" + world[i], trail);
			}
		}
		GameObject flower = new GameObject("AnnieFlower");
		flower.AddComponent<ForgeAnimation2d>();
		EngineHost.PlaceResource("Common/Actors/AnnieFlower", flower);

		GameObject player = new GameObject("Player");
		player.tag = "Player";
		CharacterController controller = player.AddComponent<CharacterController>();
		// CharacterController's center defaults to the origin, so a height of 1.2 puts the capsule
		// bottom 0.6 below the player's position. At the 0.61 spawn height that leaves it 0.01
		// above the floor top.
		controller.height = 1.2f;
		controller.radius = 0.4f;
		player.AddComponent<MeshRenderer>();
		for (int i = 0; i < 3; i++)
			player.AddComponent<AudioSource>();
		player.AddComponent<TrailRenderer>();
		player.AddComponent<ForgeAnimation2d>();
		GameObject baloon = Child(player, "Baloon");
		baloon.AddComponent<ForgeAnimation2d>();
		baloon.AddComponent<Baloon>();
		Child(baloon, "BaloonBkg").AddComponent<ForgeAnimation2d>();
		Child(player, "Shadow");
		GameObject bubble = Child(player, "Bubble");
		bubble.AddComponent<ForgeAnimation2d>();
		bubble.AddComponent<Barrier>();
		AlohaPlayer p = player.AddComponent<AlohaPlayer>();
		p.bubbleTransform = bubble.transform;
		p.runningAcceleration = 10f;
		p.speed1 = 6f;
		p.speed2 = 9f;
		p.speed3 = 12f;
		p.toSpeed2Time = 5f;
		p.toSpeed3Time = 5f;
		p.minJumpingVelocity = 6f;
		p.maxJumpingVelocity = 12f;
		p.doubleJumpingInitialVelocity = 10f;
		p.jumpingTime = 0.25f;
		p.stunningTime = 1f;
		p.respawnTime = 2f;
		p.invincibilityTime = 10f;
		p.blinkTime = 0.1f;
		p.maxNumHearts = 3;
		p.damageVelocity = new Vector2(-3f, 8f);
		p.bouncingDirection = new Vector3(-1f, 1f, 0f);
		p.bouncingSpeed = 20f;
		p.bouncingAngularVelocity = 720f;
		p.bouncingTime = 0.5f;
		// The chained assignment gives the normal and fool step times the same value.
		p.stepTimeRun1 = p.foolStepTimeRun1 = 0.3f;
		p.stepTimeRun2 = p.foolStepTimeRun2 = 0.2f;
		// Placed only after every child and field is set, so each copy made from it gets the full
		// setup.
		EngineHost.PlaceResource("Common/Actors/Player", player);
	}

	// What the in-game HUD scene (InGameGuiMain) holds.
	public static void HudScene()
	{
		GameObject root = new GameObject("InGameGuiMainRoot");
		root.AddComponent<ForgeGuiRoot>();
		foreach (string name in new[] { "JumpText", "SwitchText", "CurrentPoints" })
			Child(root, name).AddComponent<CCText>();
		// GameObject.Find searches active objects by name, so this finds the CurrentPoints made by
		// the loop above only while no other active object shares that name.
		GameObject.Find("CurrentPoints").AddComponent<InGamePointDisplay>();
		foreach (string name in new[] { "Bonus1", "Bonus2", "BonusPerfect" }) {
			// Each bonus gets a container with its own BonusText child, and the text is configured
			// through the returned object because three objects share that name.
			GameObject text = Child(Child(root, name), "BonusText");
			text.AddComponent<CCText>();
			text.AddComponent<Animation>();
		}
		foreach (string name in new[] { "JumpButton", "SwitchButton", "PauseButton", "FadeOut" })
			Child(root, name).AddComponent<ForgeSprite>();
		foreach (string name in new[] { "SwitchText", "SwitchButton", "FadeOut" })
			GameObject.Find(name).AddComponent<MeshRenderer>();
		GameObject.Find("SwitchButton").AddComponent<ForgeAnimation2d>();
		GameObject.Find("PauseButton").AddComponent<BoxCollider>();
		GameObject.Find("PauseButton").transform.localPosition = new Vector3(-6f, 4f, 0f);
		GameObject.Find("PauseButton").AddComponent<ForgeTwoStateButton>();
		GameObject.Find("FadeOut").AddComponent<FadeOutManager>().fadeTime = 0.5f;
		// This must follow the MeshRenderer added for FadeOut above, because renderer has nothing
		// to disable until then.
		GameObject.Find("FadeOut").renderer.enabled = false;
		foreach (string row in new[] { "heart", "Star" }) {
			// Counts down so the objects that the first icon looks up already exist. For hearts,
			// i=3 creates heart3, i=2 creates heart2, and i=1 adds InGameGuiHearts and finds both.
			// Names keep their case, so "heart" and "Star" rows need their own lookups.
			for (int i = 3; i >= 1; i--) {
				GameObject go = Child(root, row + i);
				go.AddComponent<ForgeAnimation2d>();
				if (i > 1) {
					go.AddComponent<ForgeOnOffGuiImage>();
				} else if (row == "heart") {
					InGameGuiHearts hearts = go.AddComponent<InGameGuiHearts>();
					hearts.heart2 = GameObject.Find("heart2");
					hearts.heart3 = GameObject.Find("heart3");
				} else {
					InGameGuiStars stars = go.AddComponent<InGameGuiStars>();
					stars.star2 = GameObject.Find("Star2");
					stars.star3 = GameObject.Find("Star3");
				}
			}
		}
	}

	/// <summary>
	/// done is checked before each step, so no frame runs if it already holds. At most frames steps
	/// run, then done is asserted once more.
	/// </summary>
	public static void StepUntil(System.Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
			EngineHost.Step();
		Xunit.Assert.True(done());
	}

	// A 10-unit floor piece, an asset as the level's block prefabs are: its start and end locators
	// (the end is what the BlockDestroyer catches) and a spawn point, as the level's, just above the floor.
	public static GameObject Block(string name)
	{
		GameObject block = new GameObject(name);
		Block b = block.AddComponent<Block>();
		b.startLocator = Child(block, "Start").transform;
		b.spawnPoint = Child(block, "SpawnPoint").transform;
		// At 0.61 the player's 0.6 half-height capsule starts just above the floor, whose top is y
		// 0.
		b.spawnPoint.localPosition = new Vector3(0f, 0.61f, 0f);
		// Box takes a world position, and the block sits at the origin while it is built, so
		// (10,0,0) is also its local position at the block's far edge.
		b.endLocator = Box("End", new Vector3(10f, 0f, 0f), Vector3.one, true, block.transform).transform;
		b.endLocator.tag = "BlockEnd";
		// The floor spans x 0 to 10 with its top at y 0, so consecutive blocks join end to end.
		Box("Floor", new Vector3(5f, -0.5f, 0f), new Vector3(10f, 1f, 10f), false, block.transform).layer = LayerMask.NameToLayer("WalkableLayer");
		EngineHost.PlaceResource("Blocks/" + name, block);
		return block;
	}

	// The scenes a level loads: the loading screen, the level (a Level with its spawn point, camera
	// height reference and game layer, whose intro block runs under the intro and whose chain of
	// steps streams the play), the intro's buttons and fade, the HUD; and the crowd the level makes.
	public static void Scenes(string levelName, int steps)
	{
		GameObject crowd = Box("Crowd", Vector3.zero, new Vector3(1f, 2f, 10f), true);
		crowd.AddComponent<AudioSource>();
		Crowd c = crowd.AddComponent<Crowd>();
		c.id = ActorId.CROWD;
		c.introInitialOffset = c.playInitialOffset = 8f;
		c.minOffset = 3f;
		c.minSpeed = 2f;
		c.maxSpeed = 10f;
		c.verticalSpeed = 5f;
		// The world name is the part before the first underscore, so "Antarctic_01" gives
		// "Worlds/Antarctic/Actors/Crowd". A name with no underscore makes IndexOf return -1, and
		// Substring then throws.
		EngineHost.PlaceResource("Worlds/" + levelName.Substring(0, levelName.IndexOf('_')) + "/Actors/Crowd", crowd);
		// Both blocks are built once here and shared by every load of the level scene.
		GameObject intro = Block("Intro"), plain = Block("Plain");
		EngineHost.RegisterScene(levelName, () => {
			GameObject level = new GameObject(levelName);
			// The level stays inactive while it is built, so Level and Parallax only activate at
			// the end, when their hierarchy and fields are complete.
			level.SetActive(false);
			level.AddComponent<Level>();
			Child(level, "StartSpawnPoint").transform.localPosition = new Vector3(0f, 0.61f, 0f);
			Child(level, "CameraYRef");
			GameObject layer = Child(level, "Game");
			Child(layer, "Instances");
			Parallax parallax = layer.AddComponent<Parallax>();
			parallax.isGameLayer = true;
			parallax.introBlocks = new[] { intro };
			// Each new step is prepended: with steps=3 the chain runs Step2, Step1, then Step0.
			// Every step has the same single choice, so the order makes no difference to play.
			for (int i = 0; i < steps; i++) {
				ParallaxStep step = Child(layer, "Step" + i).AddComponent<ParallaxStep>();
				step.choices = new[] { new ParallaxStep.Choice { block = plain, p = 1 } };
				// The first step created takes whatever start held before the loop as its next.
				step.next = parallax.start;
				parallax.start = step;
			}
			level.SetActive(true);
		});
		EngineHost.RegisterScene("GuiLoadingLevel", MenuKit.Scene("GuiLoadingLevelRoot", root => {
			MenuKit.Obj("ProgressBar", root).AddComponent<ForgeSprite>();
			// The tap text starts 5 units down, and EnterBuilt waits for it to reach y 0.
			MenuKit.Obj("TapText", MenuKit.Obj("LoadingTapToStart", root, 0f, -5f).With<MeshRenderer>()).AddComponent<Animation>();
			for (int i = 1; i <= 3; i++)
				MenuKit.Obj("Tips" + i, root).AddComponent<MeshRenderer>();
		}));
		EngineHost.RegisterScene("InGameGuiIntro", MenuKit.Scene("InGameGuiIntroRoot", root => {
			MenuKit.Button("SkipButton", root, 6f, 4f);
			MenuKit.Button("TapToStart", root, 0f, 0f);
			MenuKit.Obj("FadeIn", root).With<MeshRenderer>().With<ForgeSprite>().AddComponent<FadeOutManager>();
		}));
		// HudScene itself is the builder, so each load of the HUD creates a fresh set.
		EngineHost.RegisterScene("InGameGuiMain", HudScene);
	}

	// The app on the how-to-play page the world map shows before a run, whose tap enters LevelFSM
	// for the level; on to the loading screen waiting for a tap.
	public static void Enter(string levelName = "Antarctic_01", int steps = 12)
	{
		PlacePlayer();
		Scenes(levelName, steps);
		EnterBuilt(levelName);
	}

	// The same for a level whose scenes are registered.
	public static void EnterBuilt(string levelName)
	{
		MenuKit.App("HowToPlay3", "HowToPlay3");
		MenuFSM.SetHowToPlayFromWorldMap();
		// These are set before the tap, because that tap enters LevelFSM for this world and level.
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld(levelName.Substring(0, levelName.IndexOf('_')));
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(levelName);
		EngineHost.Step(5);
		EngineHost.Tap(new Vector2(480f, 320f));
		// Waits until the loading screen's tap prompt has moved up to y 0.
		StepUntil(() => GameObject.Find("LoadingTapToStart") != null && GameObject.Find("LoadingTapToStart").transform.localPosition.y == 0f);
	}

	// Entered, the loading screen tapped, the intro played and its start button tapped: the level plays.
	public static AlohaPlayer Play(string levelName = "Antarctic_01", int steps = 12)
	{
		Enter(levelName, steps);
		return Begin();
	}

	// From the loading screen waiting for a tap to the level playing.
	public static AlohaPlayer Begin()
	{
		// The first tap dismisses the loading screen. The wait then holds until the intro root
		// exists without its skip button.
		EngineHost.Tap(new Vector2(480f, 320f));
		StepUntil(() => GameObject.Find("InGameGuiIntroRoot") != null && GameObject.Find("SkipButton") == null);
		// The second tap hits TapToStart at the intro's center. The wait then holds until the
		// HUD's jump button appears.
		EngineHost.Tap(new Vector2(480f, 320f));
		StepUntil(() => GameObject.Find("JumpButton") != null);
		EngineHost.Step();
		// The player is read from LevelFSM only after one more frame has run.
		return LevelFSM.player;
	}
}
