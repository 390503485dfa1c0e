/*
 * Runs one level inside an app-wide state machine: loading it, initializing it, playing its intro
 * and handing control back to the menus. LevelFSM builds its child states and static preload lists
 * in its constructor. It also holds the static level flags that the states share, and on entry it
 * picks which in-game GUI to use. LoadLevel loads the level scene additively, then over successive
 * updates loads the animation libraries, textures, sounds and objects for the shared assets and
 * the current world, and waits for a touch. InitLevel resets per-run values and waits for the
 * level to report ready; LevelIntro then runs the camera intro and waits for a skip or tap before
 * PlayLevel. FinalizeLevel releases what LoadLevel acquired, keyed by the same world name, so
 * currentWorld must not change between the two.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelFSM : AppFSM.StateGroup
{
    // FSM transitions
    AppFSM.Transition restartFromPause;
    /// <summary>
    /// Tail-call from this group to MenuFSM, handed to the ConfirmExit state.
    /// </summary>
    AppFSM.Transition exitLevel;
    
    // states
    public static IngameGUI ingameGuiState;
    IngameGUIConfirm exitLevelConfirm;
    IngameGUI normalGui;
    IngameGUI bonusGui;
    IngameGUI endlessGui;

    //Antarctic_02 & Antarctic_05 lordSnow effect
    GameObject lordSnow;

    // Level var
    public static WorldState currentWorld = null;
    /// <summary>
    /// Its name is the scene LoadLevel loads, and OnEntry compares it with currentWorld.endless to
    /// choose the endless GUI.
    /// </summary>
    public static BaseLevelState currentLevel = null;
    /// <summary>
    /// LoadLevel.OnExit fills this with FindObjectOfType once the scene is loaded, and
    /// FinalizeLevel sets it back to null; InitLevel and LevelIntro call into it, so they need it
    /// set first.
    /// </summary>
    public static Level level = null;
    /// <summary>
    /// LevelIntro polls this flag to leave its INTRO phase.
    /// </summary>
    public static bool introAnimEnded = false;
    public static bool gameOverAnimationEnded = false;
    /// <summary>
    /// InitLevel.OnEntry clears this and gameOver each time a level is initialized.
    /// </summary>
    public static bool levelEnded = false;
    public static bool reviveEndless = false;
    public static bool doDie = false;
    public static bool gameOver = false;
    
    // gameplay var
    public static AlohaPlayer player = null;
    public static Vector3 gameCameraMovement = Vector3.zero;
    public static Crowd crowd = null;
    /// <summary>
    /// Cleared by InitLevel.OnEntry on every level initialization.
    /// </summary>
    public static List<GameObject> resetOnRespawnList = new List<GameObject>();
    /// <summary>
    /// LevelIntro.OnInit takes this from the "FadeIn" object and LevelIntro.OnExit clears it, so it
    /// is non-null only while the intro state is active.
    /// </summary>
    public static FadeOutManager fadeOutManager = null;
    
    // preload assets
    public static List<string> animationPreloadList = new List<string>();
    /// <summary>
    /// Keys are world names plus "Common". LoadLevel and FinalizeLevel index it with
    /// currentWorld.name, so a world with no entry here throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, List<string>> texturePreloadDict = new Dictionary<string, List<string>>();
    public static List<string> objectPreloadList = new List<string>();

    /// <summary>
    /// Holds the results of Resources.Load from LoadLevel's OBJECTS phase until FinalizeLevel
    /// clears it.
    /// </summary>
    public static List<UnityEngine.Object> objectCache = new List<UnityEngine.Object>();

    /// <summary>
    /// Stays -1 until InitLevel sets it to 0 for a run.
    /// </summary>
    public static int starCounter = -1;
    public static bool newBestScore = false;
    public static int oldBestScore = 0;
    public static bool newBestDistance = false;
    public static int oldBestDistance = 0;
    public static int currentDistance = 0;

    // unlocking level & world state
    public static string unlockedNextLevel = null;
    public static string unlockedNextWorld = null;
    public static bool unlockedBonusLevel = false;
    public static bool unlockedEndlessLevel = false;
    public static int levelCompleted = 0;

    /// <summary>
    /// InitLevel fills this from LevelState.introMovie and LevelIntro.OnInit sets it back to null.
    /// Whether it is empty also decides which of those two states destroys the loading screen root.
    /// </summary>
    public static string playMovieBeforeIntro = null;
    public static string playMovieBeforeLevelClear = null;

    /// <summary>
    /// InitLevel sets this to true; while it is true, FinalizeLevel stops the music through
    /// PlayLevelMusic(false).
    /// </summary>
    public static bool stopMusicOnFinalize = false;

    // ingame purchase
    public static IngameGuiPurchase ingameGuiPurchase = null;
    public static bool doProductRequest = false;
    public static bool doIngamePurchase = false;
    public static bool ingamePurchaseSuccess = false;

    /// <summary>
    /// The static preload collections are cleared and refilled every time a LevelFSM is built.
    /// texturePreloadDict uses Add, so without the clear a second construction would throw
    /// ArgumentException on the duplicate keys.
    /// </summary>
    public LevelFSM(string n) : base(n)
    {
        // initialize FSM transitions:   
        restartFromPause = new AppFSM.Transition("PlayLevel", "LoadLevel", AppFSM.TransitionType.TAILCALL);
        exitLevel = new AppFSM.Transition("LevelFSM", "MenuFSM", AppFSM.TransitionType.TAILCALL);
    
        // add states to our group (AppFSM will make sure to keep them updated)
        AddState(new LoadLevel("LoadLevel"));
        AddState(new InitLevel("InitLevel"));
        AddState(new LevelIntro("LevelIntro"));
        AddState(new PlayLevel("PlayLevel"));
        AddState(new LevelPaused("LevelPaused"));
        AddState(new GameOverScreen("GameOver"));

        normalGui = new IngameGUI("IngameGUI", IngameGUI.GuiType.NORMAL);
        AddState(normalGui);

        bonusGui = new IngameGUI("IngameGUIBonus", IngameGUI.GuiType.BONUS);
        AddState(bonusGui);
        
        endlessGui = new IngameGUI("IngameGUIEndless", IngameGUI.GuiType.ENDLESS);
        AddState(endlessGui);
        
        // The second transition returns to LevelPaused if the restart is declined. FinalizeLevel
        // is passed in as a callback, and LoadLevel acquires the assets again on the restart.
        AddState(new IngameGUIConfirm("ConfirmRestartFromPause", this, restartFromPause, new AppFSM.Transition("ConfirmRestartFromPause", "LevelPaused", AppFSM.TransitionType.TAILCALL), false, true, false, FinalizeLevel));

        // Kept in a field so OnEntry can call SetConfirmGroup on it with this group's parent.
        exitLevelConfirm = new IngameGUIConfirm("ConfirmExit", this, exitLevel, new AppFSM.Transition("ConfirmExit", "LevelPaused", AppFSM.TransitionType.TAILCALL), true, true, true, null);
        AddState(exitLevelConfirm);

        AddState(new IngameOptions("IngameOptions"));

        ingameGuiPurchase = new IngameGuiPurchase("IngameGuiPurchase");
        AddState(ingameGuiPurchase);

        AddState(new IngameReviveEndless("IngameReviveEndless"));

        AddState(new PreEndLevel("PreEndLevel"));

        animationPreloadList.Clear();
        texturePreloadDict.Clear();
        objectPreloadList.Clear();

        // The path prefix also acts as a filter. LoadLevel and FinalizeLevel only touch entries
        // starting with "Common/" or "Worlds/<current world>/"; on Desert, for example, only the
        // Common and Desert entries are loaded.
        animationPreloadList.Add("Common/Animations/boss");
        animationPreloadList.Add("Common/Animations/annie");
        animationPreloadList.Add("Common/Animations/athlete");
        animationPreloadList.Add("Common/Animations/fool");

        animationPreloadList.Add("Common/Animations/clear_1");
        animationPreloadList.Add("Common/Animations/clear_2");

        animationPreloadList.Add("Common/Animations/animations_gui_ingame_lib");
        animationPreloadList.Add("Common/Animations/special_move_frames_lib");
        animationPreloadList.Add("Common/Animations/atlas0_lib");

        animationPreloadList.Add("Worlds/Antarctic/Animations/antartic_1");
        animationPreloadList.Add("Worlds/Antarctic/Animations/antartic_2");
        animationPreloadList.Add("Worlds/Antarctic/Animations/special_move_antartic");

        animationPreloadList.Add("Worlds/Jungle/Animations/jungle");
        animationPreloadList.Add("Worlds/Jungle/Animations/special_move_jungle");

        animationPreloadList.Add("Worlds/Desert/Animations/desert_1");
        animationPreloadList.Add("Worlds/Desert/Animations/desert_2");
        animationPreloadList.Add("Worlds/Desert/Animations/special_move_desert");

        // Each list is added to the dictionary before it is filled; the dictionary holds the same
        // list objects, so the Adds below show up through it.
        List<string> commonTextures = new List<string>();
        texturePreloadDict.Add("Common", commonTextures);
        List<string> jungleTextures = new List<string>();
        texturePreloadDict.Add("Jungle", jungleTextures);
        List<string> desertTextures = new List<string>();
        texturePreloadDict.Add("Desert", desertTextures);
        List<string> antarcticTextures = new List<string>();
        texturePreloadDict.Add("Antarctic", antarcticTextures);

        commonTextures.Add("annie_run1_01");
        commonTextures.Add("athlete_run1_01");
        commonTextures.Add("boss_run1_01");
        commonTextures.Add("fool_run1_01");

        antarcticTextures.Add("en_crab_death_0018");
        antarcticTextures.Add("en_seal_attack_0008");
        antarcticTextures.Add("glare_antarctic");

        jungleTextures.Add("en_totem_attack_17_0008");
        jungleTextures.Add("glare_jungle");

        desertTextures.Add("en_monkey_astonished_0009");
        desertTextures.Add("en_jackal_death_pala_2");
        desertTextures.Add("glare_desert");

        // The same prefix filter applies to objects. "Worlds/Desert/particles/..." still starts
        // with "Worlds/Desert/", so the lower-case folder name still matches.
        objectPreloadList.Add("Worlds/Antarctic/Particles/shine_special art");
        objectPreloadList.Add("Worlds/Antarctic/Particles/star_specialmove art 2");
        objectPreloadList.Add("Worlds/Jungle/Particles/shine_special");
        objectPreloadList.Add("Worlds/Jungle/Particles/star_specialmove1");
        objectPreloadList.Add("Worlds/Desert/particles/shine_special des");
        objectPreloadList.Add("Worlds/Desert/particles/star_specialmove des 2");
        objectPreloadList.Add("Worlds/Jungle/Particles/Bounce");
        objectPreloadList.Add("Worlds/Antarctic/Particles/explosion_special_matto art");
        objectPreloadList.Add("Worlds/Jungle/Particles/explosion_special_matto");
        objectPreloadList.Add("Worlds/Desert/particles/explosion_special_matto des");
        objectPreloadList.Add("Worlds/Antarctic/Particles/Explosion art");
        objectPreloadList.Add("Worlds/Jungle/Particles/Explosion");
        objectPreloadList.Add("Worlds/Desert/particles/Explosion des");
        objectPreloadList.Add("Worlds/Jungle/Actors/CrocodileShamanFireball");
        objectPreloadList.Add("Worlds/Jungle/Particles/esplosione magia");
        objectPreloadList.Add("Worlds/Jungle/Particles/esplosione_magia_bastone");
        objectPreloadList.Add("Worlds/Desert/Actors/MonkeyBullet");
        objectPreloadList.Add("Worlds/Jungle/Actors/TotemFireball");
        objectPreloadList.Add("Worlds/Jungle/Particles/splash");
        objectPreloadList.Add("Worlds/Jungle/Particles/bolle");
        objectPreloadList.Add("Worlds/Jungle/Actors/Fridge");
        objectPreloadList.Add("Worlds/Desert/Actors/Fridge");
        objectPreloadList.Add("Worlds/Antarctic/Actors/Fridge");
        objectPreloadList.Add("Worlds/Antarctic/Particles/ICE_nevischio_modified");
        objectPreloadList.Add("Common/Animations/CameraIntro");
        objectPreloadList.Add("Worlds/Jungle/Animations/BASE_BOUNCE");
        objectPreloadList.Add("Worlds/Jungle/Animations/BASE_IDLE");
        objectPreloadList.Add("Worlds/Jungle/Animations/ROPE_IDLE");
        objectPreloadList.Add("Worlds/Jungle/Animations/ROPE_SWING");
        objectPreloadList.Add("Worlds/Jungle/Animations/ROPE_SWING_START");
        objectPreloadList.Add("Worlds/Jungle/Animations/TOP_BOUNCE");
        objectPreloadList.Add("Worlds/Jungle/Animations/TOP_IDLE");
    }

    /// <summary>
    /// With play false, musicToPlay stays null and that null goes to SetCurrentMusic, and
    /// currentWorld is never read. With play true, currentWorld must be set; an unknown world name
    /// is logged and null is passed as well.
    /// </summary>
    public static void PlayLevelMusic(bool play)
    {
        string musicToPlay = null;

        // world specific music
        if (play)
        {
            switch (currentWorld.name)
            {
                case "Jungle":
                    musicToPlay = "Worlds/Jungle/Sounds/Musics/alh_m_jungle";
                    break;

                case "Desert":
                    musicToPlay = "Worlds/Desert/Sounds/Musics/alh_m_desert";
                    break;

                case "Antarctic":
                    musicToPlay = "Worlds/Antarctic/Sounds/Musics/alh_m_antarctic";
                    break;

                default:
                    Utils.LogError("Unknown world name {0}", currentWorld.name);
                    break;
            }
        }

        AlohaFSM.musicHandler.SetCurrentMusic(musicToPlay);
    }

    /// <summary>
    /// Undoes LoadLevel's work. It releases the current world's textures and then the common ones,
    /// and unloads the same prefix-filtered animation libraries, so currentWorld must still name
    /// the world that was loaded. It also empties objectCache and drops the level reference.
    /// </summary>
    public static void FinalizeLevel()
    {
        objectCache.Clear();

        // release level textures
        foreach (string textureName in texturePreloadDict[currentWorld.name])
        {
            ForgeTextureManager.ReleaseTexture(textureName);
        }
        // release common textures
        foreach (string textureName in texturePreloadDict["Common"])
        {
            ForgeTextureManager.ReleaseTexture(textureName);
        }

        // unload loaded libs
        string worldPrefix = String.Format("Worlds/{0}/", currentWorld.name);
        foreach (string animPath in animationPreloadList)
        {
            if (animPath.StartsWith("Common/") || animPath.StartsWith(worldPrefix))
            {
                ForgeAnimationManager.UnloadLibrary(animPath);
            }
        }

        level = null;

        if (stopMusicOnFinalize)
        {
            PlayLevelMusic(false);
        }
    }

    /// <summary>
    /// An endless level takes priority; otherwise a BonusLevelState gets the bonus GUI and any
    /// other level gets the normal one. currentLevel and currentWorld must be set before this group
    /// is entered.
    /// </summary>
    public override void OnEntry()
    {
        base.OnEntry();

        if (LevelFSM.currentLevel != LevelFSM.currentWorld.endless)
        {
            if (LevelFSM.currentLevel is BonusLevelState)
            {
                ingameGuiState = bonusGui;
            }
            else
            {
                ingameGuiState = normalGui;
            }
        }
        else ingameGuiState = endlessGui;

        exitLevelConfirm.SetConfirmGroup(parent);

        // Antarctic_02 & Antarctic_05 particle effect
        if (currentLevel.name == "Antarctic_02" || currentLevel.name == "Antarctic_05")
        {
            lordSnow = (GameObject)GameObject.Instantiate(Resources.Load("Worlds/Antarctic/Particles/ICE_nevischio_modified"));
            lordSnow.transform.parent = Camera.mainCamera.transform;
            lordSnow.transform.localPosition = new Vector3(12.7f, 7.0f, 6.0f);
        }
    }

    /// <summary>
    /// FinalizeLevel runs on every exit from the group, releasing the level's assets whichever way
    /// the level was left.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        FinalizeLevel();

        // Antarctic_02 & Antarctic_05 particle effect
        if (lordSnow != null)
        {
            // Deactivating first hides the object at once, because Destroy only takes effect at
            // the end of the frame.
            lordSnow.SetActive(false);
            GameObject.Destroy(lordSnow);
        }
    }
}

/// <summary>
/// Shows the "GuiLoadingLevel" screen while the level loads, one LoadPhase per update, and scales a
/// progress bar to match.
/// </summary>
public class LoadLevel : AppFSM.GuiSceneState
{
    /// <summary>
    /// The run order differs from the declared order: NextPhase goes NONE, SCENE, ANIMATIONS,
    /// TEXTURES_COMMON, TEXTURES_LEVEL, SOUNDS, OBJECTS, WAITUSER, FINAL.
    /// </summary>
    enum LoadPhase
    {
        NONE,
        ANIMATIONS,
        TEXTURES_COMMON,
        TEXTURES_LEVEL,
        SOUNDS,
        OBJECTS,
        SCENE,
        WAITUSER,
        FINAL
    }

    LoadPhase phase;

    AsyncOperation async;

    AppFSM.Transition toInit;

    ForgeSprite progressBar;
    string commonPrefix;
    string levelPrefix;
    GameObject tapToStartObj;
    GameObject tapTextObj;

    public LoadLevel(string n) : base(n, null)
    {
        // OnInit is handed to the wrapper, and loading only starts when OnInit calls NextPhase.
        sceneWrapper = new AppFSM.GuiSceneWrapper("GuiLoadingLevel", "GuiLoadingLevelRoot", OnInit, AppFSM.GuiSceneWrapper.LoadMode.REPLACE);

        toInit = new AppFSM.Transition(name, "InitLevel", AppFSM.TransitionType.TAILCALL);

        async = null;
    }

    public override void OnEntry()
    {
        base.OnEntry();

        // reset camera to an uninitialized state
        AlohaFSM.gameCamera.ResetCameraForGame();

        // In NONE, OnUpdate does no loading work until OnInit moves the phase on.
        phase = LoadPhase.NONE;
    }

    public override void OnInit()
    {
        base.OnInit();

        AlohaFSM.gameCamera.camera.clearFlags = CameraClearFlags.SolidColor;

        AlohaFSM.advOncePerPause = true;
		
		progressBar = GameObject.Find("ProgressBar").GetComponent<ForgeSprite>();
        tapToStartObj = GameObject.Find("LoadingTapToStart");
        tapTextObj = tapToStartObj.transform.FindChild("TapText").gameObject;

        //show the right tips
        string tipsGameobjectName = null;
        // The integer overload of Random.Range excludes its upper bound, so iTips is 1, 2 or 3 and
        // the default case is not reached.
        int iTips = UnityEngine.Random.Range(1, 4);
        switch (iTips)
        {
            case 1:
                tipsGameobjectName = "Tips1";
                break;
            case 2:
                tipsGameobjectName = "Tips2";
                break;
            case 3:
                tipsGameobjectName = "Tips3";
                break;
            default:
                break;
        }
        GameObject tipsObj = GameObject.Find(tipsGameobjectName);
        tipsObj.renderer.enabled = true;

        commonPrefix = "Common/";
        // For example "Worlds/Antarctic/", the same format FinalizeLevel builds for unloading.
        levelPrefix = String.Format("Worlds/{0}/", LevelFSM.currentWorld.name);

        // Leaving NONE starts the additive async load of the scene named after currentLevel.
        NextPhase();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Phases with no case below, NONE and FINAL, leave percent at 0.
        float percent = 0.0f;

        switch (phase)
        {
            case LoadPhase.SCENE:
                // Scene loading fills the first 20% of the bar; an async.progress of 0.5 gives
                // 0.1.
                percent = Mathf.Lerp(0.0f, 0.2f, async.progress);
                if (async.isDone) NextPhase();
                break;

            // Each of the following phases does all its work in one update and then advances, so
            // each takes exactly one frame.
            case LoadPhase.ANIMATIONS:
                foreach (string animPath in LevelFSM.animationPreloadList)
                {
                    if (animPath.StartsWith(commonPrefix) || animPath.StartsWith(levelPrefix))
                    {
                        ForgeAnimationManager.LoadLibrary(animPath);
                    }
                }
                percent = 0.4f;
                NextPhase();
                break;

            case LoadPhase.TEXTURES_COMMON:
                ForgeTextureInfo s;
                Material m;
                foreach (string textureName in LevelFSM.texturePreloadDict["Common"])
                {
                    ForgeTextureManager.AcquireTexture(textureName, ForgeMaterialType.SPRITE_MULTIPLY, out s, out m);
                }
                percent = 0.6f;
                NextPhase();
                break;

            case LoadPhase.TEXTURES_LEVEL:
                ForgeTextureInfo si;
                Material mi;
                foreach (string textureName in LevelFSM.texturePreloadDict[LevelFSM.currentWorld.name])
                {
                    ForgeTextureManager.AcquireTexture(textureName, ForgeMaterialType.SPRITE_MULTIPLY, out si, out mi);
                }
                percent = 0.8f;
                NextPhase();
                break;

            case LoadPhase.SOUNDS:
                AlohaFSM.audioHub.LoadSounds();
                percent = 0.9f;
                NextPhase();
                break;

            case LoadPhase.OBJECTS:
                foreach (string path in LevelFSM.objectPreloadList)
				{
					if (path.StartsWith(commonPrefix) || path.StartsWith(levelPrefix))
					{
                        LevelFSM.objectCache.Add(Resources.Load(path));
					}
				}
                percent = 1.0f;
                NextPhase();
                break;

            case LoadPhase.WAITUSER:
                percent = 1.0f;
                break;
        }

        // The bar's width runs from 1 to 66.4 while its height is kept; percent 0.6 gives 1 + 65.4
        // × 0.6 = 40.24.
        progressBar.spriteScale = new Vector2(Mathf.Lerp(1.0f, 66.4f, percent), progressBar.spriteScale.y);
    }

    /// <summary>
    /// Only a touch that begins during WAITUSER is acted on. It queues the move to InitLevel and
    /// sets the phase to FINAL, so later touches fall through to the base handler.
    /// </summary>
    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if (phase == LoadPhase.WAITUSER && e is AppFSM.TouchEvent)
        {
            AppFSM.TouchEvent te = e as AppFSM.TouchEvent;
            if (te.phase == TouchPhase.Began)
            {
                tapTextObj.animation.Stop();
                tapToStartObj.renderer.enabled = true;

                parent.AddTransition(toInit);
                NextPhase();
                return true;
            }
        }
        return base.OnConsumeInput(e);
    }

    /// <summary>
    /// The wrapper's scene root is cleared before the base exit. Afterwards the Level component of
    /// the additively loaded scene is looked up, and InitLevel relies on it.
    /// </summary>
    public override void OnExit()
    {
        sceneWrapper.SetSceneRoot(null);
        
        base.OnExit();

        LevelFSM.level = (Level)GameObject.FindObjectOfType(typeof(Level));
    }

    /// <summary>
    /// Advances one step. Leaving NONE also starts the scene load that the SCENE phase then waits
    /// on.
    /// </summary>
    void NextPhase()
    {
        switch(phase)
        {
            case LoadPhase.NONE:
                async = Application.LoadLevelAdditiveAsync(LevelFSM.currentLevel.name);
                phase = LoadPhase.SCENE;
                break;

            case LoadPhase.SCENE:
                phase = LoadPhase.ANIMATIONS;
                break;

            case LoadPhase.ANIMATIONS:
                phase = LoadPhase.TEXTURES_COMMON;
                break;

            case LoadPhase.TEXTURES_COMMON:
                phase = LoadPhase.TEXTURES_LEVEL;
                break;

            case LoadPhase.TEXTURES_LEVEL:
                phase = LoadPhase.SOUNDS;
                break;

            case LoadPhase.SOUNDS:
                phase = LoadPhase.OBJECTS;
                break;

            case LoadPhase.OBJECTS:
                // Only the y of the tap-to-start object's local position changes, to 0; x and z
                // are kept.
                Vector3 tapPosition = tapToStartObj.transform.localPosition;
                tapPosition.y = 0.0f;
                tapToStartObj.transform.localPosition = tapPosition;
                phase = LoadPhase.WAITUSER;
                break;

            case LoadPhase.WAITUSER:
                phase = LoadPhase.FINAL;
                break;
        }
    }
}

/// <summary>
/// Resets the per-run static values and calls level.OnInit once on entry. It then polls IsReady on
/// each update and queues the move to LevelIntro once it returns true.
/// </summary>
public class InitLevel : AppFSM.State
{
    AppFSM.Transition toIntro;

    public InitLevel(string n) : base(n)
    {
        toIntro = new AppFSM.Transition(name, "LevelIntro", AppFSM.TransitionType.TAILCALL);
    }

    public override void OnEntry()
    {
        base.OnEntry();
        
        LevelFSM.starCounter = 0;
        LevelFSM.levelEnded = false;
        LevelFSM.gameOver = false;
        LevelFSM.resetOnRespawnList.Clear();

        LevelFSM.level.OnInit();

        LevelFSM.stopMusicOnFinalize = true;

        // Only a LevelState supplies an intro movie; for any other level type,
        // playMovieBeforeIntro keeps its current value.
        if (LevelFSM.currentLevel is LevelState)
        {
            LevelFSM.playMovieBeforeIntro = ((LevelState) LevelFSM.currentLevel).introMovie;
        }
    }

    public override void OnUpdate()
    {
        if (LevelFSM.level.IsReady())
        {
            parent.AddTransition(toIntro);
        }
    }

    /// <summary>
    /// The loading screen root is destroyed exactly once: here if a movie is pending, otherwise in
    /// LevelIntro.OnInit.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();

        // the loading screen is not needed anymore when a movie is played before the intro
        if (!String.IsNullOrEmpty(LevelFSM.playMovieBeforeIntro))
        {
            GameObject.Destroy(GameObject.Find("GuiLoadingLevelRoot"));
        }
    }
}

/// <summary>
/// After OnInit it waits framesToBeSkipped updates, then starts the camera intro and the level
/// music. The intro ends when skip is pressed or when LevelFSM.introAnimEnded becomes true.
/// </summary>
public class LevelIntro : AppFSM.GuiSceneState
{
    enum LevelIntroPhase
    {
        INTRO,
        TAP_TO_START
    }
    
    LevelIntroPhase phase;

    GameCamera gameCamera;

    AppFSM.Transition toPlay;

    bool skipIntro;

    /// <summary>
    /// -1 means OnInit has not run yet, 0 to 60 counts the delay, and 61 means the intro has
    /// started.
    /// </summary>
    int frameCounter;
    int framesToBeSkipped;

    GameObject tapToStartObj;

    public LevelIntro(string name) : base(name, null)
    {
        sceneWrapper = new IngameMenuSceneWrapper("InGameGuiIntro", "InGameGuiIntroRoot", OnInit, false);

        toPlay = new AppFSM.Transition(name, "PlayLevel", AppFSM.TransitionType.TAILCALL);
    }

    public override void OnEntry()
    {
        base.OnEntry();

        phase = LevelIntroPhase.INTRO;

        gameCamera = Camera.mainCamera.GetComponent<GameCamera>();

        skipIntro = false;

        frameCounter = -1;
        framesToBeSkipped = 60;
    }

    public override void OnInit()
    {
        base.OnInit();
        
        // does the level has a movie to play just before the intro animation?
        if (String.IsNullOrEmpty(LevelFSM.playMovieBeforeIntro))
        {
            GameObject.Destroy(GameObject.Find("GuiLoadingLevelRoot"));
        }
        else
        {
            var movieState = AlohaFSM.gameState.GetMovie(LevelFSM.playMovieBeforeIntro);
            // The movie plays only the first time; the movie's state is then marked as played and
            // unlocked.
            if (movieState.NeverPlayed)
            {
                Utils.PlayMovie(LevelFSM.playMovieBeforeIntro, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
                movieState.NeverPlayed = false;
                movieState.Unlocked = true;
            }

            LevelFSM.playMovieBeforeIntro = null;
        }

        ForgeTwoStateButton skipBtn = GameObject.Find("SkipButton").GetComponent<ForgeTwoStateButton>();
        skipBtn.releasedAction = new ForgeDelegateAction(OnSkipPressed);
        sceneWrapper.AddGuiElement(skipBtn);

        tapToStartObj = GameObject.Find("TapToStart");
        tapToStartObj.SetActive(false);

        LevelFSM.fadeOutManager = GameObject.Find("FadeIn").GetComponent<FadeOutManager>();

        // do not start the intro animation immediately
        frameCounter = 0;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // is the intro animation started?
        if (frameCounter < 0)
        {
            return;
        }

        // let a few frames pass before starting the intro animation
        if (frameCounter < framesToBeSkipped)
        {
            ++frameCounter;
            return;
        }

        // time to start the intro animation because Unity it too slow in instantiating all the game objects
        if (frameCounter == framesToBeSkipped)
        {
            AlohaFSM.gameCamera.StartIntro();

            LevelFSM.PlayLevelMusic(true);

            ++frameCounter;
        }

        switch (phase)
        {
            // On a skip, play begins at once through OnTap. On a natural end, the skip button is
            // removed and the tap-to-start button is shown, and a press on it then calls OnTap.
            case LevelIntroPhase.INTRO :    {
                                                if (skipIntro || LevelFSM.introAnimEnded)
                                                {									
                                                    gameCamera.StopIntro();
												
                                                    if (skipIntro)
                                                    {                                                        
                                                        OnTap();
                                                    }
                                                    else
                                                    {
                                                        GameObject skipBtn = GameObject.Find("SkipButton");
                                                        sceneWrapper.RemoveGuiElement(skipBtn.GetComponent<ForgeTwoStateButton>());
                                                        skipBtn.SetActive(false);

                                                        tapToStartObj.SetActive(true);
                                                        ForgeTwoStateButton iniButton = tapToStartObj.GetComponent<ForgeTwoStateButton>();
                                                        iniButton.pressedAction = new ForgeDelegateAction(OnTap);
                                                        sceneWrapper.AddGuiElement(iniButton);

                                                        phase = LevelIntroPhase.TAP_TO_START;
                                                    }
                                                }
                                            }
                                            break;
        }
    }

    public override void OnExit()
    {
        base.OnExit();

        LevelFSM.fadeOutManager = null;
    }

    void OnSkipPressed()
    {
        skipIntro = true;
    }

    /// <summary>
    /// Reached from a skip, a tap-to-start press or a back event. It queues the move to PlayLevel,
    /// switches the camera to game mode and tells the level that play has begun.
    /// </summary>
    void OnTap()
    {
        parent.AddTransition(toPlay);
        gameCamera.StartGame();
        LevelFSM.level.OnPlay();
    }

    /// <summary>
    /// A back event starts play at once in any phase, even during the initial frame delay.
    /// </summary>
    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if (e is AppFSM.BackEvent)
        {
            OnTap();
            return true;
        }

        return base.OnConsumeInput(e);
    }
}

/// <summary>
/// Waits 30 updates after entry, then sets MenuFSM.replaceSceneOnNextLoad and asks the grandparent
/// state machine to move from LevelFSM to MenuFSM.
/// </summary>
public class PreEndLevel : AppFSM.State
{

    AppFSM.Transition toEndLevel;

    int frameCounter;
    int framesToBeSkipped;

    public PreEndLevel(string name)
        : base(name)
    {
        // The transition starts from "LevelFSM" rather than from this state, so OnUpdate adds it
        // to the parent's parent, which holds the LevelFSM group.
        toEndLevel = new AppFSM.Transition("LevelFSM", "MenuFSM", AppFSM.TransitionType.TAILCALL);
    }

    public override void OnEntry()
    {
        base.OnEntry();

        frameCounter = 0;
        framesToBeSkipped = 30;
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (frameCounter < framesToBeSkipped)
        {
            ++frameCounter;
        }
        else if (frameCounter == framesToBeSkipped)
        {
            MenuFSM.replaceSceneOnNextLoad = true;
            parent.GetParent().AddTransition(toEndLevel);
        }

    }

}
