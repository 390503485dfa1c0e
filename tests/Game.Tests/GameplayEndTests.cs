/*
 * Plays whole levels end to end through the app's state machine. Enter registers the level scenes,
 * the HUDs and the screens over play, Play and LevelKit.Begin start the run and return the player,
 * and the helpers drop actors relative to the player's current x. Screens builds the GUI objects
 * under the names the assertions and MenuKit presses look up. Each test steps frames until a GUI
 * object or state appears, presses buttons, and then reads saved progress from AlohaFSM.gameState
 * and the flags on LevelFSM.
 */
using System;
using UnityEngine;
using Xunit;
using static MenuKit;

public class GameplayEndTests : EngineTest
{
	// An actor of the level standing dx ahead of the player.
	static T Ahead<T>(ActorId id, float dx, float y = 0.5f, bool trigger = false) where T : Actor
	{
		// x is read from the player at call time, so dx counts from wherever the run has got to; a
		// y of 0.5 with height 1 makes the box span y 0 to 1.
		Vector3 at = new Vector3(LevelFSM.player.transform.position.x + dx, y, 0f);
		GameObject go = LevelKit.Box(typeof(T).Name, at, new Vector3(0.6f, 1f, 10f), trigger);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ForgeAnimation2d>();
		T actor = go.AddComponent<T>();
		actor.id = id;
		return actor;
	}

	static void Coin(float dx)
	{
		Ahead<AnimatedCollectible>(ActorId.BONUS_SMALL, dx);
	}

	static GameObject Label(string name, GameObject parent)
	{
		return Text(name, parent).With<ForgeTextEffect>();
	}

	static void Gui(string scene, string root, Action<GameObject> fill)
	{
		// Registers the builder returned by MenuKit's Scene for the scene name, with root as the
		// name of the root object it passes to fill.
		EngineHost.RegisterScene(scene, Scene(root, fill));
	}

	// What a level loads besides LevelKit.Scenes: the other HUDs, the screens over play, the game-over
	// light and the world's fridge and snow.
	static void Screens()
	{
		EngineHost.RegisterScene("InGameGuiMainBonus", LevelKit.HudScene);
		EngineHost.RegisterScene("InGameGuiMainEndless", () => {
			LevelKit.HudScene();
			// The endless HUD is the normal HUD plus a Distance text with InGamePointDisplay under
			// InGameGuiMainRoot, which G11 compares with the level's distance.
			Text("Distance", GameObject.Find("InGameGuiMainRoot")).With<InGamePointDisplay>();
		});
		EngineHost.PlaceResource("Common/Actors/LightBeamGameOver", new GameObject("LightBeam").With<LightBeamGameOver>());
		GameObject fridge = new GameObject("Fridge").With<Fridge>();
		fridge.AddComponent<CharacterController>().height = 2f;
		fridge.GetComponent<Fridge>().fridgeLocator = Obj("Locator", fridge, 1f).transform;
		Obj("Frigo", fridge).With<Animation>().animation.clip = new AnimationClip { name = "fridgeBounce", length = 0.5f };
		Obj("dust", fridge);
		EngineHost.PlaceResource("Worlds/Antarctic/Actors/Fridge", fridge);
		EngineHost.PlaceResource("Worlds/Antarctic/Particles/ICE_nevischio_modified", new GameObject("Snow"));

		Gui("InGameGuiGameOver", "InGameGuiGameOverRoot", root => {
			GameObject bg = Obj("Background", root);
			Obj("GuiImage", bg).With<ForgeSprite>();
			GameObject element = Obj("GuiElement_ReviveButton", bg);
			// The revive button sits under GuiElement_ReviveButton, which starts inactive along
			// with Restart and Exit, so GameObject.Find gives null for them until the game
			// switches them on; the tests wait on exactly that.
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
			// Pause buttons sit 3 apart from -4.5: Resume at -4.5, Restart -1.5, Option 1.5, Exit
			// 4.5.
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
			Obj("ReviveIcon", root).With<ForgeSprite>().With<ForgeAnimation2d>();
			Label("CountdownText", root);
			Button("DieButton", root, 2f, 0f);
		});
	}

	// The app entering the level (LevelKit's plain blocks) up to its loading screen.
	internal static void Enter(string level)
	{
		LevelKit.PlacePlayer();
		LevelKit.Scenes(level, 12);
		Screens();
		LevelKit.EnterBuilt(level);
	}

