/*
 * Defines the menu state group. The constructor resets the shared static flags and registers every
 * menu state, including three how-to-play pages whose prev and next transitions form a ring.
 * Static fields carry settings between states, such as which menu InitMenu opens and whether the
 * next scene load replaces the current one. The two SetHowToPlay methods reconfigure all three
 * pages together. Entering the group loads animation libraries and acquires a back-button texture;
 * exiting releases them and clears the music.
 */
using UnityEngine;

public class MenuFSM : AppFSM.StateGroup
{
	public static bool showLogoAnimation = true;

	public const float kPauseBetweenBlinkAndHand = 2f;

	public static string startingMenu;

	public static PenguinId lastUsedPenguinId;

	public static bool replaceSceneOnNextLoad;

	public static bool animateHowToPlayBackButton;

	public static string returnFromShopMenu;

	public static int initialWorldSelectionTarget;

	public static ShopMenu shopMenu;

	private static HowToPlay howToPlay1;

	private static HowToPlay howToPlay2;

	private static HowToPlay howToPlay3;

	public MenuFSM(string n) : base(n)
	{
		// The statics outlive any instance, so each new group starts at the splash screen with the
		// logo movie and no pending replace.
		replaceSceneOnNextLoad = false;
		MenuFSM.showLogoAnimation = true;
		MenuFSM.startingMenu = "SplashMenu";
		MenuFSM.returnFromShopMenu = "MainMenu";
		this.AddState(new InitMenu("InitMenu"));
		this.AddState(new SplashMenu("SplashMenu"));
		this.AddState(new MainMenu("MainMenu"));
		this.AddState(new WorldSelectorMenu("WorldSelectorMenu"));
		this.AddState(new LevelSelectorMenu("LevelSelectorAntarctic", "GuiWorldMapIce"));
		this.AddState(new LevelSelectorMenu("LevelSelectorJungle", "GuiWorldMapJungle"));
		this.AddState(new LevelSelectorMenu("LevelSelectorDesert", "GuiWorldMapDesert"));
		this.AddState(new OptionsMenu("OptionsMenu"));
		this.AddState(new AchievementsMenu("AchievementsMenu"));
		this.AddState(new CreditsMenu("CreditsMenu"));
		this.AddState(new ExtrasMenu("ExtrasMenu"));
		MenuFSM.shopMenu = new ShopMenu("ShopMenu");
		this.AddState(MenuFSM.shopMenu);
		this.AddState(new LevelClearMenu("LevelClearAntarctic", "GuiLevelClearAntarctic", "LevelSelector"));
		this.AddState(new LevelClearMenu("LevelClearJungle", "GuiLevelClearJungle", "LevelSelector"));
		this.AddState(new LevelClearMenu("LevelClearDesert", "GuiLevelClearDesert", "LevelSelector"));
		this.AddState(new LevelClearMenuEndless("LevelClearAntarcticEndless", "GuiLevelClearAntarcticEndless", "LevelSelector"));
		this.AddState(new LevelClearMenuEndless("LevelClearJungleEndless", "GuiLevelClearJungleEndless", "LevelSelector"));
		this.AddState(new LevelClearMenuEndless("LevelClearDesertEndless", "GuiLevelClearDesertEndless", "LevelSelector"));
		// Page links: page 1 has prev to 3 and next to 2; page 2 has prev to 1 and next to 3; page
		// 3 has prev to 2. Every page's back returns to OptionsMenu.
		MenuFSM.howToPlay1 = new HowToPlay("HowToPlay1", "HowToPlay1", new AppFSM.Transition("HowToPlay1", "HowToPlay3", AppFSM.TransitionType.TAILCALL), new AppFSM.Transition("HowToPlay1", "HowToPlay2", AppFSM.TransitionType.TAILCALL), new AppFSM.Transition("HowToPlay1", "OptionsMenu", AppFSM.TransitionType.TAILCALL), 1);
		this.AddState(MenuFSM.howToPlay1);
		MenuFSM.howToPlay2 = new HowToPlay("HowToPlay2", "HowToPlay2", new AppFSM.Transition("HowToPlay2", "HowToPlay1", AppFSM.TransitionType.TAILCALL), new AppFSM.Transition("HowToPlay2", "HowToPlay3", AppFSM.TransitionType.TAILCALL), new AppFSM.Transition("HowToPlay2", "OptionsMenu", AppFSM.TransitionType.TAILCALL), 2);
		this.AddState(MenuFSM.howToPlay2);
		// Page three's next starts with null endpoints. Only SetNext, called from either
		// SetHowToPlay method, fills them in, so one of those methods has to run before the page
		// advances.
		MenuFSM.howToPlay3 = new HowToPlay("HowToPlay3", "HowToPlay3", new AppFSM.Transition("HowToPlay3", "HowToPlay2", AppFSM.TransitionType.TAILCALL), new AppFSM.Transition(null, null, AppFSM.TransitionType.TAILCALL), new AppFSM.Transition("HowToPlay3", "OptionsMenu", AppFSM.TransitionType.TAILCALL), 3);
		this.AddState(MenuFSM.howToPlay3);
	}

	/// <summary>
	/// Button mode: page three wraps to page one inside the group, and the back button is flagged
	/// to animate.
	/// </summary>
	public static void SetHowToPlayFromOptions()
	{
		MenuFSM.animateHowToPlayBackButton = true;
		MenuFSM.howToPlay3.SetNext("HowToPlay3", "HowToPlay1");
		MenuFSM.howToPlay3.SetExitGroupOnNext(false);
		MenuFSM.howToPlay1.SetIsFromOptions(true);
		MenuFSM.howToPlay2.SetIsFromOptions(true);
		MenuFSM.howToPlay3.SetIsFromOptions(true);
	}

	/// <summary>
	/// Arrow mode: page three's next becomes MenuFSM to LevelFSM and is added on the group's
	/// parent, so finishing the tutorial leaves the menus.
	/// </summary>
	public static void SetHowToPlayFromWorldMap()
	{
		MenuFSM.animateHowToPlayBackButton = false;
		MenuFSM.howToPlay3.SetNext("MenuFSM", "LevelFSM");
		MenuFSM.howToPlay3.SetExitGroupOnNext(true);
		MenuFSM.howToPlay1.SetIsFromOptions(false);
		MenuFSM.howToPlay2.SetIsFromOptions(false);
		MenuFSM.howToPlay3.SetIsFromOptions(false);
	}

	public override void OnEntry()
	{
		base.OnEntry();
		AlohaFSM.gameCamera.ResetCameraForMenu();
		// Each HowToPlay page also loads and unloads the arrow library itself. These group-level
		// loads pair with the unloads in OnExit.
		ForgeAnimationManager.LoadLibrary("Common/Animations/how_to_play_arrow");
		ForgeAnimationManager.LoadLibrary("Common/Animations/premium_gui");
		ForgeAnimationManager.LoadLibrary("Common/Animations/mainmenu_run_lib");
		ForgeTextureInfo forgeTextureInfo;
		Material material;
		// The texture info and material outputs are not used. The acquire pairs with
		// ReleaseTexture in OnExit.
		ForgeTextureManager.AcquireTexture("common_backbutton", ForgeMaterialType.SPRITE_MULTIPLY, out forgeTextureInfo, out material);
	}

	public override void OnExit()
	{
		base.OnExit();
		ForgeTextureManager.ReleaseTexture("common_backbutton");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/how_to_play_arrow");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/premium_gui");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/mainmenu_run_lib");
		AlohaFSM.musicHandler.SetCurrentMusic(null);
	}
}
