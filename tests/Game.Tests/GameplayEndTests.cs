using System;
using UnityEngine;
using Xunit;
using static MenuKit;

public class GameplayEndTests : EngineTest
{
	static int blocks;

	// A 20-unit floor piece (an asset, as the level's prefabs are) with its locators and what fill adds.
	static GameObject Block(int difficulty = 0, Action<GameObject> fill = null)
	{
		GameObject go = new GameObject("Block" + difficulty);
		Block block = go.AddComponent<Block>();
		block.difficulty = difficulty;
		block.startLocator = Obj("Start", go).transform;
		block.endLocator = Obj("End", go, 20f).transform;
		block.spawnPoint = Obj("Spawn", go, 2f, 0.6f).transform;
		LevelKit.Box("Floor", new Vector3(10f, -0.5f, 0f), new Vector3(20f, 1f, 10f), false, go.transform);
		if (fill != null)
			fill(go);
		EngineHost.PlaceResource("Blocks/" + ++blocks, go);
		return go;
	}

	static T Actor<T>(GameObject block, ActorId id, float x, float y, bool trigger = false) where T : Actor
	{
		GameObject go = LevelKit.Box(typeof(T).Name, new Vector3(x, y, 0f), new Vector3(0.6f, 1f, 10f), trigger, block.transform);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ForgeAnimation2d>();
		T actor = go.AddComponent<T>();
		actor.id = id;
		return actor;
	}

	static void Coin(GameObject block, float x)
	{
		Actor<AnimatedCollectible>(block, ActorId.BONUS_SMALL, x, 0.5f);
	}

	static void Star(GameObject block, float x)
	{
		GameObject star = Actor<StarCollectible>(block, ActorId.STAR, x, 0.5f).gameObject;
		foreach (string part in new[] { "StarBubble", "StarSprite" })
			Obj(part, star).With<MeshRenderer>().With<ForgeAnimation2d>();
	}

	// The fridge the ending drops; the player runs into it past its locator.
	static void EndTrigger(GameObject block)
	{
		EndLevelTrigger end = Actor<EndLevelTrigger>(block, ActorId.END_LEVEL, 4f, 1f, true);
		end.fridgeTriggerLocator = Obj("FridgeTrigger", block, 6f).transform;
		end.fridgePlaceholder = Obj("FridgePlace", block, 12f, 3f).transform;
	}

	// The level scene: a spawn point, the camera's height reference and the game layer, whose steps
	// hand out the given blocks in turn; an endless level's one step draws from all of them forever.
	static void Level(string name, bool endless, params GameObject[] parts)
	{
		EngineHost.RegisterScene(name, () => {
			GameObject level = new GameObject(name);
			level.SetActive(false);
			level.AddComponent<Level>();
			Obj("StartSpawnPoint", level, 5f, 0.6f);
			Obj("CameraYRef", level);
			GameObject layer = Obj("Game", level);
			Obj("Instances", layer);
			Parallax parallax = layer.AddComponent<Parallax>();
			parallax.isGameLayer = true;
			parallax.introBlocks = new[] { Block() };
			ParallaxStep next = null;
			for (int i = endless ? 0 : parts.Length - 1; i >= 0; i--) {
				ParallaxStep step = Obj("Step" + i, Obj("Steps", layer)).AddComponent<ParallaxStep>();
				GameObject[] choices = endless ? parts : new[] { parts[i] };
				step.choices = Array.ConvertAll(choices, b => new ParallaxStep.Choice { block = b, p = b.GetComponent<Block>().difficulty == 3 ? 1000 : 1 });
				step.next = endless ? step : next;
				next = step;
			}
			parallax.start = next;
			level.SetActive(true);
		});
	}

	static GameObject Label(string name, GameObject parent)
	{
		return Text(name, parent).With<ForgeTextEffect>();
	}

	static GameObject Sprite(string name, GameObject parent)
	{
		return Obj(name, parent).With<ForgeSprite>().With<ForgeAnimation2d>();
	}

	static void Gui(string scene, string root, Action<GameObject> fill)
	{
		EngineHost.RegisterScene(scene, Scene(root, fill));
	}

