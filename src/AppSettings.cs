/*
 * Holds the game's shared settings in one static class: paths for sounds, music and prefabs, level
 * generator bounds, physics and speed values, score awards and text ids. Members declared const
 * are fixed at compile time and copied into every caller, so changing one means rebuilding the
 * code that reads it. Members declared static are ordinary fields that can be reassigned while the
 * game runs. Paths under Worlds belong to one world, and paths under Common are not tied to any
 * world.
 */
using UnityEngine;


/**
 * All const members that are referred to actors prefabs
 * must end with the suffix _PREFAB
 */
public static class AppSettings
{
	
	public enum ApplicationMode
	{
		DEFAULT,
		EXCHANGE
	}
	
	/// <summary>
	/// Because this mode is const, it is a compile-time constant, so any branch on it is settled
	/// when the code is built rather than at run time.
	/// </summary>
	public const ApplicationMode APPLICATION_MODE = ApplicationMode.DEFAULT;
	
	//--- AUDIO SETTINGS ---//
	
	/*
	 * Audio settings
	 * */
	public const string SFX_PLAYER_RUN_ANTARCTIC1 = "Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_01";
	/// <summary>
	/// Footstep sounds come in three variants per world, numbered 01 to 03. Each world's set sits
	/// in its own Worlds folder, and the sets differ only in folder and file suffix.
	/// </summary>
	public const string SFX_PLAYER_RUN_JUNGLE1 = "Worlds/Jungle/Sounds/Effects/alh_s_step_gr_01";
	public const string SFX_PLAYER_RUN_DESERT1 = "Worlds/Desert/Sounds/Effects/alh_s_step_st_01";
	
	public const string SFX_PLAYER_RUN_ANTARCTIC2 = "Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_02";
	public const string SFX_PLAYER_RUN_JUNGLE2 = "Worlds/Jungle/Sounds/Effects/alh_s_step_gr_02";
	public const string SFX_PLAYER_RUN_DESERT2 = "Worlds/Desert/Sounds/Effects/alh_s_step_st_02";
	
	public const string SFX_PLAYER_RUN_ANTARCTIC3 = "Worlds/Antarctic/Sounds/Effects/alh_s_step_ic_03";
	public const string SFX_PLAYER_RUN_JUNGLE3 = "Worlds/Jungle/Sounds/Effects/alh_s_step_gr_03";
	public const string SFX_PLAYER_RUN_DESERT3 = "Worlds/Desert/Sounds/Effects/alh_s_step_st_03";
	
	/// <summary>
	/// Paths under Common are not tied to a world folder, unlike the landing sounds beside them,
	/// which have one entry per world.
	/// </summary>
	public const string SFX_PLAYER_DAMAGE = "Common/Sounds/Effects/alh_s_damage";
	public const string SFX_PLAYER_DEATH = "Common/Sounds/Effects/alh_s_death";
	public const string SFX_PLAYER_TOUCHING_GROUND_ANTARCTIC = "Worlds/Antarctic/Sounds/Effects/alh_s_land_ic";
	public const string SFX_PLAYER_TOUCHING_GROUND_JUNGLE = "Worlds/Jungle/Sounds/Effects/alh_s_land_gr";
	public const string SFX_PLAYER_TOUCHING_GROUND_DESERT = "Worlds/Desert/Sounds/Effects/alh_s_land_st";
	public const string SFX_PLAYER_JUMP = "Common/Sounds/Effects/alh_s_jump";
	public const string SFX_PLAYER_DOUBLE_JUMP = "Common/Sounds/Effects/alh_s_jump_double";
	public const string SFX_PLAYER_FAST_RUN = "Common/Sounds/Effects/alh_s_turbo";
	public const string SFX_PLAYER_ALERT = "Common/Sounds/Effects/alh_s_switch_alert";
	public const string SFX_PLAYER_SWITCH = "Common/Sounds/Effects/alh_s_switch_ok";
	public const string SFX_PLAYER_PERFECT = "Common/Sounds/Effects/alh_s_switch_perfect";
	public const string SFX_NARROW_SLIDE = "Common/Sounds/Effects/alh_s_narrowslide";
	public const string SFX_MONEY_POWER = "Common/Sounds/Effects/alh_s_moneypower";
	public const string SFX_ROCKET_JUMP = "Common/Sounds/Effects/alh_s_rocketjump";

