/*
 * Provides the building blocks of the menu tests and the tests of the front menus. The helpers
 * build named object trees that stand for menu scenes, register them with the engine host, and
 * start the app on a chosen menu state. They also turn a widget's world position into screen
 * pixels so that taps and drags land on it. Shown and Asked read back which scene roots exist and
 * which scenes were requested. MenuTests uses these to walk from splash, main menu, options,
 * how-to-play, credits, achievements and extras to their targets, checking volumes, texts,
 * textures, animations and the host log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Menu scenes as the menu states look them up (names from their OnInit), the app started on a chosen
// menu, and touches on a widget's screen place. Shared by the menu tests.
public static class MenuKit
{
	public static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static GameObject With<T>(this GameObject go) where T : Component
	{
		// The GameObject is returned rather than the component so that calls chain; component
		// fields are set afterwards through GetComponent.
		go.AddComponent<T>();
		return go;
	}

	// A button a ForgeTwoStateButton can be pressed on: one unit square at (x, y) under its parent.
	public static GameObject Button(string name, GameObject parent, float x, float y)
	{
		return Obj(name, parent, x, y).With<MeshRenderer>().With<BoxCollider>().With<ForgeTwoStateButton>();
	}

	public static GameObject Slider(string name, GameObject parent, float x, float y, float length)
	{
		// M3 expects a slider's knob at its x plus volume times length; for x -2, length 4 and
		// volume 0.4 that is -0.4.
		GameObject go = Obj(name, parent, x, y).With<MeshRenderer>().With<BoxCollider>().With<AudioSource>().With<ForgeSliderButton>();
		go.GetComponent<ForgeSliderButton>().sliderLength = length;
		return go;
	}

	public static GameObject Text(string name, GameObject parent)
	{
		GameObject go = Obj(name, parent).With<MeshRenderer>().With<CCText>().With<ForgeTextBase>();
		// Each text gets its own material built from the "font" shader.
		go.renderer.sharedMaterial = new Material(Shader.Find("font"));
		return go;
	}

	// The root is filled while inactive so that every Awake sees the fields set, as a loaded scene does.
	public static Action Scene(string root, Action<GameObject> fill)
	{
		// A factory is returned rather than a built tree, so every load of the scene builds a
		// fresh tree; M3 relies on the options scene being built twice.
		return () => {
			GameObject go = Obj(root, null);
			go.SetActive(false);
			go.AddComponent<ForgeGuiRoot>();
			fill(go);
			go.SetActive(true);
		};
	}

	/// <summary>
	/// The keys are the scene names the menu states ask the host for; App registers only those a
	/// test lists, so the others stay unbuilt and show up through Asked.
	/// </summary>
	public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action> {
		{ "GuiSplash", Scene("GuiSplashRoot", root => {
			GameObject gui = Obj("GuiElement", Obj("Background", root));
			Button("StartButton", gui, 0f, -2f);
			Obj("ButtonAnimation", gui, 0f, -2f).With<MeshRenderer>().With<ForgeAnimation2d>().renderer.enabled = false;
		}) },
		{ "GuiMainmenu", Scene("GuiMainmenuRoot", root => {
			Obj("GreeButton", root, 6f, 4f).With<MeshRenderer>();
			string[] buttons = { "play/PlayButton", "options/OptionButton", "extras/ExtrasButton", "moregames/MoreGamesButton" };
			// Each "folder/Button" entry yields GuiElement_folder holding the button; the buttons
			// go at x -4.5, -1.5, 1.5 and 4.5 on y 1.
			for (int i = 0; i < 4; i++)
				Button(buttons[i].Split('/')[1], Obj("GuiElement_" + buttons[i].Split('/')[0], root), -4.5f + 3f * i, 1f);
			Button("PromobarButton", root, -6f, -3f);
			Obj("PromobarButtonImage", root, -6f, -3f).With<ForgeOnOffGuiImage>();
			GameObject bar = Obj("PromobarMoving", root, 0f, -3f).With<Animation>().With<PromobarController>();
			// M2 expects the opened bar to rest at this x.
			bar.GetComponent<PromobarController>().openX = 2f;
			string[] links = { "Facebook", "Twitter", "Youtube", "MoreGames" };
			for (int i = 0; i < 4; i++)
				Button("Promobar" + links[i] + "Button", bar, 1.5f * i, 0f);
			foreach (string n in new[] { "Ziggy", "Bob", "Max", "Annie" })
				Obj("MainMenu" + n, root, 0f, 3f).With<ForgeAnimation2d>();
		}) },
		{ "GuiOptions", Scene("GuiOptionsRoot", root => {
			GameObject bg = Obj("Background", root);
			// Both sliders start at x -2 and are 4 units long, which the volume positions in M3
			// are computed from.
			Slider("MusicSliderButton", Obj("SliderStart", Obj("MusicSlider", Obj("GuiElement_music", bg))), -2f, 2f, 4f);
			Slider("SfxSliderButton", Obj("SliderStart", Obj("SfxSlider", Obj("GuiElement_Sfx", bg))), -2f, 0f, 4f);
			string[] buttons = { "howtplay/HowtoplayButton", "credits/CreditsButton", "achievements/AchievementsButton", "back/BackButton" };
			for (int i = 0; i < 4; i++)
				Button(buttons[i].Split('/')[1], Obj("GuiElement_" + buttons[i].Split('/')[0], bg), -4.5f + 3f * i, -2f);
		}) },
		{ "HowToPlay1", HowToPlayPage(1) },
		{ "HowToPlay2", HowToPlayPage(2) },
		{ "HowToPlay3", HowToPlayPage(3) },
		{ "GuiCredits", Scene("GuiCreditsRoot", root => {
			GameObject bg = Obj("Background", root);
			Button("BackButton", Obj("GuiElement_back", Obj("BackgroundBottom", bg)), -6f, -4f);
			ForgeScrollingText text = Obj("CreditsText", bg).With<ForgeScrollingText>().GetComponent<ForgeScrollingText>();
			// The text scrolls from -2 up to 2; M5 expects it to wrap back near the start after
			// reaching the end.
			text.startPositionY = -2f;
			text.endPositionY = 2f;
			text.scrollSpeed = 2f;
		}) },
		{ "GuiAchievements", Scene("GuiAchievementsRoot", root => {
			Obj("GreeButton", root, 6f, 4f).With<MeshRenderer>();
			GameObject bg = Obj("Background", root);
			Button("BackButton", Obj("GuiElement_back", bg), -6f, -4f);
			GameObject info = Obj("AchievementInfoRoot", bg);
			foreach (string n in new[] { "Name", "Desc", "Note" })
				Text("Achievement" + n, info);
			for (int i = 0; i < 2; i++)
				Button("Achievement" + i, bg, -3f + 3f * i, 2f).With<ForgeSprite>().With<AchievementButton>().GetComponent<AchievementButton>().achievementIndex = i;
		}) },
		{ "GuiExtras", Scene("GuiExtrasRoot", root => {
			GameObject bg = Obj("Background", root);
			Button("BackButton", Obj("GuiElement_back", bg), -6f, -4f);
			for (int i = 1; i <= 4; i++) {
				GameObject button = Button("MovieButton" + i, Obj("GuiElement_b" + i, bg), -4.5f + 3f * (i - 1), 1f);
				Obj("GuiTextNew", button).With<MeshRenderer>().With<ForgeTextEffect>();
				GameObject cover = Obj("Lock", button).With<MeshRenderer>().With<Animation>().With<MovieLock>();
				// The buttons alternate between the first two movies: buttons 1 and 3 use movie 0,
				// and buttons 2 and 4 use movie 1.
				cover.GetComponent<MovieLock>().movie = AlohaFSM.gameState.movies[(i - 1) % 2].name;
				cover.animation.clip = new AnimationClip { name = "locked", length = 1f };
			}
		}) },
	};

	static Action HowToPlayPage(int index)
	{
		// Each page has its own root name, so Shown can tell the pages apart.
		return Scene("HowToPlayRoot" + index, root => {
			GameObject bg = Obj("Background", root);
			Button("PrevButton", bg, -3f, -3f);
			Button("NextButton", bg, 3f, -3f);
			Button("BackButton", bg, -6f, 4f);
			Obj("ArrowAnimation", bg, 5f, -3f).With<MeshRenderer>().With<ForgeAnimation2d>().renderer.enabled = false;
		});
	}

	// Starts the app as the host does; InitMenu then hands over to the given menu instead of the splash.
	public static void App(string menu, params string[] scenes)
	{
		// Scenes are registered before AlohaFSM exists, so they are ready when its first update
		// loads a menu.
		foreach (string scene in scenes)
			EngineHost.RegisterScene(scene, Scenes[scene]);
		new GameObject("AlohaFSM").AddComponent<AlohaFSM>();
		// One frame lets AlohaFSM start before the font material is placed at the path the text
		// manager gives.
		EngineHost.Step();
		EngineHost.PlaceResource(ForgeTextManager.GetLocalizedFontPath() + "materials/font", new Material(Shader.Find("font")));
		// Tests change game state right after this and before their next Step.
		MenuFSM.startingMenu = menu;
	}

	// Camera of size 5 at 960x640: 64 pixels a unit around the camera's place.
	public static Vector2 ScreenOf(GameObject go)
	{
		Camera cam = Camera.mainCamera;
		// The view is 10 units high at 640 pixels, so 320 / 5 gives 64 pixels a unit; an object 2
		// units right of the camera lands at x 480 + 128 = 608.
		Vector3 d = (go.transform.position - cam.transform.position) * (320f / cam.orthographicSize);
		return new Vector2(480f + d.x, 320f + d.y);
	}

	// Taps the widget and waits until the screen it leads to has loaded and run its first update.
	public static void Press(string path)
	{
		// The path must resolve to one active object, because GameObject.Find skips inactive ones.
		EngineHost.Tap(ScreenOf(GameObject.Find(path)));
		EngineHost.Step(6);
	}

	public static void Drag(GameObject go, float dx)
	{
		// The whole movement happens within one frame between Began and Ended, which the world
		// selector treats as a fast swipe.
		Vector2 p = ScreenOf(go);
		EngineHost.AddTouch(0, TouchPhase.Began, p);
		EngineHost.Step();
		EngineHost.AddTouch(0, TouchPhase.Moved, p + new Vector2(dx, 0f));
		EngineHost.Step();
		EngineHost.AddTouch(0, TouchPhase.Ended, p + new Vector2(dx, 0f));
		EngineHost.Step(2);
	}

	public static void Back()
	{
		// Escape serves as the back key; six frames let the previous screen load.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(6);
	}

	// The roots of the menu scenes on screen.
	public static string[] Shown()
	{
		// Tests compare against a one-element array, so a root left over from the previous screen
		// makes them fail.
		return Array.ConvertAll(Object.FindObjectsOfType(typeof(ForgeGuiRoot)), r => ((ForgeGuiRoot)r).name);
	}

	// A scene the test left out was asked for (the engine reports it missing).
	public static bool Asked(string scene)
	{
		return EngineHost.Log.Exists(l => l.Contains("Scene '" + scene + "'"));
	}
}

public class MenuTests : EngineTest
{
	[Fact]
	public void M1_TheStartButtonLeadsToTheMainMenuAndBlinksAfterTwoSeconds()
	{
		MenuKit.App("SplashMenu", "GuiSplash");
		// No blink animation yet after 110 frames; 15 more frames start splash_button_blink.
		EngineHost.Step(110);
		ForgeAnimation2d blink = GameObject.Find("ButtonAnimation").GetComponent<ForgeAnimation2d>();
		Assert.Null(blink.CurrentAnimation);
		EngineHost.Step(15);
		Assert.Same(ForgeAnimationManager.GetAnimation("splash_button_blink"), blink.CurrentAnimation);
		Assert.True(blink.renderer.enabled);

		// Pressing start hides the blink and asks for the main menu.
		MenuKit.Press("GuiElement/StartButton");
		Assert.False(blink.renderer.enabled);
		Assert.True(MenuKit.Asked("GuiMainmenu"));
	}

	[Fact]
	public void M2_MainMenuButtonsReachTheirMenusThePromoBarOpensItsLinksAndBackQuits()
	{
		MenuKit.App("MainMenu", "GuiMainmenu");
		EngineHost.Step(5);
		// Opening the promo bar switches its button image on and moves the bar to openX 2.
		MenuKit.Press("PromobarButton");
		EngineHost.Step(30);
		Assert.True(GameObject.Find("PromobarButtonImage").GetComponent<ForgeOnOffGuiImage>().IsSwitchedOn());
		Assert.Equal(2f, GameObject.Find("PromobarMoving").transform.localPosition.x, 3);
		foreach (string link in new[] { "Facebook", "Twitter", "Youtube", "MoreGames" })
			MenuKit.Press("Promobar" + link + "Button");
		// Each of the four link buttons logs one OpenURL.
		Assert.Equal(4, EngineHost.Log.FindAll(l => l.StartsWith("OpenURL http")).Count);
		MenuKit.Back();
		Assert.True(EngineHost.QuitRequested);

		string[,] targets = { { "PlayButton", "GuiWorldSelection" }, { "OptionButton", "GuiOptions" }, { "ExtrasButton", "GuiExtras" }, { "MoreGamesButton", "GuiShop" } };
		// Each button leaves the main menu, so every target is checked from a fresh start.
		for (int i = 0; i < 4; i++)
		{
			Restart();
			MenuKit.App("MainMenu", "GuiMainmenu");
			EngineHost.Step(5);
			MenuKit.Press(targets[i, 0]);
			Assert.True(MenuKit.Asked(targets[i, 1]), targets[i, 1]);
		}
	}

	[Fact]
	public void M3_DraggingTheSlidersStoresAndSetsTheMusicAndEffectVolumes()
	{
		// The stored volumes are set before App, so the options screen reads 0.4 and 0.6 when it
		// loads.
		PlayerPrefs.SetFloat("MusicVolume", 0.4f);
		PlayerPrefs.SetFloat("SfxVolume", 0.6f);
		MenuKit.App("MainMenu", "GuiMainmenu", "GuiOptions");
		// The first visit is left while its intro animation locks input; the second has no intro
		// and an effects slider that keeps its designed place.
		int builds = 0;
		EngineHost.RegisterScene("GuiOptions", () => {
			MenuKit.Scenes["GuiOptions"]();
			// The first build adds a five-second intro animation; later builds pin the effects
			// slider instead.
			if (builds++ == 0)
				GameObject.Find("GuiOptionsRoot").AddComponent<InitialAnimationManager>().animationTime = 5f;
			else
				GameObject.Find("SfxSliderButton").GetComponent<ForgeSliderButton>().adaptPosition = false;
		});
		EngineHost.Step(5);
		MenuKit.Press("OptionButton");
		MenuKit.Back();
		MenuKit.Press("OptionButton");
		EngineHost.Step(30);
		ForgeSliderButton music = GameObject.Find("MusicSliderButton").GetComponent<ForgeSliderButton>();
		ForgeSliderButton sfx = GameObject.Find("SfxSliderButton").GetComponent<ForgeSliderButton>();
		// A stored volume of 0.4 appears as 40 percent, with the knob at -2 + 0.4 × 4.
		Assert.Equal(40f, music.percentage, 3);
		Assert.Equal(-2f + 0.4f * 4f, music.transform.localPosition.x, 3);
		Assert.Equal(60f, sfx.percentage, 3);
		Assert.Equal(-2f + 0.6f * 4f, sfx.transform.localPosition.x, 3);

		// 32 pixels is half a unit at 64 pixels a unit, which raises the music percentage; the
		// stored value is that percentage divided by 100.
		MenuKit.Drag(music.gameObject, 32f);
		float stored = PlayerPrefs.GetFloat("MusicVolume", 0f);
		Assert.True(stored > 0.4f);
		Assert.Equal(music.percentage * 0.01f, stored, 4);
		AudioSource track = AlohaFSM.musicHandler.GetComponents<AudioSource>()[0];
		Assert.True(track.isPlaying);
		Assert.Equal(stored, track.volume, 4);

		// The effects volume is stored the same way and also set as the AudioListener's volume.
		MenuKit.Drag(sfx.gameObject, -32f);
		stored = PlayerPrefs.GetFloat("SfxVolume", 1f);
		Assert.True(stored < 0.6f);
		Assert.Equal(sfx.percentage * 0.01f, stored, 4);
		Assert.Equal(stored, AudioListener.volume, 4);
	}

	[Fact]
	public void M4_HowToPlayPagesCycleFromOptionsAndFromTheMapPageThreeStartsTheLevel()
	{
		string[] scenes = { "GuiOptions", "HowToPlay1", "HowToPlay2", "HowToPlay3" };
		MenuKit.App("OptionsMenu", scenes);
		EngineHost.Step(5);
		MenuKit.Press("HowtoplayButton");
		Assert.Equal(new[] { "HowToPlayRoot1" }, MenuKit.Shown());
		foreach (int page in new[] { 2, 3, 1 })
		{
			// Next cycles through pages 2, 3 and back to 1, and Back then returns to options.
			MenuKit.Press("Background/NextButton");
			Assert.Equal(new[] { "HowToPlayRoot" + page }, MenuKit.Shown());
		}
		MenuKit.Back();
		Assert.Equal(new[] { "GuiOptionsRoot" }, MenuKit.Shown());

		Restart();
		MenuKit.App("HowToPlay1", scenes);
		// Coming from the map, the page shows an arrow animation and a tap anywhere moves on.
		MenuFSM.SetHowToPlayFromWorldMap();
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld("Antarctic");
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel("Antarctic_01");
		EngineHost.Step(5);
		Assert.NotNull(GameObject.Find("ArrowAnimation").GetComponent<ForgeAnimation2d>().CurrentAnimation);
		foreach (int page in new[] { 2, 3 })
		{
			// Screen (100, 500) is world (-5.9, 2.8) with the camera at the origin, away from the
			// Prev, Next and Back buttons, so this tests the anywhere-tap.
			EngineHost.Tap(new Vector2(100f, 500f));
			EngineHost.Step(6);
			Assert.Equal(new[] { "HowToPlayRoot" + page }, MenuKit.Shown());
		}
		EngineHost.Tap(new Vector2(100f, 500f));
		EngineHost.Step(6);
		// A tap on page 3 starts the current level.
		Assert.True(MenuKit.Asked("GuiLoadingLevel"));
	}

	[Fact]
	public void M5_CreditsScrollAndWrapAndBackReturnsToOptions()
	{
		MenuKit.App("OptionsMenu", "GuiOptions", "GuiCredits");
		EngineHost.Step(5);
		MenuKit.Press("CreditsButton");
		Assert.Equal(new[] { "GuiCreditsRoot" }, MenuKit.Shown());
		Transform text = GameObject.Find("CreditsText").transform;
		float y = text.localPosition.y;
		EngineHost.Step(30);
		Assert.Equal(y + 1f, text.localPosition.y, 3);
		EngineHost.Step(90);
		Assert.InRange(text.localPosition.y, -2f, -1f);

		MenuKit.Back();
		Assert.Equal(new[] { "GuiOptionsRoot" }, MenuKit.Shown());
	}

	[Fact]
	public void M6_PressingAnAchievementShowsItsTextsAndItsAchievedOrLockedTexture()
	{
		MenuKit.App("AchievementsMenu", "GuiAchievements");
		AlohaFSM.gameState.achievements[0].Unlocked = true;
		EngineHost.Step(5);
		CCText name = GameObject.Find("AchievementName").GetComponent<CCText>();
		CCText desc = GameObject.Find("AchievementDesc").GetComponent<CCText>();
		ForgeSprite first = GameObject.Find("Achievement0").GetComponent<ForgeSprite>();
		ForgeSprite second = GameObject.Find("Achievement1").GetComponent<ForgeSprite>();
		// The name box gets a width of 5 and the resize component after loading, so long names
		// shrink to fit.
		name.Width = 5f;
		name.gameObject.AddComponent<ForgeTextBoxResize>();

		MenuKit.Press("Achievement0");
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_NAME_BASE), name.Text);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_DESC_BASE), desc.Text);
		// The pressed achievement gets the "_selected" texture variant, and a locked one shows its
		// "locked" texture.
		Assert.Equal("a1_achieved_selected", first.textureName);
		Assert.Equal("a2_locked", second.textureName);

		MenuKit.Press("Achievement1");
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_NAME_BASE + 3), name.Text);
		Assert.Equal(ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_DESC_BASE + 3), desc.Text);
		Assert.Equal("a1_achieved", first.textureName);
		Assert.Equal("a2_locked_selected", second.textureName);
		Assert.True(name.transform.localScale.x < 1f);

		// A shorter name that fits the box is shown at full size again.
		MenuKit.Press("Achievement0");
		Assert.Equal(1f, name.transform.localScale.x, 3);
	}

	[Fact]
	public void M7_AnUnlockedMoviePlaysBetweenMusicStopAndRestartALockedOnePlaysItsLock()
	{
		MenuKit.App("MainMenu", "GuiMainmenu", "GuiExtras");
		string unlocked = AlohaFSM.gameState.movies[0].name, locked = AlohaFSM.gameState.movies[1].name;
		AlohaFSM.gameState.movies[0].Unlocked = true;
		EngineHost.Step(5);
		MenuKit.Press("ExtrasButton");
		EngineHost.Step(30);
		// The music track is read after the extras screen has settled, giving the full volume to
		// compare against.
		AudioSource track = AlohaFSM.musicHandler.GetComponents<AudioSource>()[0];
		float full = track.volume;
		Assert.True(track.isPlaying && full > 0f);

		// A locked movie plays its lock animation and the locked sound, and nothing logs its name.
		MenuKit.Press("MovieButton2");
		Assert.True(GameObject.Find("MovieButton2/Lock").animation.isPlaying);
		Assert.Contains(AlohaFSM.audioHub.GetComponents<AudioSource>(), c => c.clip != null && c.clip.name == "alh_s_locked");
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains(locked));

		MenuKit.Press("MovieButton1");
		// An unlocked movie is logged as played full screen, with the music lowered; after 60
		// frames the music plays at full volume again.
		Assert.Contains("PlayFullScreenMovie " + unlocked, EngineHost.Log);
		Assert.True(track.volume < full);
		EngineHost.Step(60);
		Assert.True(track.isPlaying);
		Assert.Equal(full, track.volume, 4);
	}
}