	// What the level states load: the crowd at the given speed and distance behind, the player at top
	// speed speed3, and the in-game screens.
	static void Scenes(float crowdSpeed, float crowdOffset = 8f, float speed3 = 12f)
	{
		LevelKit.PlacePlayer();
		((GameObject)Resources.Load("Common/Actors/Player")).GetComponent<AlohaPlayer>().speed3 = speed3;
		GameObject crowd = LevelKit.Box("Crowd", Vector3.zero, new Vector3(1f, 2f, 10f), true);
		crowd.AddComponent<AudioSource>();
		Crowd c = crowd.AddComponent<Crowd>();
		c.id = ActorId.CROWD;
		c.introInitialOffset = 8f;
		c.playInitialOffset = crowdOffset;
		c.minOffset = 0f;
		c.minSpeed = c.maxSpeed = c.turboSpeed = crowdSpeed;
		c.verticalSpeed = 5f;
		c.minEndlessDistance = 270f;
		c.maxEndlessDistance = 280f;
		EngineHost.PlaceResource("Worlds/Antarctic/Actors/Crowd", crowd);
		EngineHost.PlaceResource("Common/Actors/LightBeamGameOver", new GameObject("LightBeam").With<LightBeamGameOver>());
		GameObject fridge = new GameObject("Fridge").With<Fridge>();
		fridge.AddComponent<CharacterController>().height = 2f;
		fridge.GetComponent<Fridge>().fridgeLocator = Obj("Locator", fridge, 1f).transform;
		Obj("Frigo", fridge).With<Animation>().animation.clip = new AnimationClip { name = "fridgeBounce", length = 0.5f };
		Obj("dust", fridge);
		EngineHost.PlaceResource("Worlds/Antarctic/Actors/Fridge", fridge);
		EngineHost.PlaceResource("Worlds/Antarctic/Particles/ICE_nevischio_modified", new GameObject("Snow"));

		Gui("GuiLoadingLevel", "GuiLoadingLevelRoot", root => {
			Obj("ProgressBar", root).With<ForgeSprite>();
			Obj("TapText", Obj("LoadingTapToStart", root, 0f, -9f).With<MeshRenderer>()).With<Animation>();
			for (int i = 1; i <= 3; i++)
				Obj("Tips" + i, root).With<MeshRenderer>();
		});
		Gui("InGameGuiIntro", "InGameGuiIntroRoot", root => {
			Button("SkipButton", root, 6f, 4f);
			Button("TapToStart", root, 0f, 0f);
			Obj("FadeIn", root).With<ForgeSprite>().With<FadeOutManager>().GetComponent<FadeOutManager>().fadeTime = 0.1f;
		});
		foreach (string hud in new[] { "InGameGuiMain", "InGameGuiMainBonus", "InGameGuiMainEndless" })
			Gui(hud, "InGameGuiMainRoot", root => {
				Button("PauseButton", root, -6f, 4f);
				foreach (string n in new[] { "JumpText", "SwitchText" })
					Text(n, root);
				foreach (string n in new[] { "CurrentPoints", "Distance" })
					Text(n, root).With<InGamePointDisplay>();
				foreach (string n in new[] { "Bonus1", "Bonus2", "BonusPerfect" })
					Text("BonusText", Obj(n, root)).With<Animation>();
				foreach (string n in new[] { "JumpButton", "SwitchButton", "heart2", "heart3", "Star2", "Star3" })
					Sprite(n, root);
				foreach (string n in new[] { "heart2", "heart3", "Star2", "Star3" })
					root.transform.Find(n).gameObject.AddComponent<ForgeOnOffGuiImage>();
				InGameGuiHearts hearts = Sprite("heart1", root).With<InGameGuiHearts>().GetComponent<InGameGuiHearts>();
				hearts.heart2 = root.transform.Find("heart2").gameObject;
				hearts.heart3 = root.transform.Find("heart3").gameObject;
				InGameGuiStars stars = Sprite("Star1", root).With<InGameGuiStars>().GetComponent<InGameGuiStars>();
				stars.star2 = root.transform.Find("Star2").gameObject;
				stars.star3 = root.transform.Find("Star3").gameObject;
				Obj("FadeOut", root).With<ForgeSprite>().With<FadeOutManager>().GetComponent<FadeOutManager>().fadeTime = 0.1f;
			});
		Gui("InGameGuiGameOver", "InGameGuiGameOverRoot", root => {
			GameObject bg = Obj("Background", root);
			Obj("GuiImage", bg).With<ForgeSprite>();
			GameObject element = Obj("GuiElement_ReviveButton", bg);
			GameObject revive = Button("ReviveButton", element, 0f, 1f);
			Obj("ReviveImage", revive).With<ForgeSprite>();
			Label("ActionText", revive);
			Label("CounterText", revive);
			Button("RestartButton", bg, -3f, -2f).SetActive(false);
			Button("ExitButton", bg, 3f, -2f).SetActive(false);
			Text("LevelCompletedText", bg);
			element.SetActive(false);
		});
		Gui("InGameGuiPurchase", "InGameGuiPurchaseRoot", root => {
			GameObject bg = Obj("Background", root);
			Label("PurchasingText", bg);
			Label("ErrorText", bg);
			Button("OkButton", bg, 0f, -2f).SetActive(false);
		});
		Gui("InGameGuiPause", "InGameGuiPauseRoot", root => {
			string[] buttons = { "ResumeButton", "RestartButton", "OptionButton", "ExitButton" };
			for (int i = 0; i < 4; i++)
				Button(buttons[i], root, -4.5f + 3f * i, 0f);
		});
		Gui("InGameGuiConfirm", "InGameGuiConfirmRoot", root => {
			Button("YesButton", root, -2f, 0f);
			Button("NoButton", root, 2f, 0f);
		});
		Gui("InGameGuiOption", "InGameGuiOptionRoot", root => {
			Slider("MusicSlider", root, -2f, 2f, 4f);
			Slider("SfxSlider", root, -2f, 0f, 4f);
			Button("BackButton", root, -6f, 4f);
		});
		Gui("InGameGuiEndlessRevive", "InGameGuiEndlessReviveRoot", root => {
			GameObject revive = Button("ReviveButton", root, -2f, 0f);
			Label("ReviveText", revive);
			Label("CounterText", revive);
			Sprite("ReviveIcon", root);
			Label("CountdownText", root);
			Button("DieButton", root, 2f, 0f);
		});
	}

