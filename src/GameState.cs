/*
 * Holds the player's progress and settings. Every property reads or writes HashedPlayerPrefs on
 * each access, under a key built from a fixed string or an entry's name. The serialized arrays of
 * worlds, movies and achievements describe content and defaults. Level lookups by name use a
 * dictionary built on first use from every world's endless, story and bonus levels. Unlocking an
 * achievement also queues a popup on the main camera's notifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GameState : MonoBehaviour {

	// The number of crocodiles killed
	public int NumCrocodilesKilled {
		get { return HashedPlayerPrefs.GetInt("CrocodilesKilled", 0); }
		set { HashedPlayerPrefs.SetInt("CrocodilesKilled", value); }
	}

	// The number of collectibles found
	public int NumCollectibles {
		get { return HashedPlayerPrefs.GetInt("NumCollectibles", 0); }
		set { HashedPlayerPrefs.SetInt("NumCollectibles", value); }
	}

    // The total number of bouncing platforms bounced on
    public int NumBouncingPlatforms {
        get { return HashedPlayerPrefs.GetInt("NumBouncingPlatforms", 0); }
        set { HashedPlayerPrefs.SetInt("NumBouncingPlatforms", value); }
    }

	// The total number of piranhas killed
	public int NumPiranhasKilled {
		get { return HashedPlayerPrefs.GetInt("NumPiranhasKilled", 0); }
		set { HashedPlayerPrefs.SetInt("NumPiranhasKilled", value); }
	}

    // The total number of trigger platforms triggered
    public int NumTriggerPlatforms {
        get { return HashedPlayerPrefs.GetInt("NumTriggerPlatforms", 0); }
        set { HashedPlayerPrefs.SetInt("NumTriggerPlatforms", value); }
    }

    // The total number of perfects on Annie
    public int NumAnniePerfect {
        get { return HashedPlayerPrefs.GetInt("NumAnniePerfect", 0); }
        set { HashedPlayerPrefs.SetInt("NumAnniePerfect", value); }
    }

    // The total number of perfects on Athlete's Foot
    public int NumAthletePerfect {
        get { return HashedPlayerPrefs.GetInt("NumAthletePerfect", 0); }
        set { HashedPlayerPrefs.SetInt("NumAthletePerfect", value); }
    }

    // The total number of perfects on The Boss
    public int NumBossPerfect {
        get { return HashedPlayerPrefs.GetInt("NumBossPerfect", 0); }
        set { HashedPlayerPrefs.SetInt("NumBossPerfect", value); }
    }

    // The total number of perfects on The Fool
    public int NumFoolPerfect {
        get { return HashedPlayerPrefs.GetInt("NumFoolPerfect", 0); }
        set { HashedPlayerPrefs.SetInt("NumFoolPerfect", value); }
    }

	public WorldState[] worlds;
	public VolumeState volume;
	public MovieState[] movies;
	public AchievementState[] achievements;
	public ShopState shop;

	/////////////////
	// GAME CENTER //
	/////////////////
	public bool AutoConnect {
		get { return HashedPlayerPrefs.GetBool("AutoConnect", true); }
		set { HashedPlayerPrefs.SetBool("AutoConnect", value); }
	}

	///////////////////
	// HOW TO PLAY //
	///////////////////
	public bool ShowHowToPlayBeforeRun {
		// The key is prefixed with this object's name, so GameState objects with different names
		// keep separate flags.
		get { return HashedPlayerPrefs.GetBool(name + ".showHowToPlayBeforeRun", true); }
		set { HashedPlayerPrefs.SetBool(name + ".showHowToPlayBeforeRun", value); }
	}

	/// <summary>
	/// Failures while writing PlayerPrefs are logged, not thrown.
	/// </summary>
	public void Save() {
		try {
			PlayerPrefs.Save();
		} catch (Exception e) {
			Utils.LogError("Error while saving game state: {0}", e);
		}
	}

    public WorldState GetWorld(string name) {
		// Linear scan by internal name; the first match wins, and the result is null if none
		// matches.
		foreach (WorldState world in worlds) {
			if (world.name == name) {
				return world;
			}
		}

		return null;
	}

	public int GetWorldIndex(string name) {
		for (int i = 0; i < worlds.Length; i++) {
			if (worlds[i].name == name) {
				return i;
			}
		}

		return -1;
	}

	private struct LevelStruct {
		public BaseLevelState level;
		public int index;
	}

	/// <summary>
	/// Built once on the first level lookup and never rebuilt, so later changes to worlds are not
	/// seen.
	/// </summary>
	private Dictionary<string, LevelStruct> levelDict;

	public BaseLevelState GetLevel(string name) {
		if (levelDict == null) {
			GenerateLevelDict();
		}

		// An unknown name throws KeyNotFoundException from the dictionary indexer instead of
		// returning null.
		return levelDict[name].level;
	}

	public int GetLevelIndex(string name) {
		if (levelDict == null) {
			GenerateLevelDict();
		}

		// Story levels give their position in their world; endless and bonus levels give -1.
		return levelDict[name].index;
	}

	public MovieState GetMovie(string name) {
		for (int i = 0; i < movies.Length; i++) {
			if (movies[i].name == name) {
				return movies[i];
			}
		}

		return null;
	}
	
	public AchievementState GetAchievement(AchievementId id) {
		// The enum value is used as the array position, so achievements must be ordered to match
		// AchievementId.
		return achievements[(int)id];
	}
	
	public AchievementState[] GetAchievements() {
		return achievements;
	}
	
	public void UnlockAchievement(AchievementId id) {
		int index = (int)id;
		
		// Only the first unlock shows a popup. Popup text ids step by 3, so index 4 uses base plus
		// 12.
		if (!achievements[index].Unlocked) {
			
			achievements[index].Unlocked = true;
			AchievementNotifier notifier = Camera.mainCamera.GetComponent<AchievementNotifier>();
			notifier.AddAchievement(ForgeTextManager.GetText(AppSettings.TEXT_ID_ACHIEVEMENT_POPUP_BASE + 3 * index));
		}
	}

	private void GenerateLevelDict() {
		levelDict = new Dictionary<string, LevelStruct>();

		// entry is a struct, so each Add stores a copy and reusing the variable leaves earlier
		// entries intact.
		LevelStruct entry;
		foreach (WorldState world in worlds) {
			entry.level = world.endless;
			entry.index = -1;
			// Add throws on a repeated name, so level names must be unique across all worlds,
			// endless and bonus levels included.
			levelDict.Add(world.endless.name, entry);

			for (int i = 0; i < world.levels.Length; i++) {
				entry.level = world.levels[i];
				entry.index = i;
				levelDict.Add(entry.level.name, entry);
			}

			foreach (BonusLevelState bonus in world.bonuses) {
				entry.level = bonus;
				entry.index = -1;
				levelDict.Add(bonus.name, entry);
			}
		}
	}

	private void Update() {
		// Needed for UnityEditor.Repaint() inside Editor to work.
	}
}

[Serializable]
public class WorldState {
	public string name;
	public string shownName;
	public bool purchasedDefault;
	public bool lockedDefault;
	public EndlessLevelState endless;
	public LevelState[] levels;
	public BonusLevelState[] bonuses;

	public bool Purchased {
		// A stored value overrides the serialized default once it has been set.
		get { return HashedPlayerPrefs.GetBool(name + ".purchased", purchasedDefault); }
		set { HashedPlayerPrefs.SetBool(name + ".purchased", value); }
	}

	public bool Locked {
		get { return HashedPlayerPrefs.GetBool(name + ".locked", lockedDefault); }
		set { HashedPlayerPrefs.SetBool(name + ".locked", value); }
	}

	public int GetStarCount() {
		int count = 0;
		foreach (LevelState level in levels) {
			// Counts STARS_PER_LEVEL slots per story level; endless and bonus levels add nothing.
			for (int i = 0; i < AppSettings.STARS_PER_LEVEL; i++) {
				if (level.IsStarFound(i)) {
					count++;
				}
			}
		}
		return count;
	}

	public bool AllStarsFound {
		get {
			foreach (LevelState level in levels) {
				for (int i = 0; i < AppSettings.STARS_PER_LEVEL; i++) {
					if (!level.IsStarFound(i)) {
						return false;
					}
				}
			}
			return true;
		}
	}

	public BaseLevelState GetLastUnlockedLevel() {
	    // An unlocked endless level is returned before any story level is checked.
	    if ( this.endless.Unlocked ) {
            	return this.endless ;
        	}
		int i = 0;
		// Throws if levels is empty. Otherwise it returns the level before the first locked one:
		// flags T,T,F,T give levels[1], all unlocked gives the last level, and a locked first
		// level gives null.
		if (!levels[i].Unlocked) {
			return null;
		}
		i++;
		for (; i < levels.Length; i++) {
			if (!levels[i].Unlocked) {
				return levels[i-1];
			}
		}
		return levels[i-1];
	}
}

public class BaseLevelState {

	public int BestScore {
		get { return HashedPlayerPrefs.GetInt(name + ".bestScore", 0); }
		set { HashedPlayerPrefs.SetInt(name + ".bestScore", value); }
	}

	public bool Unlocked {
		// MovieState and AchievementState use the same name.unlocked pattern, so equal names would
		// share one stored flag.
		get { return HashedPlayerPrefs.GetBool(name + ".unlocked", unlockedDefault); }
		set { HashedPlayerPrefs.SetBool(name + ".unlocked", value); }
	}

	public string name;
	public string shownName;
	public int textId;
	public bool unlockedDefault;
}

[Serializable]
public class LevelState : BaseLevelState {

	public bool IsStarFound(int index) {
		// Each star has its own key: the name, then .foundStar, then the index.
		return HashedPlayerPrefs.GetBool(name + ".foundStar" + index, false);
	}

	public void SetStarFound(int index, bool found) {
		HashedPlayerPrefs.SetBool(name + ".foundStar" + index, found);
	}

	public bool AllStarsFound() {
		// Checks exactly the first three star slots.
		return IsStarFound(0) && IsStarFound(1) && IsStarFound(2);
	}

	public string bonus;
	public string introMovie;
	public string endMovie;
}

[Serializable]
public class EndlessLevelState : BaseLevelState {
	public int BestDistance {
		get { return HashedPlayerPrefs.GetInt(name + ".bestDistance", 0); }
		set { HashedPlayerPrefs.SetInt(name + ".bestDistance", value); }
	}
}

[Serializable]
public class BonusLevelState : BaseLevelState {

}

[Serializable]
public class VolumeState {

	public float GetMusicVolume() {
		// Uses plain PlayerPrefs, unlike the other values; music defaults to 0.7 and effects to
		// 1.0.
		return PlayerPrefs.GetFloat("MusicVolume", 0.7f);
	}

	public void SetMusicVolume(float v) {
		PlayerPrefs.SetFloat("MusicVolume", v);
	}

	public float GetSfxVolume() {
		return PlayerPrefs.GetFloat("SfxVolume", 1.0f);
	}

	public void SetSfxVolume(float v) {
		PlayerPrefs.SetFloat("SfxVolume", v);
	}
}

[Serializable]
public class MovieState {
	public string name;
	public bool unlockedDefault;

	public bool Unlocked {
		get { return HashedPlayerPrefs.GetBool(name + ".unlocked", unlockedDefault); }
		set { HashedPlayerPrefs.SetBool(name + ".unlocked", value); }
	}

	public bool NeverPlayed {
		// Reads true until something is stored, so every movie starts as never played.
		get { return HashedPlayerPrefs.GetBool(name + ".neverPlayed", true); }
		set { HashedPlayerPrefs.SetBool(name + ".neverPlayed", value); }
	}
}

[Serializable]
public class AchievementState {
	public string name;
	public string guiName;
	public string screenName;
	public string description;
	
	public bool Unlocked {
		// There is no serialized default, so achievements start locked.
		get { return HashedPlayerPrefs.GetBool(name + ".unlocked", false); }
		set { HashedPlayerPrefs.SetBool(name + ".unlocked", value); }
	}
}
