using UnityEngine;

// Builds what gameplay tests need of a level: the statics LevelFSM sets for a session, boxes, and
// the player prefab Level instantiates (Common/Actors/Player) with the assets its Start loads.
public static class LevelKit
{
	public static void Session(string levelName = "Antarctic_02")
	{
		AlohaFSM.gameState = Spawn("Common/App/GameState").GetComponent<GameState>();
		AlohaFSM.audioHub = Spawn("Common/Sounds/AudioHub").GetComponent<AudioHub>();
		LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld(levelName.Substring(0, levelName.IndexOf('_')));
		LevelFSM.currentLevel = AlohaFSM.gameState.GetLevel(levelName);
		LevelFSM.ingameGuiState = new IngameGUI("InGameGui", IngameGUI.GuiType.NORMAL);
		foreach (string lib in new[] { "boss", "athlete", "annie", "fool", "clear_1", "clear_2", "atlas0_lib", "special_move_frames_lib" })
			ForgeAnimationManager.LoadLibrary("Common/Animations/" + lib);
	}

	public static GameObject Spawn(string path)
	{
		return (GameObject)Object.Instantiate(Resources.Load(path));
	}

	public static GameObject Box(string name, Vector3 center, Vector3 size, bool trigger = false, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = center;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// Per world: dust, then the special-move trails.
	static readonly string[][] PlayerEffects = {
		new[] { "Antarctic/Particles/ICE_snow_floor", "Antarctic/Particles/ANNIE_special_scia art", "Antarctic/Particles/ATLETA_special art" },
		new[] { "Jungle/Particles/JUNGLE_grass", "Jungle/Particles/ANNIE_special_scia", "Jungle/Particles/ATLETA_special" },
		new[] { "Desert/particles/DESERT_powder_floor", "Desert/particles/ANNIE_special_scia des", "Desert/particles/ATLETA_special des" },
	};

	public static void PlacePlayer()
	{
		GameObject hang = new GameObject("HangLocators");
		HangLocators locators = hang.AddComponent<HangLocators>();
		locators.locators = new[] { Child(hang, "L0").transform, Child(hang, "L1").transform, Child(hang, "L2").transform };
		EngineHost.PlaceResource("Common/Platforms/HangLocators", hang);
		foreach (string[] world in PlayerEffects) {
			GameObject dust = new GameObject("Dust");
			dust.AddComponent<ParticleEmitter>();
			dust.AddComponent<Dust>();
			EngineHost.PlaceResource("Worlds/" + world[0], dust);
			for (int i = 1; i < world.Length; i++) {
				GameObject trail = new GameObject("Trail");
				trail.AddComponent<ParticleSystem>();
				EngineHost.PlaceResource("Worlds/" + world[i], trail);
			}
		}
		EngineHost.PlaceResource("Common/Actors/AnnieFlower", new GameObject("AnnieFlower"));

		GameObject player = new GameObject("Player");
		player.tag = "Player";
		CharacterController controller = player.AddComponent<CharacterController>();
		controller.height = 1.2f;
		controller.radius = 0.4f;
		player.AddComponent<MeshRenderer>();
		for (int i = 0; i < 3; i++)
			player.AddComponent<AudioSource>();
		player.AddComponent<TrailRenderer>();
		player.AddComponent<ForgeAnimation2d>();
		GameObject baloon = Child(player, "Baloon");
		baloon.AddComponent<ForgeAnimation2d>();
		baloon.AddComponent<Baloon>();
		Child(baloon, "BaloonBkg").AddComponent<ForgeAnimation2d>();
		Child(player, "Shadow");
		GameObject bubble = Child(player, "Bubble");
		bubble.AddComponent<ForgeAnimation2d>();
		bubble.AddComponent<Barrier>();
		AlohaPlayer p = player.AddComponent<AlohaPlayer>();
		p.bubbleTransform = bubble.transform;
		p.runningAcceleration = 10f;
		p.speed1 = 6f;
		p.speed2 = 9f;
		p.speed3 = 12f;
		p.toSpeed2Time = 5f;
		p.toSpeed3Time = 5f;
		p.minJumpingVelocity = 6f;
		p.maxJumpingVelocity = 12f;
		p.doubleJumpingInitialVelocity = 10f;
		p.jumpingTime = 0.25f;
		p.stunningTime = 1f;
		p.respawnTime = 2f;
		p.invincibilityTime = 10f;
		p.blinkTime = 0.1f;
		p.maxNumHearts = 3;
		p.damageVelocity = new Vector2(-3f, 8f);
		p.bouncingDirection = new Vector3(-1f, 1f, 0f);
		p.bouncingSpeed = 20f;
		p.bouncingAngularVelocity = 720f;
		p.bouncingTime = 0.5f;
		p.stepTimeRun1 = p.foolStepTimeRun1 = 0.3f;
		p.stepTimeRun2 = p.foolStepTimeRun2 = 0.2f;
		EngineHost.PlaceResource("Common/Actors/Player", player);
	}

	// As Level does: instantiated under the spawn point, started, then resumed into running.
	public static AlohaPlayer Player(Vector3 position)
	{
		PlacePlayer();
		GameObject prefab = (GameObject)Resources.Load("Common/Actors/Player");
		GameObject go = (GameObject)Object.Instantiate(prefab, position, prefab.transform.rotation);
		LevelFSM.player = go.GetComponent<AlohaPlayer>();
		EngineHost.Step();
		LevelFSM.player.SendMessage("OnResume", SendMessageOptions.RequireReceiver);
		return LevelFSM.player;
	}
}