	public const string SFX_FADE = "Common/Sounds/Effects/alh_s_endlevel_fade";
	
	public const string SFX_ENEMY_EXPLOSION = "Common/Sounds/Effects/alh_s_enemy_explode";
	
	/// <summary>
	/// The enemy sounds in this block sit under Worlds/Antarctic; the blocks that follow move to
	/// Jungle and then Desert.
	/// </summary>
	public const string SFX_CRAB = "Worlds/Antarctic/Sounds/Effects/alh_s_crab";
	public const string SFX_LOBSTER = "Worlds/Antarctic/Sounds/Effects/alh_s_lobster";
	public const string SFX_SEAL_SLIDE = "Worlds/Antarctic/Sounds/Effects/alh_s_seal_attack";
	public const string SFX_SEAL_BOUNCE = "Worlds/Antarctic/Sounds/Effects/alh_s_seal_bounce";
	public const string SFX_ALBATROS = "Worlds/Antarctic/Sounds/Effects/alh_s_petrel";

	public const string SFX_SHAMAN_MAGIC = "Worlds/Jungle/Sounds/Effects/alh_s_sciaman_shot";
	public const string SFX_BOUNCING_PLATFORM = "Worlds/Jungle/Sounds/Effects/alh_s_flower_bounce";
	public const string SFX_TOTEM_FIREBALL = "Worlds/Jungle/Sounds/Effects/alh_s_totem_shot";
	public const string SFX_TOTEM_HIT = "Worlds/Jungle/Sounds/Effects/alh_s_totem_hit";
	
	public const string SFX_PIRANHA_BITE = "Worlds/Jungle/Sounds/Effects/alh_s_piranha_bite";
	public const string SFX_PIRANHA_ATTACK = "Worlds/Jungle/Sounds/Effects/alh_s_piranha_jump";
	
	
	/// <summary>
	/// The crocodile guard sound comes from Common, not from the Jungle folder that holds the
	/// sounds listed just before it.
	/// </summary>
	public const string SFX_CROCODILE_GUARD = "Common/Sounds/Effects/alh_s_warrior_step";
	
	public const string SFX_STONE_PLATFORM_SHAKING = "Common/Sounds/Effects/alh_s_platform_trigger";
	public const string SFX_PLATFORM_FALLING = "Common/Sounds/Effects/alh_s_platform_falling";
	public const string SFX_STONE_COLUMN = "Common/Sounds/Effects/alh_s_headbreaker";
	
	public const string SFX_COLLECTIBLE = "Common/Sounds/Effects/alh_s_item_icecream";
	public const string SFX_HEART_COLLECTIBLE = "Common/Sounds/Effects/alh_s_item_heart";
	public const string SFX_STAR_COLLECTIBLE = "Common/Sounds/Effects/alh_s_item_star";
	
	public const string SFX_FRIDGE_FALLING = "Common/Sounds/Effects/alh_s_endlevel_fridge_fall";
	public const string SFX_FRIDGE_TOUCHING = "Common/Sounds/Effects/alh_s_endlevel_fridge_hit";
	
	public const string SFX_COBRA_IDLE = "Worlds/Desert/Sounds/Effects/alh_s_snake_idle";
	public const string SFX_COBRA_ATTACK = "Worlds/Desert/Sounds/Effects/alh_s_snake_attack";
	
	public const string SFX_CONDOR = "Worlds/Desert/Sounds/Effects/alh_s_condor";
	
	public const string SFX_BLADES_UP = "Worlds/Desert/Sounds/Effects/alh_s_trap_open";
	public const string SFX_BLADES_DOWN = "Worlds/Desert/Sounds/Effects/alh_s_trap_close";
	
