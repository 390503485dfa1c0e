/*
 * Exercises the game's services against the engine host: text lookup with its language fallback,
 * the sound channels, music cross-fades, animation libraries and atlas textures, leaderboard and
 * achievement reports, interstitial requests, movie unlocks and back-key navigation. Most tests
 * first spawn GameState through LevelKit and store it in AlohaFSM.gameState, where the services
 * read it. EngineHost.Step advances a given number of frames, and EngineHost.Log collects the
 * messages that the assertions search.
 */
using System.Collections.Generic;
using StartApp;
using UnityEngine;
using Xunit;

public class ServiceTests : EngineTest
{
	static GameState LoadGameState()
	{
		AlohaFSM.gameState = LevelKit.Spawn("Common/App/GameState").GetComponent<GameState>();
		return AlohaFSM.gameState;
	}

	[Fact]
	public void S3_ALanguageWithoutADatabaseReadsEnglishAndAnUnknownIdShowsThePlaceholder()
	{
		ForgeTextManager.ChangeLanguage(SystemLanguage.Russian);
		// Russian has its own font path, but text 103 still reads in English.
		Assert.Equal("Common/Texts/Euro_cyril/", ForgeTextManager.GetLocalizedFontPath());
		Assert.Equal("Jungle", ForgeTextManager.GetText(103));
		ForgeTextManager.ChangeLanguage(SystemLanguage.Unknown);
		// An unsupported language logs the fallback, and both the font path and the texts then
		// switch to English.
		Assert.Contains("Attempt to select language = 'Unknown', used language = 'English'", EngineHost.Log);
		Assert.Equal("Common/Texts/Euro_ext/", ForgeTextManager.GetLocalizedFontPath());
		Assert.Equal("Jungle", ForgeTextManager.GetText(103));

		// The font material is placed at the current language's font path so that the label's text
		// component can load it.
		EngineHost.PlaceResource("Common/Texts/Euro_ext/materials/font", new Material(Shader.Find("font")));
		GameObject label = MenuKit.Obj("Label", null);
		label.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("font"));
		label.AddComponent<CCText>();
		label.AddComponent<ForgeText>()._textId = 9999;
		EngineHost.Step(2);
		// For an unknown id GetText returns null, and ForgeText shows the placeholder instead.
		Assert.Null(ForgeTextManager.GetText(9999));
		Assert.Equal("-- Invalid text ID --", label.GetComponent<CCText>().Text);
	}

	[Fact]
	public void S4_AWorldsSoundsPlayOnAFreeChannelElseOnTheirOwnElseOnChannelZero()
	{
		LevelFSM.currentWorld = LoadGameState().GetWorld("Jungle");
		AudioHub hub = LevelKit.Spawn("Common/Sounds/AudioHub").GetComponent<AudioHub>();
		// The hub has five AudioSource channels, indexed here in component order.
		AudioSource[] ch = hub.GetComponents<AudioSource>();
		hub.LoadSounds();
		hub.Play(ClipId.CRAB);
		// CRAB plays nothing in the Jungle world, which leaves channel zero free.
		Assert.False(ch[0].isPlaying);
		foreach (ClipId id in new[] { ClipId.PIRANHA_ATTACK, ClipId.PIRANHA_BITE, ClipId.SHAMAN_MAGIC, ClipId.TOTEM_FIREBALL, ClipId.COLLECTIBLE })
			hub.Play(id);
		// While all channels are free, the five sounds take channels 0 to 4 in call order.
		Assert.Equal(new[] { "alh_s_piranha_jump", "alh_s_piranha_bite", "alh_s_sciaman_shot", "alh_s_totem_shot", "alh_s_item_icecream" }, System.Array.ConvertAll(ch, c => c.clip.name));

		// Every channel is now busy, so SHAMAN_MAGIC goes back to channel 2, which already holds
		// its clip. Only that channel takes the 0.5 volume.
		hub.Play(ClipId.SHAMAN_MAGIC, true, false, 0.5f);
		Assert.Equal(0.5f, ch[2].volume);
		Assert.Equal(1f, ch[0].volume);
		hub.Play(ClipId.BOUNCING_PLATFORM, false);
		// With the second argument false, a sound that finds no free channel and has none of its
		// own is dropped.
		Assert.DoesNotContain(ch, c => c.clip.name == "alh_s_flower_bounce");
		hub.Play(ClipId.TOTEM_HIT, true, false, 0.25f);
		// With the second argument true, the same case takes channel zero.
		Assert.Equal("alh_s_totem_hit", ch[0].clip.name);
		Assert.True(ch[0].isPlaying);

		EngineHost.Step();
		hub.Play(ClipId.COLLECTIBLE);
		hub.SendMessage("OnPause");
		hub.SendMessage("OnResume");
		// After one step and a pause and resume, only channel zero, still holding the totem hit,
		// reports playing.
		Assert.Equal(new[] { true, false, false, false, false }, System.Array.ConvertAll(ch, c => c.isPlaying));

		hub.UnloadSounds();
		// Unloading stops every channel and clears the clips, so a later Play leaves channel zero
		// without a clip.
		Assert.DoesNotContain(ch, c => c.isPlaying);
		hub.Play(ClipId.PIRANHA_ATTACK);
		Assert.Null(ch[0].clip);
	}

	[Fact]
	public void S5_MusicCrossFadesScalesWithTheMasterVolumePausesAndFadesOut()
	{
		LoadGameState();
		MusicHandler music = LevelKit.Spawn("Common/Sounds/MusicEmitter").GetComponent<MusicHandler>();
		EngineHost.Step();
		AudioSource[] tracks = music.GetComponents<AudioSource>();
		music.SetCurrentMusic("Common/Sounds/Musics/alh_m_menu");
		EngineHost.Step(31);
		// Over these 31 steps the menu track fades in to the full volume of 0.7.
		Assert.Equal(0.7f, tracks[0].volume, 3);

		music.SetCurrentMusic("Worlds/Antarctic/Sounds/Musics/alh_m_antarctic");
		EngineHost.Step(15);
		// Halfway through the cross-fade both tracks sit at 0.35, half of 0.7, one fading out and
		// the other fading in.
		Assert.Equal(0.35f, tracks[0].volume, 2);
		Assert.Equal(0.35f, tracks[1].volume, 2);
		EngineHost.Step(16);
		Assert.False(tracks[0].isPlaying);
		Assert.Equal(0.7f, tracks[1].volume, 3);

		music.SetMasterVolume(0.5f);
		EngineHost.Step();
		// Track volume follows the master volume, so after SetMasterVolume(0.5) the playing track
		// reads 0.5 on the next step.
		Assert.Equal(0.5f, tracks[1].volume, 3);
		music.PauseMusic(true);
		EngineHost.Step(5);
		Assert.False(tracks[1].isPlaying);
		music.PauseMusic(false);
		// Unpausing restarts the track at once, with no step in between.
		Assert.True(tracks[1].isPlaying);

		music.SetCurrentMusic("Worlds/Moon/Sounds/Musics/none");
		EngineHost.Step(31);
		// Switching to this path fades the current track out, and nothing plays afterwards.
		Assert.DoesNotContain(tracks, t => t.isPlaying);
	}

	[Fact]
	public void S6_AnAtlasTextureIsCountedAndAnAnimationPlaysItsFramesAtTheirTimes()
	{
		const string jungle = "Worlds/Jungle/Animations/jungle";
		const string totemFrame = "en_totem_attack_17_0008";
		ForgeAnimationManager.LoadLibrary(jungle);
		// The library is loaded twice and unloaded once, so it stays loaded for the animation
		// below. The second unload at the end empties it.
		ForgeAnimationManager.LoadLibrary(jungle);
		ForgeAnimationManager.UnloadLibrary(jungle);

		GameObject totem = MenuKit.Obj("Totem", null).With<MeshRenderer>().With<ForgeSprite>();
		ForgeSprite sprite = totem.GetComponent<ForgeSprite>();
		ForgeAnimation2d animation = totem.AddComponent<ForgeAnimation2d>();
		animation.PlayAnimation("totem_atk", false);
		EngineHost.Step(5);
		// No frame shows during the first 5 steps. The frame appears by step 11, and the
		// non-looping animation has ended by step 17, keeping that frame.
		Assert.Equal("-- none --", sprite.textureName);
		EngineHost.Step(6);
		Assert.Equal(totemFrame, sprite.textureName);
		EngineHost.Step(6);
		Assert.False(animation.IsPlaying());
		Assert.Equal(totemFrame, sprite.textureName);

		ForgeTextureInfo info;
		Material material;
		// AcquireTexture returns the material the sprite already uses, with UVs inset by half a
		// texel. On a 128-pixel atlas, a frame covering x 0 to 64 and y 64 to 128 gives 0.5/128 to
		// 63.5/128 and 64.5/128 to 127.5/128.
		Assert.True(ForgeTextureManager.AcquireTexture(totemFrame, ForgeMaterialType.SPRITE_MULTIPLY, out info, out material));
		Assert.Same(totem.renderer.sharedMaterial, material);
		Assert.Equal(new Vector2(0.5f / 128f, 64.5f / 128f), info.topLeftUV);
		Assert.Equal(new Vector2(63.5f / 128f, 127.5f / 128f), info.bottomRightUV);
		ForgeTextureManager.ReleaseTexture(totemFrame);
		EngineHost.Step();
		// The test compares with != and == because Unity's overloaded equality reports a destroyed
		// object as null. The material outlives the release while the totem still uses it, and it
		// is gone two steps after the totem is destroyed.
		Assert.True(material != null);
		Object.Destroy(totem);
		EngineHost.Step(2);
		Assert.True(material == null);

		GameObject marker = MenuKit.Obj("Marker", null).With<MeshRenderer>().With<BoxCollider>().With<ForgeSprite>();
		ForgeSprite quad = marker.GetComponent<ForgeSprite>();
		quad._textureName = totemFrame;
		quad._anchorType = ForgeSprite.AnchorType.TopLeft;
		quad._pivot = new Vector2(8f, 0f);
		quad._forceColliderSize = true;
		EngineHost.Step();
		// With the top-left anchor and an 8-pixel pivot, the first vertex lands at x 0.125, which
		// is 8/64. The forced collider is centred half a unit right of and below that corner, at
		// 0.625 and -0.5.
		Assert.Equal(new Vector3(0.125f, 0f, 0f), marker.GetComponent<MeshFilter>().sharedMesh.vertices[0]);
		Assert.Equal(new Vector3(0.625f, -0.5f, 0f), marker.GetComponent<BoxCollider>().center);

		ForgeAnimationManager.UnloadLibrary(jungle);
		Assert.Null(ForgeAnimationManager.GetAnimation("totem_atk"));
	}

	[Fact]
	public void S7_GameCenterReportsUnlockedAchievementsAndScoresInItsTableOrder()
	{
		GameState state = LoadGameState();
		state.GetAchievement(AchievementId.FOOL).Unlocked = true;
		state.GetAchievement(AchievementId.DUST).Unlocked = true;
		state.GetLevel("Antarctic_02").BestScore = 100;
		state.GetLevel("Antarctic_Bonus_01").BestScore = 7;
		state.GetWorld("Jungle").endless.BestScore = 30;
		state.GetWorld("Jungle").endless.BestDistance = 50;
		GameCenter.synchronize();
		List<string> reports = EngineHost.SocialReports;
		// Reports come in table order, 24 in all: the unlocked achievements at 100, then one score
		// per leaderboard.
		Assert.Equal(24, reports.Count);
		// Antarctic_02's score of 100 comes right after a report of 0, so leaderboards with no
		// score still report 0.
		Assert.Equal(new[] { "ReportProgress aloha.achievement.Fool 100", "ReportProgress aloha.achievement.Dust 100", "ReportScore aloha.10001321 0", "ReportScore aloha.10001322 100" }, reports.GetRange(0, 4));
		Assert.Equal(new[] { "ReportScore aloha.10001333 30", "ReportScore aloha.10001334 50" }, reports.GetRange(14, 2));
		// The last report is the total of the best scores, 100 + 7 + 30 = 137; the endless
		// distance of 50 is not counted.
		Assert.Equal("ReportScore aloha.10001320 137", reports[23]);

		GameCenter.openAchievementsUI();
		Assert.Equal(24, reports.Count);
		// Opening the achievements UI without authentication logs the failure, sends no report and
		// shows no UI.
		Assert.Contains("Authentication failed", EngineHost.Log);
		Assert.DoesNotContain("ShowAchievementsUI", EngineHost.Log);
	}

	[Fact]
	public void S8_InterstitialsAreAskedForOnlyWhileTheGameIsUnbought()
	{
		int shown = StartAppWrapper.showAdRequests;
		MenuKit.App("SplashMenu", "GuiSplash");
		EngineHost.Step(4);
		Assert.Contains("SplashMenu -> OnInit (request ChartBoost Ad)", EngineHost.Log);
		// The splash init raises the show counter by one, and each ShowInterstitial call raises it
		// by one more.
		Assert.Equal(shown + 1, StartAppWrapper.showAdRequests);
		// As the pause and level-clear screens do on their init.
		AlohaFSM.advRevMob.ShowInterstitial();
		Assert.Equal(shown + 2, StartAppWrapper.showAdRequests);

		AlohaFSM.gameState.shop.JungleAndDesert = true;
		EngineHost.Shutdown();
		Restart(keepPrefs: true);
		shown = StartAppWrapper.showAdRequests;
		int loaded = StartAppWrapper.loadAdRequests;
		MenuKit.App("SplashMenu", "GuiSplash");
		EngineHost.Step(4);
		AlohaFSM.advRevMob.ShowInterstitial();
		Assert.Contains("SplashMenu -> OnInit (request ChartBoost Ad)", EngineHost.Log);
		// Once the game is bought and the prefs are reloaded, the splash still logs its request,
		// but neither counter moves.
		Assert.Equal(shown, StartAppWrapper.showAdRequests);
		Assert.Equal(loaded, StartAppWrapper.loadAdRequests);
	}

	// Each level is entered from the world map through LevelFSM, then the app quits and starts again on its saved prefs.
	[Fact]
	public void S9_TheIntroAndTheFinalSceneMoviesPlayOnceFromTheirLevelsAndAreThenUnlocked()
	{
		for (int run = 0; run < 2; run++)
		{
			LevelKit.Enter("Jungle_01");
			// On the first run MOVIE_1B starts locked; on the second run it is already unlocked
			// from the saved prefs.
			Assert.Equal(run == 1, AlohaFSM.gameState.GetMovie(AppSettings.MOVIE_1B).Unlocked);
			EngineHost.Tap(new Vector2(480f, 320f));
			LevelKit.StepUntil(() => GameObject.Find("InGameGuiIntroRoot") != null);
			// The expected count of 1 - run means the intro movie is logged on the first run only.
			Assert.Equal(1 - run, EngineHost.Log.FindAll(l => l.Contains(AppSettings.MOVIE_1A)).Count);
			Assert.True(AlohaFSM.gameState.GetMovie(AppSettings.MOVIE_1A).Unlocked);
			EngineHost.Shutdown();
			Restart(keepPrefs: true);

			GameplayEndTests.Enter("Desert_05");
			// The Antarctic Fridge prefab is placed under the Desert path before Desert_05 begins.
			EngineHost.PlaceResource("Worlds/Desert/Actors/Fridge", Resources.Load("Worlds/Antarctic/Actors/Fridge"));
			LevelKit.Begin();
			GameplayEndTests.End(15f);
			// Steps for up to 900 frames until the Desert level-clear scene is requested.
			LevelKit.StepUntil(() => MenuKit.Asked("GuiLevelClearDesert"), 900);
			Assert.Equal(1 - run, EngineHost.Log.FindAll(l => l.Contains(AppSettings.MOVIE_1B)).Count);
			Assert.True(AlohaFSM.gameState.GetMovie(AppSettings.MOVIE_1B).Unlocked);
			EngineHost.Shutdown();
			Restart(keepPrefs: true);
		}
	}

	[Fact]
	public void S10_BackGoesFromCreditsToOptionsToTheMainMenuWhichQuits()
	{
		new GameObject("AlohaFSM").AddComponent<AlohaFSM>();
		EngineHost.Step();
		MenuFSM.startingMenu = "CreditsMenu";
		EngineHost.Step(3);
		Assert.Contains(EngineHost.Log, l => l.Contains("'GuiCredits'"));
		foreach (string scene in new[] { "'GuiOptions'", "'GuiMainmenu'" })
		{
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.Step(2);
			Assert.Contains(EngineHost.Log, l => l.Contains(scene));
			// Escape from credits and from options only goes back one screen; quitting is
			// requested only from the main menu.
			Assert.False(EngineHost.QuitRequested);
		}
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Step(2);
		Assert.True(EngineHost.QuitRequested);
	}
}