	// From the world map's how-to-play page into the level: the loading screen is tapped through
	// and the intro skipped with back.
	static void Play(string level, Action<GameState> progress = null)
	{
		App("HowToPlay3", "HowToPlay3");
		if (progress != null)
			progress(AlohaFSM.gameState);
		MenuFSM.SetHowToPlayFromWorldMap();
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(level);
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld("Antarctic");
		EngineHost.Step(5);
		EngineHost.Tap(new Vector2(100f, 500f));
		var sw = System.Diagnostics.Stopwatch.StartNew(); int f0 = Time.frameCount;
		Launch();
		Console.WriteLine("DBG launch " + sw.ElapsedMilliseconds + "ms " + (Time.frameCount - f0) + " frames");
	}

	static void Launch()
	{
		StepUntil(() => GameObject.Find("LoadingTapToStart") != null && GameObject.Find("LoadingTapToStart").transform.localPosition.y == 0f);
		EngineHost.Tap(new Vector2(100f, 500f));
		StepUntil(() => GameObject.Find("SkipButton") == null && GameObject.Find("TapToStart") != null);
		Touch("TapToStart");
		StepUntil(() => GameObject.Find("PauseButton") != null);
		EngineHost.Step(2);
	}

	static void Stars(GameObject block)
	{
		for (int i = 0; i < 3; i++)
			Star(block, 4f + 3f * i);
	}

	static void Spikes(GameObject block)
	{
		Actor<Actor>(block, ActorId.DAMAGE_COLLISION, 10f, 0.5f);
	}

	static string Says(int id)
	{
		return ForgeTextManager.GetText(id);
	}

	static void StepUntil(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
			EngineHost.Step();
		if (!done()) Console.WriteLine("DBG " + string.Join(",", Shown()) + GameObject.Find("LoadingTapToStart")?.transform.localPosition + string.Join("\n", EngineHost.Log.FindAll(l => !l.StartsWith("Loading"))));
		Assert.True(done());
	}

	// Where the game camera, at any zoom, shows the widget.
	static Vector2 Pixel(string path)
	{
		Camera cam = Camera.mainCamera;
		Vector3 d = (GameObject.Find(path).transform.position - cam.transform.position) * (320f / cam.orthographicSize);
		return new Vector2(480f + d.x, 320f + d.y);
	}

