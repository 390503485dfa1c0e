/*
 * Bootstraps a level scene on its own, and also runs in edit mode. It seeds the random generator,
 * creates the game camera and loads the shared and world animation libraries. It then fills the
 * LevelFSM and AlohaFSM globals, loads the in-game GUI scene additively and spawns the crowd 1000
 * units left of the player. Finally it sends the camera straight into play. Update finishes setup
 * over the next frames.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class Prototype : MonoBehaviour
{
	public string worldName;
	public int levelOfflineWidth;
	
	private int oldWidth;
	
	private int frameCounter;
		
	void Start ()
	{
		frameCounter = 0;
		// The clock ticks are cast to int to seed Unity's random generator.
		Random.seed = (int) System.DateTime.Now.Ticks;
		
		// Instance camera
		GameObject cameraObj = (GameObject) Instantiate(Resources.Load("Common/Actors/GameCamera"));
		AlohaFSM.gameCamera = cameraObj.GetComponent<GameCamera>();
		
		// Load common libraries
		// Shared animation
		ForgeAnimationManager.LoadLibrary("Common/Animations/boss");
		ForgeAnimationManager.LoadLibrary("Common/Animations/annie");
		ForgeAnimationManager.LoadLibrary("Common/Animations/athlete");
		ForgeAnimationManager.LoadLibrary("Common/Animations/fool");
		ForgeAnimationManager.LoadLibrary("Common/Animations/clear_1");
		ForgeAnimationManager.LoadLibrary("Common/Animations/clear_2");
		ForgeAnimationManager.LoadLibrary("Common/Animations/animations_gui_ingame_lib");
		ForgeAnimationManager.LoadLibrary("Common/Animations/atlas0_lib");
		ForgeAnimationManager.LoadLibrary("Common/Animations/special_move_frames_lib");
		// World animation
		switch (worldName) {
			case "Jungle":		ForgeAnimationManager.LoadLibrary("Worlds/Jungle/Animations/jungle");	
														break;
			case "Desert":		ForgeAnimationManager.LoadLibrary("Worlds/Desert/Animations/desert_1");	
														ForgeAnimationManager.LoadLibrary("Worlds/Desert/Animations/desert_2");	
														break;
			case "Antarctic":	ForgeAnimationManager.LoadLibrary("Worlds/Antarctic/Animations/antartic_1");	
														ForgeAnimationManager.LoadLibrary("Worlds/Antarctic/Animations/antartic_2");	
														break;
		}
				
		LevelFSM.level = (Level) FindObjectOfType(typeof(Level));
		
		// The game state comes from the prefab resource only when none is already set.
		if (AlohaFSM.gameState == null) {
			AlohaFSM.gameState = ((GameObject) Resources.Load("Common/App/GameState")).GetComponent<GameState>();
		}
		
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(LevelFSM.level.name);
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld(worldName);
		
		AlohaFSM.audioHub = ((GameObject) Instantiate(Resources.Load("Common/Sounds/AudioHub"))).GetComponent<AudioHub>();
		AlohaFSM.audioHub.LoadSounds();
		LevelFSM.ingameGuiState = new IngameGUI("IngameGUI", IngameGUI.GuiType.NORMAL);
		// GUI initialisation runs only after the additive scene load completes, some frames after
		// Start.
		StartCoroutine(LoadIngameGui());

		LevelFSM.player = GameObject.FindGameObjectWithTag("Player").GetComponent<AlohaPlayer>();

		string crowdPath = string.Empty;
		
		switch (worldName) {
			case "Jungle": 		crowdPath = "Worlds/Jungle/Actors/Crowd"; break;
			case "Desert": 		crowdPath = "Worlds/Desert/Actors/Crowd"; break;
			case "Antarctic": 	crowdPath = "Worlds/Antarctic/Actors/Crowd"; break;
			// For an unknown world, the error is logged and crowdPath stays empty.
			default: 			Utils.LogError("Unknown world name: {0}", worldName); break;
		}
		
		LevelFSM.crowd = ((GameObject) Instantiate(Resources.Load(crowdPath), LevelFSM.player.transform.position + new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity)).GetComponent<Crowd>();
		
		// The intro is started and stopped at once, so the camera goes directly into game mode.
		AlohaFSM.gameCamera.ResetCameraForGame();
		AlohaFSM.gameCamera.StartIntro();
		AlohaFSM.gameCamera.StopIntro();
		AlohaFSM.gameCamera.StartGame();
		
		Transform wallTrigger = cameraObj.transform.FindChild("BlockDestroyer");
		// The BlockDestroyer child is shifted 1000 units left, the same offset used for the crowd.
		wallTrigger.Translate(-1000.0f, 0.0f, 0.0f);
	}

	IEnumerator LoadIngameGui()
	{
		yield return Application.LoadLevelAdditiveAsync("InGameGuiMain");
		LevelFSM.ingameGuiState.OnInit();
	}

	/// <summary>
	/// Frame 0 only counts. Frame 1 sends OnResume to the player once. Every later frame keeps the
	/// crowd 1000 units left of the player.
	/// </summary>
	void Update()
	{
		if (frameCounter < 1) {
			frameCounter++;
		} else if (frameCounter == 1) {
			LevelFSM.player.SendMessage("OnResume");
			frameCounter++;
		} else if (frameCounter > 1) {
			LevelFSM.crowd.transform.position = LevelFSM.player.transform.position + new Vector3(-1000.0f, 0.0f, 0.0f);
		}
	}
}