	public const string SFX_MONKEY_BULLET = "Worlds/Desert/Sounds/Effects/alh_s_monkey_shot";
	/// <summary>
	/// The monkey bullet has three separate sounds (shot, loop and break), alongside
	/// MONKEY_BULLET_PREFAB further down.
	/// </summary>
	public const string SFX_MONKEY_BULLET_IDLE = "Worlds/Desert/Sounds/Effects/alh_s_monkey_loop";
	public const string SFX_MONKEY_BULLET_BROKEN = "Worlds/Desert/Sounds/Effects/alh_s_monkey_break";
	
	public const string SFX_SHIELD_HIT = "Common/Sounds/Effects/alh_s_shield_hit";
	
	/// <summary>
	/// Jingles are kept with the effects in Common/Sounds/Effects, not under Musics.
	/// </summary>
	public const string SFX_GAME_OVER_JINGLE = "Common/Sounds/Effects/alh_s_gameover";
	public const string SFX_LEVEL_CLEAR_JINGLE = "Common/Sounds/Effects/alh_s_levelclear";
	public const string SFX_NEW_RECORD_JINGLE = "Common/Sounds/Effects/alh_m_newrecord";
	public const string SFX_CROWD = "Common/Sounds/Effects/alh_s_enemygang";
	
	public const string SFX_LOCKED_BUTTON = "Common/Sounds/Effects/alh_s_locked";

	//Advertisement
	public static string ADV_CONTAINER_NAME = "Advertisement";
	/// <summary>
	/// These ad ids are static fields rather than const, so they can be reassigned at run time.
	/// </summary>
	public static string ADV_CHARTBOOST_ANDROID_APPID = "YOUR_CHARTBOOST_ANDROID_APP_ID";
	public static string ADV_CHARTBOOST_ANDROID_APPSIGN = "YOUR_CHARTBOOST_ANDROID_APP_SIGNATURE";
	public static string ADV_CHARTBOOST_IOS_APPID = "YOUR_CHARTBOOST_IOS_APP_ID";
	public static string ADV_CHARTBOOST_IOS_APPSIGN = "YOUR_CHARTBOOST_IOS_APP_SIGNATURE";

	//RevMob Advertisement
	public static string ADV_REVMOB_ANDROID_APPID = "YOUR_REVMOB_ANDROID_APP_ID";
	public static string ADV_REVMOB_IOS_APPID = "YOUR_REVMOB_IOS_APP_ID";

	public static int ADV_REVMOB_TIMEOUT = 5;

	//--- END AUDIO SETTINGS ---//
	
	//--- MOVIE SETTINGS ---//
	
	public const string MOVIE_1A = "intermezzo1_DEF.mp4";
	/// <summary>
	/// Movie names carry a file extension and no folder, unlike the other paths here.
	/// </summary>
	public const string MOVIE_1B = "intermezzo1_DEF_final_scene.mp4";
	
	//--- END MOVIE SETTINGS ---//
	
	//--- ACTORS PREFABS ---//

	public const string MUSIC_MENU = "Common/Sounds/Musics/alh_m_menu";
	/// <summary>
	/// Each world has one music track under its own folder, while MUSIC_MENU and MUSIC_BARRIER sit
	/// under Common.
	/// </summary>
	public const string MUSIC_JUNGLE = "Worlds/Jungle/Sounds/Musics/alh_m_jungle";
	public const string MUSIC_ANTARCTIC = "Worlds/Antarctic/Sounds/Musics/alh_m_antarctic";
	public const string MUSIC_DESERT = "Worlds/Desert/Sounds/Musics/alh_m_desert";
	public const string MUSIC_BARRIER = "Common/Sounds/Musics/alh_m_invincible";

	/// <summary>
	/// FADE_TIME is static, not const, so its value can be changed while the game runs.
	/// </summary>
	public static float FADE_TIME = 0.5f;
	
	/// <summary>
	/// Prefab, sound and music paths are relative and slash-separated, with no file extension.
	/// </summary>
	public const string MUSICEMITTER_PREFAB = "Common/Sounds/MusicEmitter";
	
	public const string AUDIOHUB_PREFAB = "Common/Sounds/AudioHub";
	