	static AlohaPlayer Play(string level)
	{
		Enter(level);
		return LevelKit.Begin();
	}

	static string Says(int id)
	{
		return ForgeTextManager.GetText(id);
	}

	static string Shows(string path)
	{
		// GameObject.Find gives null when nothing matches, which would throw here, so callers
		// first wait for the object to exist.
		return GameObject.Find(path).GetComponent<CCText>().Text;
	}

	static void Star(float dx)
	{
		GameObject star = Ahead<StarCollectible>(ActorId.STAR, dx).gameObject;
		foreach (string part in new[] { "StarBubble", "StarSprite" })
			Obj(part, star).With<MeshRenderer>().With<ForgeAnimation2d>();
	}

	// The end of the level dx ahead: the fridge drops 7 units on and the player runs into it.
	internal static void End(float dx)
	{
		EndLevelTrigger end = Ahead<EndLevelTrigger>(ActorId.END_LEVEL, dx, 1f, true);
		end.fridgeTriggerLocator = Obj("FridgeTrigger", end.gameObject, 2f).transform;
		end.fridgePlaceholder = Obj("FridgePlace", end.gameObject, 7f, 2f).transform;
	}

	static Block Under(float x)
	{
		// Returns the first Block whose start-to-end x range holds x; at a shared boundary,
		// FindObjectsOfType order decides, and null means no loaded block covers x.
		foreach (Block b in UnityEngine.Object.FindObjectsOfType(typeof(Block)))
			if (b.startLocator.position.x <= x && x <= b.endLocator.position.x)
				return b;
		return null;
	}

