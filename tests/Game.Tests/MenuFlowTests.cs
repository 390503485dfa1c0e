using System;
using UnityEngine;
using Xunit;
using static MenuKit;

public class MenuFlowTests : EngineTest
{
	static GameObject Label(string name, GameObject parent)
	{
		return Text(name, parent).With<ForgeTextEffect>();
	}

	static string Shows(string path)
	{
		return GameObject.Find(path).GetComponent<CCText>().Text;
	}

	static bool Lit(string path)
	{
		return GameObject.Find(path).renderer.enabled;
	}

	static AudioClip Sound(string name)
	{
		return (AudioClip)Resources.Load("Common/Sounds/Effects/" + name);
	}

	static bool Played(AudioClip clip)
	{
		return Array.Exists(AlohaFSM.audioHub.GetComponents<AudioSource>(), s => s.clip == clip);
	}

	// The globe (worlds 60 degrees apart) with a lock cover on each world's image, and a sign per world.
	static void WorldSelection(GameObject root)
	{
		GameObject bg = Obj("Background", root);
		Button("BackButton", Obj("GuiElement_BackButton", root), -6f, 4f);
		GameObject globe = Obj("WorldBackground", bg).With<BoxCollider>();
		globe.GetComponent<BoxCollider>().size = new Vector3(8f, 4f, 1f);
		AlohaGuiWorldSelector ws = globe.AddComponent<AlohaGuiWorldSelector>();
		Obj("Hand", globe).With<MeshRenderer>().With<ForgeAnimation2d>().With<WorldSelectionHand>();
		ws.worldOffsetAngle = 60f;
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
			cover.GetComponent<WorldLock>().world = new[] { "Antarctic", "Jungle", "Desert" }[i];
			cover.animation.clip = new AnimationClip { name = "Lock", length = 1f };
			ForgeGuiBackground back = Obj(names[i] + "Background", bg).With<ForgeGuiBackground>().GetComponent<ForgeGuiBackground>();
			GameObject sign = Button(names[i] + "Sign", signs, -4f + 4f * i, 3f).With<Animation>();
			foreach (string n in new[] { "WorldNameText", "StarNumber", "UnlockText", "BuyText" })
				Label(n, sign);
			Obj("Star", sign).With<MeshRenderer>().renderer.enabled = false;
			GameObject shop = Button("ShopButton", sign, 0f, 0f);
			shop.renderer.enabled = false;
			Obj("GuiTextNew", shop).SetActive(false);
			if (i == 0) { ws.iceWorld = world; ws.iceBackground = back; }
			if (i == 1) { ws.jungleWorld = world; ws.jungleBackground = back; }
			if (i == 2) { ws.desertWorld = world; ws.desertBackground = back; }
		}
	}

	// A level marker as the map holds it: named as its level, one button per state, on a spot of the map.
	static GameObject Marker(string level, GameObject map, float x, float y)
	{
		GameObject go = Obj(level, Obj("Spot", map, x, y));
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
		Obj("Tracks", map);
		for (int i = 0; i < 5; i++)
		{
			GameObject level = Marker("Antarctic_0" + (i + 1), map, -5f + 2f * i, 0f);
			for (int k = 0; k < 3; k++)
			{
				GameObject star = Obj("Star" + k, Obj("GuiElement_star" + k, level)).With<LevelSelectorStar>();
				Obj("FoundStar", star);
				Obj("NotFoundStar", star);
			}
			level.AddComponent<LevelSelector>().levelName = level.name;
			Marker("Antarctic_Bonus_0" + (i + 1), map, -5f + 2f * i, 2f).AddComponent<BonusLevelSelector>().levelName = "Antarctic_Bonus_0" + (i + 1);
		}
		Marker("Antarctic_Endless", map, 5f, -2f).With<Animation>().AddComponent<EndlessLevelSelector>().levelName = "Antarctic_Endless";
		map.AddComponent<WorldMap>().world = "Antarctic";
		GameObject locator = Obj("PlayerLocator", bg);
		Obj("Arrow", locator).With<Animation>().AddComponent<ForgeSprite>()._size = Vector2.zero;
		locator.AddComponent<PlayerLocator>();
	}

	static void OpenMap(string level)
	{
		EngineHost.RegisterScene("GuiWorldMapIce", Scene("GuiWorldMapRoot", WorldMapIce));
		App("LevelSelectorAntarctic");
		LevelFSM.currentWorld = AlohaFSM.gameState.worlds[0];
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(level);
	}

	[Fact]
	public void M8_SignsCountStarsASwipeTurnsTheGlobeLockedWorldsAreRefusedAndAnUnlockedOneOpensItsMap()
	{
		EngineHost.RegisterScene("GuiWorldSelection", Scene("GuiWorldSelectionRoot", WorldSelection));
		App("WorldSelectorMenu");
		WorldState ice = AlohaFSM.gameState.worlds[0];
		ice.levels[1].Unlocked = true;
		ice.levels[0].SetStarFound(0, true);
		ice.levels[0].SetStarFound(2, true);
		ice.levels[1].SetStarFound(1, true);
		EngineHost.Step(6);
		Assert.Equal("3/15", Shows("IceSign/StarNumber"));
		Assert.True(Lit("IceSign/Star"));
		Assert.True(Lit("JungleSign/ShopButton") && Lit("DesertSign/BuyText"));

		GameObject globe = GameObject.Find("WorldBackground");
		AlohaGuiWorldSelector ws = globe.GetComponent<AlohaGuiWorldSelector>();
		Drag(globe, -200f);
		EngineHost.Step(30);
		Assert.Equal(1, MenuFSM.initialWorldSelectionTarget);
		Assert.Equal(0f, ws.jungleWorld.realAngle, 1);

		Press("WorldBackground");
		Assert.True(GameObject.Find("Jungle/Image/Lock").animation.isPlaying);
		Assert.True(Played(ws.lockedTapSound));
		Assert.False(Asked("GuiWorldMapJungle"));

		Drag(globe, 200f);
		EngineHost.Step(30);
		Press("WorldBackground");
		Assert.Same(ice, LevelFSM.currentWorld);
		Assert.Same(ice.levels[1], LevelFSM.currentLevel);
		Assert.True(Asked("GuiWorldMapIce"));

		EngineHost.Reset();
		EngineHost.RegisterScene("GuiWorldSelection", Scene("GuiWorldSelectionRoot", WorldSelection));
		App("WorldSelectorMenu");
		EngineHost.Step(6);
		Press("JungleSign/ShopButton");
		Assert.True(Asked("GuiShop"));
		Assert.Equal("WorldSelectorMenu", MenuFSM.returnFromShopMenu);
	}

	[Fact]
	public void M9_TheMarkerWalksToATappedLevelThePanelShowsItLockedOnesShowHintsBuyOpensTheShopAndRunStartsTheLevel()
	{
		OpenMap("Antarctic_01");
		WorldState ice = AlohaFSM.gameState.worlds[0];
		ice.levels[1].Unlocked = ice.levels[2].Unlocked = true;
		ice.levels[2].BestScore = 1234;
		EngineHost.Step(6);
		Transform marker = GameObject.Find("PlayerLocator").transform;
		Assert.Equal(GameObject.Find("Antarctic_01").transform.position, marker.position);

		Press("Antarctic_03/UnlockedButton");
		Assert.Same(ice.levels[2], LevelFSM.currentLevel);
		Assert.NotEqual(GameObject.Find("Antarctic_03").transform.position, marker.position);
		EngineHost.Step(30);
		Assert.Equal(GameObject.Find("Antarctic_03").transform.position, marker.position);
		Assert.True(GameObject.Find("Antarctic_03/SelectedButton").activeSelf);
		Assert.Equal(ForgeTextManager.GetText(107), Shows("LevelNameText"));
		Assert.Equal("1234", Shows("BestText"));
		Assert.True(Lit("RunButton") && !Lit("UnlockLevelText"));

		Press("Antarctic_04/LockedButton");
		EngineHost.Step(30);
		Assert.True(Lit("UnlockLevelText") && !Lit("RunButton") && !Lit("BuyButton"));
		Assert.Equal("", Shows("LevelNameText"));

		Press("Antarctic_Endless/LockedButton");
		Assert.True(Lit("UnlockText") && Lit("BuyButton"));
		Press("BuyButton");
		Assert.True(Asked("GuiShop"));
		Assert.Equal("LevelSelectorAntarctic", MenuFSM.returnFromShopMenu);
		Assert.Same(ice.levels[2], LevelFSM.currentLevel);

		EngineHost.Reset();
		OpenMap("Antarctic_Endless");
		ice = AlohaFSM.gameState.worlds[0];
		ice.endless.Unlocked = true;
		ice.endless.BestDistance = 321;
		AlohaFSM.gameState.ShowHowToPlayBeforeRun = false;
		EngineHost.Step(6);
		Assert.Equal(ForgeTextManager.GetText(200), Shows("EndlessNameText"));
		Assert.Equal("321", Shows("DistText"));
		Press("RunButton");
		Assert.True(Asked("GuiLoadingLevel"));
	}
}