	/// <summary>
	/// The core app objects (game, game state and advertisement) sit together in Common/App.
	/// </summary>
	public const string ALOHAGAME_PREFAB = "Common/App/AlohaGame";
	public const string GAMESTATE_PREFAB = "Common/App/GameState";
	public const string ADVERTISEMENT_PREFAB = "Common/App/Advertisement";
	
	public const string PLAYER_PREFAB = "Common/Actors/Player";
	public const string GAMECAMERA_PREFAB = "Common/Actors/GameCamera";
	
	public const string WATER_SPLASH_PREFAB = "Worlds/Jungle/Particles/splash";
	public const string WATER_BUBBLE_PREFAB = "Worlds/Jungle/Particles/bolle";
	public const string BOUNCE_PARTICLES_JUN_PREFAB = "Worlds/Jungle/Particles/Bounce";
	
	/// <summary>
	/// Several paths contain spaces, which are part of the asset names and must be kept exactly.
	/// </summary>
	public const string ANTARCTIC_ENEMY_EXPLOSION_PREFAB = "Worlds/Antarctic/Particles/Explosion art";
	public const string JUNGLE_ENEMY_EXPLOSION_PREFAB = "Worlds/Jungle/Particles/Explosion";
	/// <summary>
	/// The Desert particle paths use a lowercase particles folder, unlike the Antarctic and Jungle
	/// ones, so keep that spelling when adding Desert paths.
	/// </summary>
	public const string DESERT_ENEMY_EXPLOSION_PREFAB = "Worlds/Desert/particles/Explosion des";
	
	public const string TOTEM_FIREBALL_PREFAB = "Worlds/Jungle/Actors/TotemFireball";
	/// <summary>
	/// This has the same path as JUNGLE_ENEMY_EXPLOSION_PREFAB, so both names point to one asset,
	/// and a change to that asset shows up in both uses.
	/// </summary>
	public const string TOTEM_FIREBALL_EXPLOSION = "Worlds/Jungle/Particles/Explosion";
	
	public const string CROCODILE_SHAMAN_FIREBALL_PREFAB = "Worlds/Jungle/Actors/CrocodileShamanFireball";
	/// <summary>
	/// The shaman effect names mix underscores and spaces, and each must match its asset name
	/// exactly.
	/// </summary>
	public const string CROCODILE_SHAMAN_CASTING_EXPLOSION_PREFAB = "Worlds/Jungle/Particles/esplosione_magia_bastone";
	public const string CROCODILE_SHAMAN_EXPLOSION_PREFAB = "Worlds/Jungle/Particles/esplosione magia";
	
	public const string MONKEY_BULLET_PREFAB = "Worlds/Desert/Actors/MonkeyBullet";
	
	public const string HANG_LOCATOR_PREFAB = "Common/Platforms/HangLocators";
	
	public const string CROWD_PREFAB_JUNGLE = "Worlds/Jungle/Actors/Crowd";
	public const string CROWD_PREFAB_DESERT = "Worlds/Desert/Actors/Crowd";
	public const string CROWD_PREFAB_ANTARCTIC = "Worlds/Antarctic/Actors/Crowd";
	
	public const string ANTARCTIC_DUST_PREFAB = "Worlds/Antarctic/Particles/ICE_snow_floor";
	public const string JUNGLE_DUST_PREFAB = "Worlds/Jungle/Particles/JUNGLE_grass";
	public const string DESERT_DUST_PREFAB = "Worlds/Desert/particles/DESERT_powder_floor";
	
	/// <summary>
	/// Each effect from here down to the bonehead dust comes as a set of three, one per world,
	/// named with the ANTARCTIC, JUNGLE or DESERT prefix.
	/// </summary>
	public const string ANTARCTIC_ANNIE_SPECIAL_MOVE_TRAIL = "Worlds/Antarctic/Particles/ANNIE_special_scia art";
	public const string JUNGLE_ANNIE_SPECIAL_MOVE_TRAIL = "Worlds/Jungle/Particles/ANNIE_special_scia";
	public const string DESERT_ANNIE_SPECIAL_MOVE_TRAIL = "Worlds/Desert/particles/ANNIE_special_scia des";
	
