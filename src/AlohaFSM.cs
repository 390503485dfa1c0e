/*
 * Bootstraps the app from a single root object. Awake destroys every other active GameObject it
 * finds, then Start spawns the shared game state, music, audio, camera and advertisement objects
 * from Resources and publishes them through static fields. Start then registers a menu state
 * machine and a level state machine. Each frame, Update steps the state machine and periodically
 * forces a garbage collection, and when the state machine stops, the root destroys itself.
 */
using UnityEngine;
using System;
using App;
using AppFSM;

public class AlohaFSM : AppFSMBase
{
	// Singleton Pattern!   
	public static  AlohaFSM appFSM   = null;

    public static GameState     gameState;
    public static AudioHub      audioHub;
    public static MusicHandler  musicHandler;

    public static GameCamera	gameCamera;
	

    public static AlohaRevMob   advRevMob;
    public static AlohaChartBoost advChartBoost;
    public static bool advOncePerPause = false;

    public int targetFramerate;
	
 
    // ------------------------------------------------------------------------
    private void OnApplicationPause( bool paused ) 
    // ------------------------------------------------------------------------
    {
        // The music handler is created in Start, so a pause that arrives before then is ignored.
        if (musicHandler != null)
            musicHandler.PauseMusic(paused);
    }
    
    //******************************************* AWAKE ************************//
    //
    //
    private void Awake()
    {
        //
        // We don't want more than one Instance of this class...
        //
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            if (go != gameObject)
                  Destroy( go ); 
        }
    }
    
    //******************************************* START ***********************//
    //
    //
    private void Start()
    {		
		base.Start();

        ForgeTextManager.ChangeLanguage(Application.systemLanguage);
		
		targetFramerate	= 60;
		Application.targetFrameRate = targetFramerate;
        Utils.Log("FILLRATE is {0}", SystemInfo.graphicsPixelFillrate);

        // Caps the longer screen side at 960 pixels and keeps the aspect ratio: for example,
        // 1920x1080 gives a factor of 0.5 and a full-screen resolution of 960x540, while a longer
        // side of 960 or less is left unchanged.
        const float LIMIT = 960.0f;
        Resolution r = Screen.currentResolution;
        
        int longerSide = Mathf.Max(r.width, r.height);
        if (longerSide > LIMIT)
        {
            float factor = LIMIT / longerSide;
            Screen.SetResolution((int)(r.width * factor), (int)(r.height * factor), true);
        }

        // Tick count is truncated to int, so the seed differs between runs.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

        // The state, music and audio objects are parented to this object, whereas the camera and
        // advertisement objects are separate roots marked with DontDestroyOnLoad.
        GameObject gStateGO = (GameObject)GameObject.Instantiate(Resources.Load("Common/App/GameState"));
        gStateGO.name = "GameState";
        gStateGO.transform.parent = transform;

        gameState = gStateGO.GetComponent<GameState>();

        GameObject musicGO = (GameObject)GameObject.Instantiate( Resources.Load("Common/Sounds/MusicEmitter"));
        musicGO.transform.parent = transform;

        musicHandler = musicGO.GetComponent<MusicHandler>();

        
        GameObject soundHubGO = (GameObject)GameObject.Instantiate( Resources.Load("Common/Sounds/AudioHub"));
        soundHubGO.transform.parent = transform;

        audioHub = soundHubGO.GetComponent<AudioHub>();

        GameObject cameraGO = (GameObject)GameObject.Instantiate(Resources.Load("Common/Actors/GameCamera"));
        DontDestroyOnLoad(cameraGO);
        gameCamera = cameraGO.GetComponent<GameCamera>();



        GameObject advGO = (GameObject)GameObject.Instantiate(Resources.Load("Common/App/Advertisement"));
        DontDestroyOnLoad(advGO);
        advRevMob = advGO.GetComponent<AlohaRevMob>();
        advChartBoost = advGO.GetComponent<AlohaChartBoost>();

        //
        // Create the FSM for the main menu
        //
        MenuFSM mainMenu = new MenuFSM("MenuFSM");

        //
        // Create the state-machines for each level
        //
        LevelFSM Level_X = new LevelFSM("LevelFSM");

        //
        // When we are ready install the FSMs and start them up!
        //
        AddState(mainMenu);
        AddState(Level_X);
		
		appFSM = this;
    }
    
    //******************************************* UPDATE **********************//
    private void Update()
    {		
        // 
        // Run the FSM
        //
		UpdateFSM();

        CheckGarbageCollection();
    }

    private void CheckGarbageCollection()
    {
        // This runs on frames 0, 30, 60 and so on, which is about twice a second at the 60 fps
        // target.
        if (Time.frameCount % 30 == 0)
        {
            System.GC.Collect();
        }
    }

    protected override void OnFSMStop()
    {
        Utils.Log("Quitting...");
        // Destroying the root also removes its parented children, but not the separate camera and
        // advertisement roots.
        Destroy(gameObject);
    }

}
