/*
 * Drives the game's menu screens through the scripted engine host and checks what they show and
 * where they lead. Each test builds a scene's object tree with the MenuKit helpers, registers it
 * under the name the menu state loads, starts the app on that state, then steps frames, taps,
 * drags or presses Escape. It checks texts, renderers, positions, game state and the host log. The
 * builders lay out the objects that the game's components find by name. OpenMap and ClearScreen
 * put LevelFSM and the player into the state each screen expects. Game state is changed after App
 * and before the next Step, so the screens read it on their first update.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static MenuKit;

/// <summary>
/// Tests that cover several entry cases call Restart and start the app again before each later
/// case, and fetch game-state objects such as worlds[0] again afterwards instead of reusing the
/// earlier reference.
/// </summary>
public class MenuFlowTests : EngineTest
{
	/// <summary>
	/// Sign and status labels are plain texts with a ForgeTextEffect added on top.
	/// </summary>
	static GameObject Label(string name, GameObject parent)
	{
		return Text(name, parent).With<ForgeTextEffect>();
	}

	static string Shows(string path)
	{
		// Reads the string the CCText currently holds; GameObject.Find returns null for a path it
		// cannot resolve, so a wrong path fails with an exception rather than an assertion.
		return GameObject.Find(path).GetComponent<CCText>().Text;
	}

	static bool Lit(string path)
	{
		// Tests check the renderer rather than the active flag, because many widgets stay active
		// and are only hidden.
		return GameObject.Find(path).renderer.enabled;
	}

	static AudioClip Sound(string name)
	{
		// Loads by name from the effects folder under Resources; Played compares the result by
		// reference, so it must be the same asset the component was given.
		return (AudioClip)Resources.Load("Common/Sounds/Effects/" + name);
	}

	static bool Played(AudioClip clip)
	{
		// True as soon as any source on the audio hub holds the clip, whether or not it is still
		// playing.
		return Array.Exists(AlohaFSM.audioHub.GetComponents<AudioSource>(), s => s.clip == clip);
	}

	// The globe (worlds 60 degrees apart) with a lock cover on each world's image, and a sign per world.
	static void WorldSelection(GameObject root)
	{
		GameObject bg = Obj("Background", root);
		Button("BackButton", Obj("GuiElement_BackButton", root), -6f, 4f);
		// The 8 by 4 collider around the globe's centre receives the taps and drags that Press and
		// Drag aim at the object's position.
		GameObject globe = Obj("WorldBackground", bg).With<BoxCollider>();
		globe.GetComponent<BoxCollider>().size = new Vector3(8f, 4f, 1f);
		AlohaGuiWorldSelector ws = globe.AddComponent<AlohaGuiWorldSelector>();
		Obj("Hand", globe).With<MeshRenderer>().With<ForgeAnimation2d>().With<WorldSelectionHand>();
		// One world step turns the globe by this angle, and the world facing the viewer has a
		// realAngle of 0, which the swipe assertions check.
		ws.worldOffsetAngle = 60f;
		// Drag moves 200 pixels within one frame and counts as a swipe, while the slow drag in M8
		// spreads 250 pixels over 30 frames and does not.
		ws.swipeSpeedThreshold = 1000f;
		ws.lockedTapSound = Sound("alh_s_locked");
		GameObject signs = Obj("SignRoot", bg);
		string[] names = { "Ice", "Jungle", "Desert" };
		for (int i = 0; i < 3; i++)
		{
			AlohaGuiWorld.World world = new AlohaGuiWorld.World();
			world.rotator = Obj(names[i], globe);
			world.image = Obj("Image", world.rotator).With<ForgeSprite>().With<ForgeOnOffGuiImage>();
			GameObject cover = Obj("Lock", world.image).With<MeshRenderer>().With<Animation>().With<WorldLock>();
			// WorldLock uses the game state's world names, which is why the Ice entry carries
			// "Antarctic".
			cover.GetComponent<WorldLock>().world = new[] { "Antarctic", "Jungle", "Desert" }[i];
			// The clip is named so that a refused tap can be seen through the cover's
			// animation.isPlaying.
			cover.animation.clip = new AnimationClip { name = "Lock", length = 1f };
			ForgeGuiBackground back = Obj(names[i] + "Background", bg).With<ForgeGuiBackground>().GetComponent<ForgeGuiBackground>();
			// The signs are 4 units apart: Ice at x -4, Jungle at 0 and Desert at 4.
			GameObject sign = Button(names[i] + "Sign", signs, -4f + 4f * i, 3f).With<Animation>();
			foreach (string n in new[] { "WorldNameText", "StarNumber", "UnlockText", "BuyText" })
				Label(n, sign);
			// The star starts hidden, so the lit star asserted on the Ice sign shows that the
			// screen switched it on.
			Obj("Star", sign).With<MeshRenderer>().renderer.enabled = false;
			GameObject shop = Button("ShopButton", sign, 0f, 0f);
			// The shop button starts hidden for the same reason; the test expects it lit on the
			// Jungle sign.
			shop.renderer.enabled = false;
			Obj("GuiTextNew", shop).SetActive(false);
			// The loop index picks the selector fields, so the order of names here must match ice,
			// jungle, desert.
			if (i == 0) { ws.iceWorld = world; ws.iceBackground = back; }
			if (i == 1) { ws.jungleWorld = world; ws.jungleBackground = back; }
			if (i == 2) { ws.desertWorld = world; ws.desertBackground = back; }
		}
	}

	// A level marker as the map holds it: named as its level, one button per state, on a spot of the map.
	static GameObject Marker(string level, GameObject map, float x, float y)
	{
		// The Spot parent carries the position, so the marker's own world position is the spot's,
		// and the PlayerLocator is compared with it.
		GameObject go = Obj(level, Obj("Spot", map, x, y));
		// All three state buttons sit on the marker's origin; tests press the one for the state
		// they expect, such as Antarctic_04/LockedButton.
		foreach (string b in new[] { "LockedButton", "UnlockedButton", "SelectedButton" })
			Button(b, go, 0f, 0f);
		return go;
	}

	// The Antarctic map: story levels 2 units apart, their bonuses above, the endless below on the right.
	static void WorldMapIce(GameObject root)
	{
		GameObject bg = Obj("Background", root);
		Obj("GuiTextNew", Button("RunButton", Obj("GuiElement_runbutton", bg), 5f, -4f)).With<MeshRenderer>().With<ForgeTextEffect>();
		Button("BackButton", Obj("GuiElement_backbutton", bg), -6f, 4f);
		GameObject status = Obj("LevelStatusRoot", Obj("LevelStatusImage", Obj("GuiElement_levelstatus", bg)));
		Obj("GuiTextNew", Button("BuyButton", status, 3f, -4f)).With<MeshRenderer>().With<ForgeTextEffect>();
		foreach (string n in new[] { "LevelNameText", "EndlessNameText", "BestText", "BestLabel", "BestTextEndless", "BestLabelEndless", "DistText", "DistLabel", "UnlockText", "UnlockLevelText", "UnlockBonusText" })
			Label(n, status);
		GameObject map = Obj("WorldMap", bg);
		// Story levels go at x -5, -3, -1, 1 and 3 on y 0, with each bonus 2 units above its
		// level.
		for (int i = 0; i < 5; i++)
		{
			GameObject level = Marker("Antarctic_0" + (i + 1), map, -5f + 2f * i, 0f);
			for (int k = 0; k < 3; k++)
			{
				// Each level carries three stars, each with found and not-found children for the
				// selector to switch.
				GameObject star = Obj("Star" + k, Obj("GuiElement_star" + k, level)).With<LevelSelectorStar>();
				Obj("FoundStar", star);
				Obj("NotFoundStar", star);
			}
			// After its stars and before the map: each Start reads what the earlier one set up.
			LevelSelector selector = level.AddComponent<LevelSelector>();
			selector.levelName = level.name;
			// Levels are chained by name: Antarctic_01 leads to Antarctic_02, and Antarctic_05 (i
			// 4) has an empty next level.
			selector.nextLevel = i < 4 ? "Antarctic_0" + (i + 2) : "";
			selector.bonus = "Antarctic_Bonus_0" + (i + 1);
			Marker("Antarctic_Bonus_0" + (i + 1), map, -5f + 2f * i, 2f).AddComponent<BonusLevelSelector>().levelName = "Antarctic_Bonus_0" + (i + 1);
		}
		// The endless marker sits alone at (5, -2), below and right of the last story level at x
		// 3.
		Marker("Antarctic_Endless", map, 5f, -2f).With<Animation>().AddComponent<EndlessLevelSelector>().levelName = "Antarctic_Endless";
		map.AddComponent<WorldMap>().world = "Antarctic";
		GameObject locator = Obj("PlayerLocator", bg);
		// The arrow sprite has zero size, so it draws nothing while the locator's position is
		// tested.
		Obj("Arrow", locator).With<Animation>().AddComponent<ForgeSprite>()._size = Vector2.zero;
		locator.AddComponent<PlayerLocator>();
	}

	static void OpenMap(string level)
	{
		// The map scene is registered before App so that the LevelSelectorAntarctic state can
		// build it on its first load.
		EngineHost.RegisterScene("GuiWorldMapIce", Scene("GuiWorldMapRoot", WorldMapIce));
		// The track prefabs are placed where the map loads them by path, and the TrackBar sprite
		// is given a width of 40 and a height of 8.
		EngineHost.PlaceResource("Common/Gui/Aloha/WorldMap/Tracks", new GameObject("Tracks"));
		EngineHost.PlaceResource("Common/Gui/Aloha/WorldMap/Track", new GameObject("Track"));
		GameObject bar = new GameObject("TrackBar").With<ForgeSprite>();
		bar.GetComponent<ForgeSprite>()._size = new Vector2(40f, 8f);
		EngineHost.PlaceResource("Common/Gui/Aloha/WorldMap/TrackBar", bar);
		App("LevelSelectorAntarctic");
		// These are set after App but before any Step, so the map's first update places the
		// locator on this level.
		LevelFSM.currentWorld = AlohaFSM.gameState.worlds[0];
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(level);
	}

	// The result screen: fade, score bar, the three stars (Star2 carries the others), the labels and
	// buttons (labels wait below, at y -9, until shown), and the penguin that runs or falls in.
	static void LevelClear(GameObject root, bool endless)
	{
		// The short fade keeps the result screen's entry within the few frames the tests step.
		Obj("FadeIn", root).With<ForgeSprite>().With<FadeOutManager>().GetComponent<FadeOutManager>().fadeTime = 0.1f;
		Obj("GreeButton", root).With<MeshRenderer>();
		GameObject bg = Obj("Background", root);
		GameObject bar = Obj("Bar", bg);
		string[] texts = { "CurrentScore", "BestScore", "CurrentDistance", "BestDistance" };
		// Story levels get only the two score texts, and endless runs also get the two distance
		// texts.
		for (int i = 0; i < (endless ? 4 : 2); i++)
			Text(texts[i], Obj(texts[i] + "Position", bar));
		// NewRecord sits under the current-score position and NewRecord2 under the bar, both
		// parked at y -9 until a record raises them.
		Obj("NewRecord", bar.transform.Find("CurrentScorePosition").gameObject, 0f, -9f);
		Obj("NewRecord2", bar, 0f, -9f);
		GameObject star2 = Obj("Star2", bg).With<ForgeSprite>().With<ForgeOnOffGuiImage>();
		foreach (string n in new[] { "Star1", "Star3" })
			Obj(n, star2).With<ForgeSprite>().With<ForgeOnOffGuiImage>();
		foreach (string n in new[] { "Endless", "Bonus" })
			Obj(n, star2, 0f, -9f);
		string[] buttons = { "ContinueButton", "ExitButton", "ExitButtonExchange", "ShopButton" };
		// The four buttons go at x -4.5, -1.5, 1.5 and 4.5, each under GuiElement1 to GuiElement4,
		// with an entry clip whose name the tests check.
		for (int i = 0; i < 4; i++)
			Button(buttons[i], Obj("GuiElement" + (i + 1), bg), -4.5f + 3f * i, -3f).With<Animation>().animation.clip = new AnimationClip { name = "LevelClearButtonEnter", length = 0.5f };
		Obj("NewWorld", bg.transform.Find("GuiElement1/ContinueButton").gameObject, 0f, -9f);
		GameObject penguin = Obj("Penguin", root).With<MeshRenderer>().With<ForgeAnimation2d>();
		Obj("Flower", penguin).With<MeshRenderer>().With<ForgeAnimation2d>();
		if (endless)
			penguin.AddComponent<LevelClearPenguinEndless>();
		else
		{
			// Story results get the running penguin with a run limit of 3; M11 expects the penguin
			// to stop at x 3.
			LevelClearPenguin run = penguin.AddComponent<LevelClearPenguin>();
			run.slideSpeed = 10f;
			run.runLimitAnnie1 = run.runLimitAnnie2 = 3f;
		}
	}

	// The app back on the result screen after a run of the level that scored the given points.
	static void ClearScreen(string level, int points)
	{
		// For "Antarctic_05" the state is LevelClearAntarctic, and for "Antarctic_Endless" it is
		// LevelClearAntarcticEndless; a level name without '_' makes Substring throw.
		bool endless = level.EndsWith("Endless");
		string state = "LevelClear" + level.Substring(0, level.IndexOf('_')) + (endless ? "Endless" : "");
		// The registered scene name is "Gui" followed by the state, matching what App starts.
		EngineHost.RegisterScene("Gui" + state, Scene("LevelClearRoot", root => LevelClear(root, endless)));
		App(state);
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(level);
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld(level.Substring(0, level.IndexOf('_')));
		GameObject player = new GameObject("Player");
		// The player object stays inactive; LevelFSM only needs its AlohaPlayer component.
		player.SetActive(false);
		LevelFSM.player = player.AddComponent<AlohaPlayer>();
		// The points the run scored (the player keeps them in a private counter).
		typeof(AlohaPlayer).GetField("numPoints", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(LevelFSM.player, points);
		MenuFSM.lastUsedPenguinId = PenguinId.ANNIE;
		// All unlock and record flags are cleared here, so each test sets after this call only the
		// ones its case needs.
		LevelFSM.newBestScore = LevelFSM.newBestDistance = LevelFSM.unlockedEndlessLevel = LevelFSM.unlockedBonusLevel = false;
		LevelFSM.unlockedNextWorld = LevelFSM.unlockedNextLevel = null;
	}

	[Fact]
	public void M8_SignsCountStarsASwipeTurnsTheGlobeLockedWorldsAreRefusedAndAnUnlockedOneOpensItsMap()
	{
		EngineHost.RegisterScene("GuiWorldSelection", Scene("GuiWorldSelectionRoot", WorldSelection));
		App("WorldSelectorMenu");
		WorldState ice = AlohaFSM.gameState.worlds[0];
		// Two stars on the first level and one on the second make 3, out of five levels with three
		// stars each, 15 in total.
		ice.levels[1].Unlocked = true;
		ice.levels[0].SetStarFound(0, true);
		ice.levels[0].SetStarFound(2, true);
		ice.levels[1].SetStarFound(1, true);
		AlohaFSM.gameState.worlds[1].Locked = false;
		EngineHost.Step(6);
		Assert.Equal("3/15", Shows("IceSign/StarNumber"));
		Assert.True(Lit("IceSign/Star"));
		Assert.True(Lit("JungleSign/ShopButton") && Lit("DesertSign/BuyText"));

		GameObject globe = GameObject.Find("WorldBackground");
		AlohaGuiWorldSelector ws = globe.GetComponent<AlohaGuiWorldSelector>();
		// Dragging left by 200 pixels swipes one world onward, from Ice (target 0) to Jungle
		// (target 1).
		Drag(globe, -200f);
		EngineHost.Step(30);
		Assert.Equal(1, MenuFSM.initialWorldSelectionTarget);
		Assert.Equal(0f, ws.jungleWorld.realAngle, 1);

		// The tap goes to the globe's centre, which at this point faces Jungle.
		Press("WorldBackground");
		Assert.True(GameObject.Find("Jungle/Image/Lock").animation.isPlaying);
		Assert.True(Played(ws.lockedTapSound));
		Assert.False(Asked("GuiWorldMapJungle"));

		// The shop visit rebuilds the selection screen, so the globe is found again, and Jungle
		// still faces front from the kept target.
		EngineHost.RegisterScene("GuiShop", Scene("GuiShopRoot", ShopTests.Shop));
		Press("JungleSign/ShopButton");
		Assert.Equal(new[] { "GuiShopRoot" }, Shown());
		EngineHost.Step(10);
		Back();
		EngineHost.Step(30);
		Assert.Equal(new[] { "GuiWorldSelectionRoot" }, Shown());
		globe = GameObject.Find("WorldBackground");
		Assert.Equal(0f, globe.GetComponent<AlohaGuiWorldSelector>().jungleWorld.realAngle, 1);

		// Too slow for a swipe: the globe settles on the nearest world, which is kept for the next visit.
		Vector2 p = ScreenOf(globe);
		EngineHost.AddTouch(0, TouchPhase.Began, p);
		EngineHost.Step();
		EngineHost.AddTouch(0, TouchPhase.Moved, p - new Vector2(250f, 0f));
		EngineHost.Step(30);
		EngineHost.AddTouch(0, TouchPhase.Ended, p - new Vector2(250f, 0f));
		EngineHost.Step(30);
		Assert.Equal(0f, globe.GetComponent<AlohaGuiWorldSelector>().desertWorld.realAngle, 1);
		Assert.Equal(2, MenuFSM.initialWorldSelectionTarget);
		// Dragging right twice goes back from Desert (2) through Jungle (1) to Ice (0).
		Drag(globe, 200f);

		Drag(globe, 200f);
		EngineHost.Step(30);
		Press("WorldBackground");
		// The map opens on levels[1], the level unlocked above, rather than on the first level.
		Assert.Same(ice, LevelFSM.currentWorld);
		Assert.Same(ice.levels[1], LevelFSM.currentLevel);
		Assert.True(Asked("GuiWorldMapIce"));
	}

	[Fact]
	public void M9_TheMarkerWalksToATappedLevelThePanelShowsItLockedOnesShowHintsBuyOpensTheShopAndRunStartsTheLevel()
	{
		OpenMap("Antarctic_01");
		WorldState ice = AlohaFSM.gameState.worlds[0];
		// Levels 2 and 3 are unlocked, and level 3 gets a best score that its panel should show.
		ice.levels[1].Unlocked = ice.levels[2].Unlocked = true;
		ice.levels[2].BestScore = 1234;
		EngineHost.Step(6);
		Transform marker = GameObject.Find("PlayerLocator").transform;
		Assert.Equal(GameObject.Find("Antarctic_01").transform.position, marker.position);
		Transform tracks = GameObject.Find("WorldMap/Tracks").transform;
		// Nine tracks fit four links along the five story levels plus five links up to their
		// bonuses.
		Assert.Equal(9, tracks.childCount);
		Transform track = tracks.Find("Antarctic_01__Antarctic_Bonus_01");
		// This is the midpoint between Antarctic_01 at (-5, 0) and its bonus at (-5, 2).
		Assert.Equal(new Vector3(-5f, 1f, 0f), track.localPosition);
		Assert.Equal(3, track.childCount);

		// The current level changes at the tap, but the locator walks there over the following
		// frames.
		Press("Antarctic_03/UnlockedButton");
		Assert.Same(ice.levels[2], LevelFSM.currentLevel);
		Assert.NotEqual(GameObject.Find("Antarctic_03").transform.position, marker.position);
		EngineHost.Step(30);
		Assert.Equal(GameObject.Find("Antarctic_03").transform.position, marker.position);
		Assert.True(GameObject.Find("Antarctic_03/SelectedButton").activeSelf);
		Assert.Equal(ForgeTextManager.GetText(107), Shows("LevelNameText"));
		Assert.Equal("1234", Shows("BestText"));
		Assert.True(Lit("RunButton") && !Lit("UnlockLevelText"));

		// A locked level shows its unlock hint and hides the run and buy buttons, and its name
		// text is cleared.
		Press("Antarctic_04/LockedButton");
		EngineHost.Step(30);
		Assert.True(Lit("UnlockLevelText") && !Lit("RunButton") && !Lit("BuyButton"));
		Assert.Equal("", Shows("LevelNameText"));
		Press("Antarctic_03/UnlockedButton");
		EngineHost.Step(30);
		Assert.NotNull(GameObject.Find("Antarctic_03/SelectedButton"));

		// The locked endless level offers the buy button, which leads to the shop.
		Press("Antarctic_Endless/LockedButton");
		Assert.True(Lit("UnlockText") && Lit("BuyButton"));
		EngineHost.RegisterScene("GuiShop", Scene("GuiShopRoot", ShopTests.Shop));
		Press("BuyButton");
		Assert.Equal(new[] { "GuiShopRoot" }, Shown());
		// Opening the shop keeps the selected level, and coming back restores the selection and
		// the locator on it.
		Assert.Same(ice.levels[2], LevelFSM.currentLevel);
		EngineHost.Step(10);
		Back();
		Assert.Equal(new[] { "GuiWorldMapRoot" }, Shown());
		Assert.True(GameObject.Find("Antarctic_03/SelectedButton").activeSelf);
		Assert.Equal(GameObject.Find("Antarctic_03").transform.position, GameObject.Find("PlayerLocator").transform.position);
		Press("Antarctic_Endless/LockedButton");
		Press("Antarctic_03/UnlockedButton");
		EngineHost.Step(30);
		Assert.NotNull(GameObject.Find("Antarctic_03/SelectedButton"));

		Restart();
		OpenMap("Antarctic_Endless");
		ice = AlohaFSM.gameState.worlds[0];
		ice.endless.Unlocked = true;
		ice.endless.BestDistance = 321;
		// With the how-to-play pages turned off, Run goes straight to loading the level.
		AlohaFSM.gameState.ShowHowToPlayBeforeRun = false;
		EngineHost.Step(6);
		Assert.Equal(ForgeTextManager.GetText(200), Shows("EndlessNameText"));
		Assert.Equal("321", Shows("DistText"));
		Press("RunButton");
		Assert.True(Asked("GuiLoadingLevel"));

		Restart();
		OpenMap("Antarctic_01");
		EngineHost.Step(6);
		// With the default game state, Run first shows the how-to-play page and loads nothing.
		Press("RunButton");
		Assert.True(Asked("HowToPlay1"));
		Assert.False(Asked("GuiLoadingLevel"));
	}

	[Fact]
	public void M10_ItemsShowLockedUnbuyableAndBoughtStatesRestoreRelocksWhatTheStoreDoesNotListAndBackLeaves()
	{
		EngineHost.RegisterScene("GuiShop", Scene("GuiShopRoot", ShopTests.Shop));
		App("ShopMenu");
		ShopState shop = AlohaFSM.gameState.shop;
		// The bundle purchase makes Item1 show as bought with its collider off.
		shop.JungleAndDesert = true;
		EngineHost.Step(10);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_BOUGHT), Shows("Item1/BuyButton/ButtonText"));
		Assert.False(GameObject.Find("Item1/BuyButton").collider.enabled);
		Assert.Equal(GoogleIAB.StandInPrice, Shows("Item3/BuyButton/ButtonText"));
		Assert.True(Lit("Item6/Lock") && !Lit("Item5/Lock"));

		// Restore clears the bundle and the Jungle world's purchase, so Item1 shows a price again
		// and Item3 is hidden entirely.
		Press("RestoreButton");
		Assert.False(shop.JungleAndDesert);
		Assert.False(AlohaFSM.gameState.worlds[1].Purchased);
		Assert.Equal(GoogleIAB.StandInPrice, Shows("Item1/BuyButton/ButtonText"));
		Assert.False(Lit("Item3/BuyButton") || Lit("Item3/BuyButton/ButtonText") || GameObject.Find("Item3/BuyButton").collider.enabled);
		Assert.False(Lit("MessageBackground"));

		Back();
		Assert.True(Asked("GuiMainmenu"));
	}

	[Fact]
	public void M11_TheClearScreenShowsScoreRecordStarsAndUnlocksContinueFollowsTheUnlocksExitAndTheShopTeaserLeave()
	{
		ClearScreen("Antarctic_05", 870);
		WorldState ice = AlohaFSM.gameState.worlds[0];
		AlohaFSM.gameState.shop.JungleAndDesert = true;
		// Stars 0 and 2 are found, and Star1, Star2 and Star3 map to indices 0, 1 and 2, giving
		// on, off, on.
		ice.levels[4].SetStarFound(0, true);
		ice.levels[4].SetStarFound(2, true);
		// With a new best score, the screen shows the old best of 500 and raises NewRecord from -9
		// to 0.
		LevelFSM.newBestScore = LevelFSM.unlockedBonusLevel = true;
		LevelFSM.oldBestScore = 500;
		LevelFSM.unlockedNextWorld = "Jungle";
		EngineHost.Step(12);
		Assert.Equal("870", Shows("CurrentScore"));
		Assert.Equal("500", Shows("BestScore"));
		Assert.Equal(0f, GameObject.Find("NewRecord").transform.localPosition.y);
		Assert.True(Lit("Star2") && Lit("Star2/Star1") && Lit("Star2/Star3"));
		bool[] on = Array.ConvertAll(new[] { "Star2/Star1", "Star2", "Star2/Star3" }, n => GameObject.Find(n).GetComponent<ForgeOnOffGuiImage>().IsSwitchedOn());
		Assert.Equal(new[] { true, false, true }, on);
		// An unlocked bonus raises its label, while Endless stays parked at -9.
		Assert.Equal(0f, GameObject.Find("Bonus").transform.localPosition.y);
		Assert.Equal(-9f, GameObject.Find("Endless").transform.localPosition.y);
		Assert.True(GameObject.Find("ContinueButton").animation.IsPlaying("LevelClearButtonEnter"));
		EngineHost.Step(40);
		Assert.Equal(1.7f, GameObject.Find("NewWorld").transform.localPosition.y);
		Assert.Equal(3f, GameObject.Find("Penguin").transform.localPosition.x);

		// Continue follows the world unlock into the Jungle map, starting on its first level.
		Press("ContinueButton");
		Assert.True(Asked("GuiWorldMapJungle"));
		Assert.Same(AlohaFSM.gameState.worlds[1].levels[0], LevelFSM.currentLevel);

		Restart();
		// With a next level unlocked, Exit still goes to the main menu and clears that unlock.
		ClearScreen("Antarctic_03", 870);
		LevelFSM.unlockedNextLevel = "Antarctic_04";
		EngineHost.Step(10);
		Press("ExitButton");
		Assert.True(Asked("GuiMainmenu"));
		Assert.Null(LevelFSM.unlockedNextLevel);

		Restart();
		// With no unlocks and no bundle bought after the restart, only the shop button plays its
		// entry.
		ClearScreen("Antarctic_05", 870);
		EngineHost.Step(12);
		Assert.True(GameObject.Find("ShopButton").animation.IsPlaying("LevelClearButtonEnter"));
		Assert.False(GameObject.Find("ContinueButton").animation.isPlaying || GameObject.Find("ExitButton").animation.isPlaying);
		Press("ShopButton");
		Assert.Contains("PlayFullScreenMovie teaser.mp4", EngineHost.Log);
		Assert.True(Asked("GuiShop"));
		Assert.Equal("WorldSelectorMenu", MenuFSM.returnFromShopMenu);
		// The shop is entered through the teaser movie and will return to world selection aimed at
		// Jungle (1).
		Assert.Equal(1, MenuFSM.initialWorldSelectionTarget);
	}

	[Fact]
	public void M12_TheEndlessResultShowsScoreAndDistanceWithBestsContinueReplaysAndExitReturnsToTheMap()
	{
		ClearScreen("Antarctic_Endless", 870);
		// The stored best score of 900 beats this run's 870, so it is shown as is; the distance is
		// a new best, so the old 300 is shown.
		AlohaFSM.gameState.worlds[0].endless.BestScore = 900;
		LevelFSM.currentDistance = 420;
		LevelFSM.newBestDistance = true;
		LevelFSM.oldBestDistance = 300;
		EngineHost.Step(6);
		Assert.Equal(new[] { "870", "900", "420", "300" }, Array.ConvertAll(new[] { "CurrentScore", "BestScore", "CurrentDistance", "BestDistance" }, Shows));
		// Only the distance record label is raised; the score record label stays at -9.
		Assert.Equal(new[] { -9f, 0f }, Array.ConvertAll(new[] { "NewRecord", "NewRecord2" }, n => GameObject.Find(n).transform.localPosition.y));
		EngineHost.Step(30);
		Assert.Equal(-AlohaFSM.gameCamera.camera.orthographicSize * 0.25f, GameObject.Find("Penguin").transform.localPosition.y);
		// On the endless result, Continue starts a new run and Exit returns to the world's map.
		Press("ContinueButton");
		Assert.True(Asked("GuiLoadingLevel"));

		Restart();
		ClearScreen("Antarctic_Endless", 870);
		EngineHost.Step(10);
		Press("ExitButton");
		Assert.True(Asked("GuiWorldMapIce"));
	}
}