	public const string ANTARCTIC_ATHLETE_SPECIAL_MOVE_TRAIL = "Worlds/Antarctic/Particles/ATLETA_special art";
	public const string JUNGLE_ATHLETE_SPECIAL_MOVE_TRAIL = "Worlds/Jungle/Particles/ATLETA_special";
	public const string DESERT_ATHLETE_SPECIAL_MOVE_TRAIL = "Worlds/Desert/particles/ATLETA_special des";
	
	public const string BALOON_PREFAB = "Common/Actors/Baloon";
	public const string SM_LIGHTBEAM_PREFAB = "Common/Actors/SpecialMoves/SMLightBeam";
	public const string SM_LIGHTBASE_PREFAB = "Common/Actors/SpecialMoves/SMLightBase";
	
	/// <summary>
	/// The regular and perfect special move emitters are separate assets in each world's particle
	/// folder.
	/// </summary>
	public const string ANTARCTIC_SM_EMITTER_PREFAB = "Worlds/Antarctic/Particles/shine_special art";
	public const string JUNGLE_SM_EMITTER_PREFAB = "Worlds/Jungle/Particles/shine_special";
	public const string DESERT_SM_EMITTER_PREFAB = "Worlds/Desert/particles/shine_special des";
	
	public const string ANTARCTIC_SM_PERFECTEMITTER_PREFAB = "Worlds/Antarctic/Particles/star_specialmove art 2";
	public const string JUNGLE_SM_PERFECTEMITTER_PREFAB = "Worlds/Jungle/Particles/star_specialmove1";
	public const string DESERT_SM_PERFECTEMITTER_PREFAB = "Worlds/Desert/particles/star_specialmove des 2";
	
	public const string ANTARCTIC_BONEHEAD_SM_DUSTEMITTER_PREFAB = "Worlds/Antarctic/Particles/explosion_special_matto art";
	public const string JUNGLE_BONEHEAD_SM_DUSTEMITTER_PREFAB = "Worlds/Jungle/Particles/explosion_special_matto";
	public const string DESERT_BONEHEAD_SM_DUSTEMITTER_PREFAB = "Worlds/Desert/particles/explosion_special_matto des";
	
	public const string LIGHT_BEAM_GAME_OVER = "Common/Actors/LightBeamGameOver";

	public const string WORLDMAP_TRACKS_PREFAB = "Common/Gui/Aloha/WorldMap/Tracks";
	public const string WORLDMAP_TRACK_PREFAB = "Common/Gui/Aloha/WorldMap/Track";
	public const string WORLDMAP_TRACKBAR_PREFAB = "Common/Gui/Aloha/WorldMap/TrackBar";
	public const string WORLDMAP_LEVELSELECTOR_PREFAB = "Common/Gui/Aloha/WorldMap/LevelSelectorRoot";
	public const string WORLDMAP_BONUSLEVELSELECTOR_PREFAB = "Common/Gui/Aloha/WorldMap/BonusLevelSelectorRoot";
	public const string WORLDMAP_ENDLESSLEVELSELECTOR_PREFAB = "Common/Gui/Aloha/WorldMap/EndlessLevelSelectorRoot";
	public const string WORLDMAP_PLAYERLOCATOR_PREFAB = "Common/Gui/Aloha/WorldMap/PlayerLocator";
	
	public const string ANNIE_FLOWER = "Common/Actors/AnnieFlower";
	
	public const float PLAYER_LOCATOR_SPEED = 10;
	public const float REVIVE_ENDLESS_TIMEOUT = 5;
	public const float REVIVE_PURCHASE_ANIMATION_TICK = 0.5f;
	
	/// <summary>
	/// CameraClearFlags.Skybox makes a camera fill the background with the skybox before it draws
	/// each frame.
	/// </summary>
	public const CameraClearFlags CAMERA_CLEAR_FLAG = CameraClearFlags.Skybox;
	public const string LOW_RES_CAMERA = "Common/Actors/LowResCamera";
	
	//--- END ACTORS PREFABS ---//
	
	//--- LEVEL GENERATOR SETTINGS
	