	static void Touch(string path)
	{
		EngineHost.Tap(Pixel(path));
		EngineHost.Step(6);
	}

	static void Slide(string path, float dx)
	{
		Vector2 p = Pixel(path);
		EngineHost.AddTouch(0, TouchPhase.Began, p);
		EngineHost.Step();
		EngineHost.AddTouch(0, TouchPhase.Moved, p + new Vector2(dx, 0f));
		EngineHost.Step();
		EngineHost.AddTouch(0, TouchPhase.Ended, p + new Vector2(dx, 0f));
		EngineHost.Step(2);
	}

	static string Shows(string path)
	{
		return GameObject.Find(path).GetComponent<CCText>().Text;
	}

	[Fact]
	public void G16_ThePrototypeComponentPlaysATestBuiltLevelWithoutTheStateMachine()
	{
		LevelKit.Session("Antarctic_03");
		Scenes(5f);
		LevelKit.Box("Floor", new Vector3(90f, -0.5f, 0f), new Vector3(200f, 1f, 10f));
		GameObject level = new GameObject("Antarctic_03");
		level.SetActive(false);
		level.AddComponent<Prototype>().worldName = "Antarctic";
		level.AddComponent<Level>();
		Obj("CameraYRef", level);
		GameObject prefab = (GameObject)Resources.Load("Common/Actors/Player");
		UnityEngine.Object.Instantiate(prefab, new Vector3(0f, 0.6f, 0f), prefab.transform.rotation);
		level.SetActive(true);
		EngineHost.Step(90);

		AlohaPlayer player = LevelFSM.player;
		Console.WriteLine("DBG " + player.transform.position + " " + player.GetCurrentState() + " " + player.getSpeed() + " " + string.Join("\n", EngineHost.Log.FindAll(l => !l.StartsWith("Loading"))));
		Assert.NotNull(player);
		Assert.True(player.transform.position.x > 5f);
		Assert.True(player.IsGrounded());
		Assert.True(LevelFSM.crowd.transform.position.x <= player.transform.position.x - 8f);
		Transform camera = AlohaFSM.gameCamera.transform;
		Assert.InRange(camera.position.x - player.transform.position.x, 0f, 10f);
		Assert.Equal(-1000f, camera.Find("BlockDestroyer").localPosition.x, 0);
		Assert.Same(AlohaFSM.gameState.GetLevel("Antarctic_03"), LevelFSM.currentLevel);
	}