	[Fact]
	public void G10_GameOverRevivesWithAReviveOrOpensAnUnpaidPurchaseRestartsAndExits()
	{
		AlohaPlayer player = Play("Antarctic_03");
		// Spikes in the way, which end the run here before and after a revive.
		Ahead<Actor>(ActorId.DAMAGE_COLLISION, 15f);
		ShopState shop = AlohaFSM.gameState.shop;
		// The game-over screen appears once the spikes end the run, and CounterText x1 shows the
		// one revive held.
		LevelKit.StepUntil(() => GameObject.Find("ReviveButton") != null);
		Assert.Equal("x1", Shows("CounterText"));
		Assert.Equal(Says(AppSettings.TEXT_ID_SAVE_ME), Shows("ActionText"));
		// The spawn point of the block under the player is read before reviving, because the
		// revive puts the player back within 1 unit ahead of it.
		Vector3 spawn = Under(player.transform.position.x).spawnPoint.position;
		MenuKit.Press("ReviveButton");
		Assert.Equal(0, shop.Revive);
		Assert.Equal(new[] { "InGameGuiMainRoot" }, Shown());
		Assert.Equal("Running", player.GetCurrentState().GetType().Name);
		Assert.Equal(player.maxNumHearts, player.GetHeartCount());
		Assert.InRange(player.transform.position.x - spawn.x, 0f, 1f);

		// At the second death no revive is left: the action text switches to Buy, and the press
		// opens the purchase screen, whose purchase fails unless GoogleIAB.SucceedNextPurchase was
		// called.
		LevelKit.StepUntil(() => GameObject.Find("ReviveButton") != null);
		Assert.Equal(Says(AppSettings.TEXT_ID_BUY), Shows("ActionText"));
		MenuKit.Press("ReviveButton");
		LevelKit.StepUntil(() => GameObject.Find("OkButton") != null);
		Assert.Equal(Says(AppSettings.TEXT_ID_STORE_ERROR_PURCHASE_FAILED), Shows("ErrorText"));
		MenuKit.Press("OkButton");
		Assert.Equal(new[] { "InGameGuiGameOverRoot" }, Array.FindAll(Shown(), r => r != "InGameGuiMainRoot"));
		Assert.Equal(0, shop.Revive);
		Assert.True(LevelFSM.gameOver);
		// A succeeded purchase adds 3 revives, shown as x3, and the button goes back to Save me
		// without spending one.
		GoogleIAB.SucceedNextPurchase();
		MenuKit.Press("ReviveButton");
		LevelKit.StepUntil(() => shop.Revive == 3 && Shows("CounterText") == "x3");
		Assert.Equal(Says(AppSettings.TEXT_ID_SAVE_ME), Shows("ActionText"));

		Level level = LevelFSM.level;
		// Restart goes through the loading screen to a new Level object; the tap-to-start label
		// reaching local y 0 is when Begin can start the run.
		MenuKit.Press("RestartButton");
		Assert.Contains("GuiLoadingLevelRoot", Shown());
		LevelKit.StepUntil(() => GameObject.Find("LoadingTapToStart").transform.localPosition.y == 0f);
		LevelKit.Begin();
		Assert.NotSame(level, LevelFSM.level);
		Ahead<Actor>(ActorId.DAMAGE_COLLISION, 15f);
		// The spikes end the new run as well, and its Exit leaves for the Antarctic world map
		// scene.
		LevelKit.StepUntil(() => GameObject.Find("ExitButton") != null);
		MenuKit.Press("ExitButton");
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void G11_AnEndlessRunMeasuresDistanceWidensDifficultyOffersReviveOrDieAndKeepsBests()
	{
		LevelKit.PlacePlayer();
		((GameObject)Resources.Load("Common/Actors/Player")).GetComponent<AlohaPlayer>().speed3 = 40f;
		LevelKit.Scenes("Antarctic_Endless", 0);
		Crowd closing = ((GameObject)Resources.Load("Worlds/Antarctic/Actors/Crowd")).GetComponent<Crowd>();
		// The crowd is set up on its prefab: no minimum offset and an endless distance window of
		// 300 to 310.
		closing.minOffset = 0f;
		closing.minEndlessDistance = 300f;
		closing.maxEndlessDistance = 310f;
		Screens();
		// Two steps in turn, drawing forever: one from blocks of difficulty 0 to 3, the hardest
		// weighing most, one from blocks of difficulty 1 and 4 alone; the run is measured from the
		// start trigger. The intro draws its first block at random from two.
		ParallaxStep.Choice[] choices = new ParallaxStep.Choice[5];
		for (int d = 0; d < 5; d++) {
			GameObject block = LevelKit.Block("Difficulty" + d);
			block.GetComponent<Block>().difficulty = d;
			// p is a weight: difficulty 3 gets 10000 against 1 for the others, so once the level
			// lets it in it is nearly always drawn, and its first appearance marks when the range
			// widened.
			choices[d] = new ParallaxStep.Choice { block = block, p = d == 3 ? 10000 : 1 };
		}
		GameObject[] intros = { LevelKit.Block("Intro0"), LevelKit.Block("Intro1") };
		EngineHost.RegisterScene("Antarctic_Endless", () => {
			GameObject go = new GameObject("Antarctic_Endless");
			// The root is built inactive so Level, Parallax and the steps are fully wired before
			// SetActive(true) wakes their components.
			go.SetActive(false);
			go.AddComponent<Level>();
			Obj("StartSpawnPoint", go, 0f, 0.61f);
			Obj("CameraYRef", go);
			GameObject layer = Obj("Game", go);
			Obj("Instances", layer);
			Parallax parallax = layer.AddComponent<Parallax>();
			parallax.isGameLayer = true;
			parallax.introBlocks = intros;
			parallax.start = Obj("Step", layer).AddComponent<ParallaxStep>();
			parallax.start.choices = new[] { choices[0], choices[1], choices[2], choices[3] };
			parallax.start.next = Obj("Sparse", layer).AddComponent<ParallaxStep>();
			// The sparse step reuses difficulty 1's block with a Choice of its own at weight 1.
			parallax.start.next.choices = new[] { new ParallaxStep.Choice { block = choices[1].block, p = 1 }, choices[4] };
			parallax.start.next.next = parallax.start;
			LevelKit.Box("Start", new Vector3(10f, 1f, 0f), Vector3.one, true, go.transform).AddComponent<StartLevelTrigger>().id = ActorId.START_LEVEL;
			go.SetActive(true);
		});
		LevelKit.EnterBuilt("Antarctic_Endless");
		// Reseeded after the app's own seeding from the clock: this seed draws the second intro block first.
		UnityEngine.Random.seed = 2;
		AlohaFSM.gameState.shop.ReviveEndless = 1;
		AlohaPlayer player = LevelKit.Begin();
		// Under(1f) finds the block at x 1, which is the first intro block drawn.
		Assert.Equal("Intro1(Clone)", Under(1f).name);
		Coin(15f);
		Level level = LevelFSM.level;
		Transform blocks = GameObject.Find("Antarctic_Endless/Game/Instances").transform;
		int hardest = 0;
		// hardest accumulates through the closure over every Block under Instances at each check,
		// so a block destroyed later still counts once it has been seen.
		Func<bool> hardestSeen = () => {
			foreach (Block b in blocks.GetComponentsInChildren<Block>())
				hardest = Math.Max(hardest, b.difficulty);
			return hardest == 3;
		};
		// Stops after at most 900 frames on either condition; the assertion after it proves it
		// stopped on distance, with nothing above difficulty 2 drawn yet.
		LevelKit.StepUntil(() => hardestSeen() || level.GetPlayerDistance() > 240, 900);
		Assert.Equal(2, hardest);
		LevelKit.StepUntil(hardestSeen);
		Assert.True(level.GetPlayerDistance() >= 250);
		Assert.Equal(level.GetPlayerDistance().ToString(), Shows("Distance"));

		LevelKit.StepUntil(() => GameObject.Find("DieButton") != null);
		// 70 frames into the endless revive screen the countdown reads 4; the 30 points are the
		// one coin's value.
		EngineHost.Step(70);
		Assert.Equal("4", Shows("CountdownText"));
		Assert.Equal(30, player.GetNumPoints());
		// Spends the one endless revive set above; BestScore already holds 30, so the score was
		// saved at this death.
		MenuKit.Press("ReviveButton");
		EndlessLevelState endless = AlohaFSM.gameState.worlds[0].endless;
		Assert.Equal(0, AlohaFSM.gameState.shop.ReviveEndless);
		Assert.Equal(30, endless.BestScore);
		Assert.Equal("Running", player.GetCurrentState().GetType().Name);
		Coin(10f);
		Coin(14f);

		// Second death within 1200 frames with no revive left: the purchase succeeds and shows x1,
		// and DieButton then ends the run anyway.
		LevelKit.StepUntil(() => GameObject.Find("DieButton") != null, 1200);
		GoogleIAB.SucceedNextPurchase();
		MenuKit.Press("ReviveButton");
		LevelKit.StepUntil(() => Shows("CounterText") == "x1");
		Assert.Equal(Says(AppSettings.TEXT_ID_SAVE_ME), Shows("ReviveText"));
		MenuKit.Press("DieButton");
		// Three coins at 30 each give the best score of 60, and the distance past 500 becomes the
		// best distance.
		LevelKit.StepUntil(() => Asked("GuiLevelClearAntarcticEndless"), 400);
		Assert.True(LevelFSM.newBestDistance && LevelFSM.newBestScore);
		Assert.Equal(level.GetPlayerDistance(), endless.BestDistance);
		Assert.True(endless.BestDistance > 500);
		Assert.Equal(60, endless.BestScore);
	}

	[Fact]
	public void G12_PauseFreezesPlayActorsAndLevelOptionsSetVolumesRestartAndExitAskFirst()
	{
		// Jump and landing clips of 0.3 s each, placed under the paths the game loads them from.
		foreach (string sfx in new[] { "Common/Sounds/Effects/alh_s_jump", "Worlds/Antarctic/Sounds/Effects/alh_s_land_ic" })
			EngineHost.PlaceResource(sfx, new AudioClip { name = sfx, length = 0.3f });
		AlohaPlayer player = Play("Antarctic_03");
		EngineHost.Step(30);
		// A jump, whose sound the first pause holds; its landing sound has ended by the second.
		EngineHost.Tap(new Vector2(720f, 320f));
		EngineHost.Step(2);
		Transform[] moving = { player.transform, LevelFSM.crowd.transform, Camera.mainCamera.transform };
		// reach is the furthest end locator of any loaded block; if it doesn't grow while paused,
		// block streaming has stopped too.
		Func<float> reach = () => {
			float end = 0f;
			foreach (Block b in UnityEngine.Object.FindObjectsOfType(typeof(Block)))
				end = Mathf.Max(end, b.endLocator.position.x);
			return end;
		};
		MenuKit.Press("PauseButton");
		Vector3[] frozen = Array.ConvertAll(moving, t => t.position);
		float streamed = reach();
		EngineHost.Step(60);
		Assert.Equal(frozen, Array.ConvertAll(moving, t => t.position));
		Assert.Equal(streamed, reach());

		MenuKit.Press("OptionButton");
		MenuKit.Drag(GameObject.Find("MusicSlider"), 64f);
		MenuKit.Drag(GameObject.Find("SfxSlider"), -64f);
		// Music volume is the slider percentage scaled by 0.01, so 75 gives 0.75; the SFX volume
		// drives AudioListener.volume, which dragging left lowers below 1.
		Assert.Equal(GameObject.Find("MusicSlider").GetComponent<ForgeSliderButton>().percentage * 0.01f, AlohaFSM.gameState.volume.GetMusicVolume(), 4);
		Assert.Equal(AlohaFSM.gameState.volume.GetSfxVolume(), AudioListener.volume, 4);
		Assert.True(AudioListener.volume < 1f);
		MenuKit.Press("BackButton");
		MenuKit.Press("ResumeButton");
		Assert.Equal(new[] { "InGameGuiMainRoot" }, Shown());
		// The presses after resume advance a few frames, in which the player moves between 0.1 and
		// 2 units.
		Assert.InRange(moving[0].position.x - frozen[0].x, 0.1f, 2f);
		LevelKit.StepUntil(() => reach() > streamed);

		// Paused again while the level's fridge drops.
		End(3f);
		LevelKit.StepUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Fridge)) != null);
		Transform fridge = ((Fridge)UnityEngine.Object.FindObjectOfType(typeof(Fridge))).transform;
		MenuKit.Back();
		float dropping = fridge.position.y;
		MenuKit.Press("RestartButton");
		Assert.Contains("InGameGuiConfirmRoot", Shown());
		// NoButton returns to the pause screen and the fridge hasn't moved; it only falls on after
		// Resume.
		MenuKit.Press("NoButton");
		Assert.Contains("InGameGuiPauseRoot", Shown());
		Assert.Equal(dropping, fridge.position.y);
		MenuKit.Press("ResumeButton");
		Assert.True(fridge.position.y < dropping);
		Assert.False(player.audio.isPlaying);
		MenuKit.Back();
		MenuKit.Press("ExitButton");
		// Exit asks for confirmation first, and only YesButton leaves for the world map.
		Assert.False(Asked("GuiWorldMapIce"));
		MenuKit.Press("YesButton");
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void G13_TheFridgeEndsTheLevelRecordingStarsUnlocksAndBestThenTheLevelClearScreen()
	{
		Enter("Antarctic_05");
		GameState state = AlohaFSM.gameState;
		WorldState world = state.worlds[0];
		// i/3 picks levels 0 to 3 and i%3 stars 0 to 2, so i = 7 marks level 2's star 1 and the
		// first four levels end with all three stars.
		for (int i = 0; i < 12; i++)
			world.levels[i / 3].SetStarFound(i % 3, true);
		AlohaPlayer player = LevelKit.Begin();
		// Three stars at 10, 13 and 16 ahead, collected on the way to the end at 25.
		for (int i = 0; i < 3; i++)
			Star(10f + 3f * i);
		End(25f);
		LevelKit.StepUntil(() => Asked("GuiLevelClearAntarctic"), 900);

		Fridge fridge = (Fridge)UnityEngine.Object.FindObjectOfType(typeof(Fridge));
		// When the level is cleared, the fridge's collider and the player's renderer are both off.
		Assert.False(fridge.collider.enabled);
		Assert.False(player.renderer.enabled);
		Assert.True(world.levels[4].AllStarsFound());
		Assert.True(state.GetLevel("Antarctic_Bonus_05").Unlocked && LevelFSM.unlockedBonusLevel);
		Assert.True(world.endless.Unlocked && LevelFSM.unlockedEndlessLevel);
		Assert.False(state.worlds[1].Locked);
		Assert.Null(LevelFSM.unlockedNextWorld);
		Assert.Equal(1500, world.levels[4].BestScore);
		Assert.True(LevelFSM.newBestScore);
		Assert.True(state.GetAchievement(AchievementId.WARM_UP).Unlocked);

		Restart();
		Play("Antarctic_04");
		End(15f);
		LevelKit.StepUntil(() => Asked("GuiLevelClearAntarctic"), 900);
		Assert.Equal("Antarctic_05", LevelFSM.unlockedNextLevel);
		Assert.True(AlohaFSM.gameState.GetLevel("Antarctic_05").Unlocked);
	}

	[Fact]
	public void G14_ABonusLevelSavesOnlyTheStatsAndTheBestScore()
	{
		Play("Antarctic_Bonus_02");
		Coin(10f);
		Coin(14f);
		End(25f);
		LevelKit.StepUntil(() => Asked("GuiLevelClearAntarctic"), 900);
		GameState state = AlohaFSM.gameState;
		// Two coins at 30 points each give the best score of 60.
		Assert.Equal(60, state.GetLevel("Antarctic_Bonus_02").BestScore);
		Assert.True(LevelFSM.newBestScore);
		Assert.Equal(2, state.NumCollectibles);
		Assert.False(state.GetLevel("Antarctic_02").Unlocked || state.worlds[0].endless.Unlocked);
		Assert.True(LevelFSM.unlockedNextLevel == null && !LevelFSM.unlockedBonusLevel && !LevelFSM.unlockedEndlessLevel);
		Assert.False(Array.Exists(state.GetAchievements(), a => a.Unlocked));
	}

	[Fact]
	public void G15_PlayCountersAreSavedWhenTheRunEndsAndAnAchievementUnlocksAtItsThreshold()
	{
		Enter("Antarctic_03");
		GameState game = AlohaFSM.gameState;
		// The player's count starts from the saved 98, so the second coin reaches 100, the
		// FRESHNESS threshold, while the saved counter stays 98 until the run is left.
		game.NumCollectibles = 98;
		AlohaPlayer player = LevelKit.Begin();
		Coin(10f);
		Coin(16f);
		AchievementState freshness = game.GetAchievement(AchievementId.FRESHNESS);
		LevelKit.StepUntil(() => player.getNumCollectibles() == 99);
		Assert.False(freshness.Unlocked);
		LevelKit.StepUntil(() => player.getNumCollectibles() == 100);
		Assert.True(freshness.Unlocked);
		Assert.Equal(98, game.NumCollectibles);

		MenuKit.Press("PauseButton");
		MenuKit.Press("ExitButton");
		MenuKit.Press("YesButton");
		// Exit then Yes ends the run, which is when 100 is written back to the game state.
		Assert.Equal(100, game.NumCollectibles);
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void G16_ThePrototypeComponentPlaysATestBuiltLevelWithoutTheStateMachine()
	{
		LevelKit.PlacePlayer();
		LevelKit.Scenes("Antarctic_03", 0);
		// A floor 200 long from x -10 to 190, with its top at y 0, stands in for LevelKit's
		// blocks.
		LevelKit.Box("Floor", new Vector3(90f, -0.5f, 0f), new Vector3(200f, 1f, 10f));
		GameObject level = new GameObject("Antarctic_03");
		level.SetActive(false);
		// The Prototype component on the level root is what the assertions below rely on for
		// LevelFSM.player, the crowd, the camera and the current level, with no app state flow
		// started.
		level.AddComponent<Prototype>().worldName = "Antarctic";
		level.AddComponent<Level>();
		Obj("CameraYRef", level);
		level.SetActive(true);
		GameObject prefab = (GameObject)Resources.Load("Common/Actors/Player");
		// The player is instantiated straight from the prefab at height 0.6, keeping the prefab's
		// rotation.
		UnityEngine.Object.Instantiate(prefab, new Vector3(0f, 0.6f, 0f), prefab.transform.rotation);
		EngineHost.Step(90);

		AlohaPlayer player = LevelFSM.player;
		Assert.True(player.transform.position.x > 5f);
		Assert.True(player.IsGrounded());
		// The crowd must stay at least 8 units behind the player.
		Assert.True(LevelFSM.crowd.transform.position.x <= player.transform.position.x - 8f);
		Transform camera = AlohaFSM.gameCamera.transform;
		Assert.InRange(camera.position.x - player.transform.position.x, 0f, 10f);
		// BlockDestroyer sits 1000 to the left of the camera, compared to whole units.
		Assert.Equal(-1000f, camera.Find("BlockDestroyer").localPosition.x, 0);
		Assert.Same(AlohaFSM.gameState.GetLevel("Antarctic_03"), LevelFSM.currentLevel);
		Coin(5f);
		LevelKit.StepUntil(() => player.getNumCollectibles() == 1);
		Assert.Equal("30", Shows("CurrentPoints"));
		// Picking up the coin plays alh_s_item_icecream on one of the audio hub's sources.
		Assert.Contains(AlohaFSM.audioHub.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "alh_s_item_icecream");
	}
}