	public const int BLOCK_DIFFICULTY_LOWER_MIN = 0;
	/// <summary>
	/// As set, every LOWER constant is at or below its UPPER partner: mins 0 and 2, maxes 1 and 5,
	/// delta mins 50 and 50, and delta maxes 250 and 250.
	/// </summary>
	public const int BLOCK_DIFFICULTY_UPPER_MIN = 2;
	public const int BLOCK_DIFFICULTY_LOWER_MAX = 1;
	public const int BLOCK_DIFFICULTY_UPPER_MAX = 5;
	public const float BLOCK_DIFFICULTY_LOWER_DELTA_MIN = 50f;
	public const float BLOCK_DIFFICULTY_UPPER_DELTA_MIN = 50f;
	public const float BLOCK_DIFFICULTY_LOWER_DELTA_MAX = 250f;
	public const float BLOCK_DIFFICULTY_UPPER_DELTA_MAX = 250f;
	/// <summary>
	/// The rate of 200 equals the gap between the delta max and the delta min (250 − 50), but that
	/// match is set by hand and does not follow from the other values.
	/// </summary>
	public const float BLOCK_DIFFICULTY_DELTA_RATE = 200f;
	public const float BLOCK_BUFFER_MIN_SIZE = 0.5f;
	
	public const float OLD_BLOCK_BUFFER_SIZE = 1;
	
	//--- END LEVEL GENERATOR SETTINGS ---//
	
	//--- GAMEPLAY SETTINGS ---//
	
	public const int STARS_PER_LEVEL = 3;
	
	/// <summary>
	/// This is a single negative scalar rather than a Vector3, so the axis it acts on is chosen
	/// wherever it is read.
	/// </summary>
	public const float GRAVITY = -33f;
	
	/// <summary>
	/// Vector3 is a struct and cannot be const, so these are read-only properties. Each read
	/// returns a new copy, so a caller that changes its copy does not affect the next reader.
	/// </summary>
	public static Vector3 ENEMY_BOUNCE_DIR_FROM { get { return Vector3.right; } }
	public static Vector3 ENEMY_BOUNCE_DIR_TO { get { return Vector3.up; } }
	
	public const float HANG_RADIUS = 0.35f;
	
	public const float ENEMY_BOUNCE_VELOCITY = 40f;
	public const float ENEMY_BOUNCE_ANG_VELOCITY = 450f;
	
	/// <summary>
	/// Shake and wobble each have a frequency, an amount and a time. Wobble has twice the shake
	/// frequency (10 vs 5) and lasts twice as long (0.2 vs 0.1).
	/// </summary>
	public const float PLATFORM_SHAKE_FREQ = 5f;
	public const float PLATFORM_SHAKE_AMT = 0.1f;
	public const float PLATFORM_SHAKE_TIME = 0.1f;
	
	public const float PLATFORM_WOBBLE_FREQ = 10f;
	public const float PLATFORM_WOBBLE_AMT = 0.065f;
	public const float PLATFORM_WOBBLE_TIME = 0.2f;
	
	/// <summary>
	/// AnimatedCollectible.Start gives the three bonus ids BONUS_SPEED and a star STAR_SPEED, so
	/// with these values a bonus flies to the score twice as fast as a star.
	/// </summary>
	public const float BONUS_SPEED = 50f;
	public const float STAR_SPEED = 25f;
	public const float HEART_SPEED = 25f;
	
	//--- END GAMEPLAY SETTINGS ---//
	
	//--- COLLECTIBLES VALUES SETTINGS ---//
	
	public const float SOUND_FADE_MIN_DISTANCE = 10;
	public const float SOUND_FADE_MAX_DISTANCE = 30;
	/// <summary>
	/// This holds MAX minus MIN (30 − 10 = 20) as a separate constant, so changing either bound
	/// leaves it unchanged unless it is edited too.
	/// </summary>
	public const float SOUND_FADE_DELTA_DISTANCE = 20;
	
	/// <summary>
	/// A big bonus is worth ten small ones (300 vs 30), and the medium one sits between at 55.
	/// </summary>
	public const int BONUS_SMALL_POINTS = 30;
	public const int BONUS_MEDIUM_POINTS = 55;
	public const int BONUS_BIG_POINTS = 300;
	