	[Fact]
	public void G12_PauseFreezesPlayActorsAndLevelOptionsSetVolumesRestartAndExitAskFirst()
	{
		Scenes(5f);
		Level("Antarctic_03", false, Block(), Block(), Block(), Block(), Block(), Block(0, EndTrigger));
		Play("Antarctic_03");
		EngineHost.Step(30);
		Transform[] moving = { LevelFSM.player.transform, LevelFSM.crowd.transform, Camera.mainCamera.transform };
		Transform blocks = GameObject.Find("Antarctic_03/Game/Instances").transform;
		Touch("PauseButton");
		Vector3[] frozen = Array.ConvertAll(moving, t => t.position);
		int count = blocks.childCount;
		EngineHost.Step(60);
		Assert.Equal(frozen, Array.ConvertAll(moving, t => t.position));
		Assert.Equal(count, blocks.childCount);

		Touch("OptionButton");
		Slide("MusicSlider", 64f);
		Slide("SfxSlider", -64f);
		Assert.Equal(GameObject.Find("MusicSlider").GetComponent<ForgeSliderButton>().percentage * 0.01f, AlohaFSM.gameState.volume.GetMusicVolume(), 4);
		Assert.Equal(AlohaFSM.gameState.volume.GetSfxVolume(), AudioListener.volume, 4);
		Assert.True(AudioListener.volume < 1f);
		Touch("BackButton");
		Touch("ResumeButton");
		Assert.Equal(new[] { "InGameGuiMainRoot" }, Shown());
		Assert.InRange(moving[0].position.x - frozen[0].x, 0.1f, 2f);
		StepUntil(() => blocks.childCount > count);

		Touch("PauseButton");
		Touch("RestartButton");
		Assert.Contains("InGameGuiConfirmRoot", Shown());
		Touch("NoButton");
		Assert.Contains("InGameGuiPauseRoot", Shown());
		Touch("ExitButton");
		Assert.False(Asked("GuiWorldMapIce"));
		Touch("YesButton");
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void G10_GameOverRevivesWithAReviveOrOpensAnUnpaidPurchaseRestartsAndExits()
	{
		Scenes(5f, 3f);
		Level("Antarctic_03", false, Block(0, Spikes), Block(), Block(), Block(0, EndTrigger));
		Play("Antarctic_03");
		ShopState shop = AlohaFSM.gameState.shop;
		AlohaPlayer player = LevelFSM.player;
		StepUntil(() => GameObject.Find("ReviveButton") != null);
		Assert.Equal("x1", Shows("CounterText"));
		Assert.Equal(Says(AppSettings.TEXT_ID_SAVE_ME), Shows("ActionText"));
		Vector3 spawn = GameObject.Find("Actor").transform.parent.Find("Spawn").position;
		Touch("ReviveButton");
		Assert.Equal(0, shop.Revive);
		Assert.Equal(new[] { "InGameGuiMainRoot" }, Shown());
		Assert.Equal("Running", player.GetCurrentState().GetType().Name);
		Assert.Equal(player.maxNumHearts, player.GetHeartCount());
		Assert.InRange(player.transform.position.x - spawn.x, 0f, 1f);

		StepUntil(() => GameObject.Find("ReviveButton") != null);
		Assert.Equal(Says(AppSettings.TEXT_ID_BUY), Shows("ActionText"));
		Touch("ReviveButton");
		StepUntil(() => GameObject.Find("OkButton") != null);
		Assert.Equal(Says(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED), Shows("ErrorText"));
		Touch("OkButton");
		Assert.Equal(new[] { "InGameGuiGameOverRoot" }, Array.FindAll(Shown(), r => r != "InGameGuiMainRoot"));
		Assert.Equal(0, shop.Revive);
		Assert.True(LevelFSM.gameOver);
		GoogleIAB.SucceedNextPurchase();
		Touch("ReviveButton");
		StepUntil(() => shop.Revive == 3 && Shows("CounterText") == "x3");
		Assert.Equal(Says(AppSettings.TEXT_ID_SAVE_ME), Shows("ActionText"));

		Level level = LevelFSM.level;
		Touch("RestartButton");
		Assert.Contains("GuiLoadingLevelRoot", Shown());
		Launch();
		Assert.NotSame(level, LevelFSM.level);
		StepUntil(() => GameObject.Find("ExitButton") != null);
		Touch("ExitButton");
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void G13_TheFridgeEndsTheLevelRecordingStarsUnlocksAndBestThenTheLevelClearScreen()
	{
		Scenes(5f);
		Level("Antarctic_05", false, Block(0, Stars), Block(), Block(0, EndTrigger));
		Play("Antarctic_05", state => {
			for (int i = 0; i < 12; i++)
				state.worlds[0].levels[i / 3].SetStarFound(i % 3, true);
		});
		GameState state = AlohaFSM.gameState;
		WorldState world = state.worlds[0];
		var sw = System.Diagnostics.Stopwatch.StartNew(); int f0 = Time.frameCount;
		StepUntil(() => Asked("GuiLevelClearAntarctic"), 900);
		Console.WriteLine("DBG end " + sw.ElapsedMilliseconds + "ms " + (Time.frameCount - f0) + " frames");

		Fridge fridge = (Fridge)UnityEngine.Object.FindObjectOfType(typeof(Fridge));
		Assert.False(fridge.collider.enabled);
		Assert.False(LevelFSM.player.renderer.enabled);
		Assert.True(world.levels[4].AllStarsFound());
		Assert.True(state.GetLevel("Antarctic_Bonus_05").Unlocked && LevelFSM.unlockedBonusLevel);
		Assert.True(world.endless.Unlocked && LevelFSM.unlockedEndlessLevel);
		Assert.False(state.worlds[1].Locked);
		Assert.Null(LevelFSM.unlockedNextWorld);
		Assert.Equal(1500, world.levels[4].BestScore);
		Assert.True(LevelFSM.newBestScore);
		Assert.True(state.GetAchievement(AchievementId.WARM_UP).Unlocked);
	}
}