	public const int STAR_POINTS = 500;
	
	public const int HEART_POINTS = 350;
	
	public const int BARRIER_POINTS = 350;
	
	//--- END COLLECTIBLE VALUES SETTINGS ---//
	
	//--- ENEMIES VALUES SETTINGS
	
	public static int CRAB_POINTS = 100;
	/// <summary>
	/// The Antarctic and Desert enemy points are static fields that can be reassigned at run time,
	/// while the Jungle ones below are const.
	/// </summary>
	public static int LOBSTER_POINTS = 100;
	public static int ALBATROS_POINTS = 200;
	public static int SEAL_POINTS = 200;
	
	public static int JACKAL_POINTS = 200;
	public static int MONKEY_POINTS = 200;
	public static int CONDOR_POINTS = 250;
	public static int COBRA_POINTS = 200;
	
	public const int CROCODILE_SHAMAN_POINTS = 200;
	public const int CROCODILE_GUARD_POINTS = 200;
	public const int PIRANHA_POINTS = 100;
	public const int TOTEM_POINTS = 150;
	
	//--- END ENEMIES VALUES SETTINS
	
	//--- SPECIALMOVES VALUES SETTINGS
	
	public static int SM_MIN_POINTS = 100;
	/// <summary>
	/// A perfect special move awards 1000, twice SM_MAX_POINTS.
	/// </summary>
	public static int SM_MAX_POINTS = 500;
	public static int SM_PERFECT_POINTS = 1000;
	
	//--- END SPECIALMOVES VALUES SETTINGS ---//
	

	//--- START PLAYFAB STRINGS ---//
	public static int TEXT_ID_SAVE_ME = 83; 		
	/// <summary>
	/// Text ids are plain static ints, so a duplicate or mistyped id still compiles; each one must
	/// be checked against the strings it refers to.
	/// </summary>
	public static int TEXT_ID_BUY = 198; 			
	public static int TEXT_ID_LEVEL_COMPLETED = 197; 

	public static int TEXT_ID_BOUGHT = 199; 			
	public static int TEXT_ID_BEST_SCORE = 203; 	
	public static int TEXT_ID_LONGEST_DISTANCE = 204; 	
	
	public static int TEXT_ID_ACHIEVEMENT_NOTE = 205;
		
	public static int TEXT_ID_STORE_ERROR_SHOP_DISABLED = 207;
	public static int TEXT_ID_STORE_ERROR_CONNECTION 	= 208;
	public static int TEXT_ID_STORE_ERROR_PURCHASE_FAILED = 209;
	public static int TEXT_ID_STORE_ERROR_PURCHASE_CANCELED = 210;
	
	/// <summary>
	/// The error button text id, 90, sits apart from the store error ids 207 to 210.
	/// </summary>
	public static int TEXT_ID_STORE_ERROR_BUTTON_TEXT = 90;

	//--- START WORLDS ---//

	public static int TEXT_ID_ANTARCTICA = 102;
	/// <summary>
	/// World name ids run 102 to 104, in the order Antarctica, Jungle, Desert.
	/// </summary>
	public static int TEXT_ID_JUNGLE = 103;
	public static int TEXT_ID_DESERT = 104;

	public static int TEXT_ID_NORMAL_LEVEL_NAME_BASE = 105;
	public static int TEXT_ID_BONUS_LEVEL_NAME_BASE =  182;
	public static int TEXT_ID_ENDLESS_LEVEL_NAME_BASE =  200;

	//--- END WORLDS ---//

	
	//--- START ACHIEVEMENTS ---//

	public static int TEXT_ID_ACHIEVEMENT_POPUP_BASE = 122; 
	/// <summary>
	/// The three achievement base ids are consecutive, running from 122 to 124.
	/// </summary>
	public static int TEXT_ID_ACHIEVEMENT_NAME_BASE = 123;
	public static int TEXT_ID_ACHIEVEMENT_DESC_BASE = 124;

	//--- END ACHIEVEMENTS ---//
	//--- END PLAYFAB STRINGS ---//
}
