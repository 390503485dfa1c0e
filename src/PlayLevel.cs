/*
 * Runs the level itself. On entry it marks the HUD to be kept, calls the HUD state by its name and
 * resets the static result fields in LevelFSM. Each update polls LevelFSM flags: an ended level
 * pauses play, picks the level-clear menu and tail-calls PreEndLevel, while game over or an
 * endless revive call their states unless already active. On exit it copies the player's counters
 * into gameState. For a finished run it then records stars, achievements, unlocks and best
 * distance and score, and finally plays a pending movie.
 */
using UnityEngine;

public class PlayLevel : AppFSM.State
{
	private AppFSM.Transition addGUI;
    private AppFSM.Transition toGameOver;
    private AppFSM.Transition toReviveEndless;
    private AppFSM.Transition toPreEndLevel;
	
    public PlayLevel(string name) : base(name)
    {
        // Both ends are null here; OnEntry fills the target with the HUD state's name each time.
        addGUI = new AppFSM.Transition(null, null, AppFSM.TransitionType.CALL);
        toGameOver = new AppFSM.Transition(name, "GameOver", AppFSM.TransitionType.CALL);
        toReviveEndless = new AppFSM.Transition(name, "IngameReviveEndless", AppFSM.TransitionType.CALL);
        toPreEndLevel = new AppFSM.Transition(name, "PreEndLevel", AppFSM.TransitionType.TAILCALL);
    }
    
    /// <summary>
    /// The result fields are reset at every entry so values from an earlier run are not read as
    /// this run's.
    /// </summary>
    public override void OnEntry()
    {
       base.OnEntry();
        
       LevelFSM.ingameGuiState.KeepUntilNextSceneLoaded(true);
        
       addGUI.to = LevelFSM.ingameGuiState.GetName();
       parent.AddTransition(addGUI);
	
	   LevelFSM.newBestScore = false;
	   LevelFSM.oldBestScore = 0;
	   LevelFSM.newBestDistance = false;
	   LevelFSM.oldBestDistance = 0;
	   LevelFSM.currentDistance = 0;
	   LevelFSM.unlockedNextLevel = null;
	   LevelFSM.unlockedNextWorld = null;
	   LevelFSM.unlockedBonusLevel = false;
	   LevelFSM.unlockedEndlessLevel = false;
	}
	
	/// <summary>
	/// The counters are copied on every exit, whatever the cause; the unlock and best-score work
	/// below runs only for a finished run.
	/// </summary>
	public override void OnExit()
	{
		base.OnExit();
        
        // save stats
        AlohaFSM.gameState.NumCrocodilesKilled = LevelFSM.player.getNumCrocodilesKilled();
        AlohaFSM.gameState.NumCollectibles = LevelFSM.player.getNumCollectibles();
        AlohaFSM.gameState.NumBouncingPlatforms = LevelFSM.player.getNumBouncingPlatforms();
        AlohaFSM.gameState.NumPiranhasKilled = LevelFSM.player.getNumPiranhasKilled();
        AlohaFSM.gameState.NumTriggerPlatforms = LevelFSM.player.getNumTriggerPlatforms();
        AlohaFSM.gameState.NumAnniePerfect  = LevelFSM.player.getNumAnniePerfect();
        AlohaFSM.gameState.NumAthletePerfect  = LevelFSM.player.getNumAthletePerfect();
        AlohaFSM.gameState.NumBossPerfect  = LevelFSM.player.getNumBossPerfect();
        AlohaFSM.gameState.NumFoolPerfect = LevelFSM.player.getNumFoolPerfect();
        
        // A normal level counts as finished only when levelEnded is set; an endless level also
        // counts on game over.
        if ((LevelFSM.levelEnded) || (LevelFSM.currentLevel is EndlessLevelState && LevelFSM.gameOver))
        {  
            Camera.mainCamera.GetComponent<AchievementNotifier>().Pause();
			
            if (AlohaFSM.gameState.ShowHowToPlayBeforeRun)
                AlohaFSM.gameState.ShowHowToPlayBeforeRun = false;
            
            // unlock next level/world
            if (LevelFSM.currentLevel is LevelState)
            {
                LevelState currentLevel = (LevelState)LevelFSM.currentLevel;
                
                // record stars found
                bool allStarFound = true;
                
                // Each star is written and then read back, so allStarFound reflects what
                // SetStarFound stored.
                for (int i = 0; i < AppSettings.STARS_PER_LEVEL; ++i)
                {
                    currentLevel.SetStarFound(i, LevelFSM.player.isStarFound(i));
                    allStarFound = allStarFound && currentLevel.IsStarFound(i);
                }
                
                if(allStarFound)
                {
                    AlohaFSM.gameState.UnlockAchievement(AchievementId.BED_AND_BREAKFAST);
                    
                    // all worlds
                    for (int i = 0; i < AlohaFSM.gameState.worlds.Length; ++i)
                    {
                        // allStarFound is true on entry here, so it stays true only if every star
                        // of every level in every world is found.
                        WorldState currentWorld = AlohaFSM.gameState.worlds[i];
                        for (int j = 0; j < currentWorld.levels.Length; ++j)
                        {
                            LevelState currentLevelInWorld = currentWorld.levels[j];
                            
                            for (int p = 0; p < AppSettings.STARS_PER_LEVEL; ++p)
                            {
                                allStarFound = allStarFound && currentLevelInWorld.IsStarFound(p);
                            }
                        }
                    }
                    
                    if(allStarFound)
                    {
                        AlohaFSM.gameState.UnlockAchievement(AchievementId.STARRY_NIGHT);
                    }
                }
                
                if (LevelFSM.player.isPerfectGame())
                {
                    AlohaFSM.gameState.UnlockAchievement(AchievementId.FOLLOW_THE_FLOW);
                }
                
                // unlock the endless level
                if (!LevelFSM.currentWorld.endless.Unlocked && LevelFSM.currentWorld.AllStarsFound)
                {
                    // The endless unlock depends on the whole world's stars; the bonus unlock
                    // below depends only on the current level's stars.
                    LevelFSM.currentWorld.endless.Unlocked = true;
                    LevelFSM.unlockedEndlessLevel = true;
                }
                
                // unlock the bonus level
                BonusLevelState bonusLevel = AlohaFSM.gameState.GetLevel(currentLevel.bonus) as BonusLevelState;
                if (!bonusLevel.Unlocked && currentLevel.AllStarsFound())
                {
                    bonusLevel.Unlocked = true;
                    LevelFSM.unlockedBonusLevel = true;
                }
                
                // find next level index
                int nextLevelIndex = AlohaFSM.gameState.GetLevelIndex(LevelFSM.currentLevel.name) + 1;
                
                // The check goes by position in the world: finishing index 4 of a 5-level world
                // gives 5, which is not below 5, so the next-world branch runs.
                if (nextLevelIndex < LevelFSM.currentWorld.levels.Length)
                {
                    // unlock next normal level
                    BaseLevelState next = LevelFSM.currentWorld.levels[nextLevelIndex];
                    // unlockedNextLevel is named only when this run newly unlocks the level, not
                    // when it was already open.
                    if (!next.Unlocked)
                    {
                        next.Unlocked = true;
                        LevelFSM.unlockedNextLevel = next.name;
                    }
                }
                else
                {
                    // unlock next world meaning unlock the starting level of next world
                    int nextWorldIndex = AlohaFSM.gameState.GetWorldIndex(LevelFSM.currentWorld.name) + 1;
                    
                    // world completion achievements
                    if (LevelFSM.currentWorld.name == "Antarctic")
                        AlohaFSM.gameState.UnlockAchievement(AchievementId.WARM_UP);
                    else if (LevelFSM.currentWorld.name == "Jungle")
                        AlohaFSM.gameState.UnlockAchievement(AchievementId.GOODBYE_TARZAN);
                    else if (LevelFSM.currentWorld.name == "Desert")
                        AlohaFSM.gameState.UnlockAchievement(AchievementId.SANDS_OF_TIME_AGO);
                    
                    // The world achievement is granted each time a world's last level is finished.
                    // The next world is unlocked even if not purchased, but it is reported in
                    // unlockedNextWorld only when purchased.
                    if (nextWorldIndex < AlohaFSM.gameState.worlds.Length)
                    {                            
                        WorldState nextWorld = AlohaFSM.gameState.worlds[nextWorldIndex];
                        if (nextWorld.Locked)
                        {
                            // unlock next world
                            nextWorld.Locked = false;                            
                            
                            if (nextWorld.Purchased)
                            {
                                LevelFSM.unlockedNextWorld = nextWorld.name;                                
                            }
                        }
                    }
                }
            }
            
            if (LevelFSM.currentLevel is EndlessLevelState)
            {
                EndlessLevelState endlessLevel = (EndlessLevelState)LevelFSM.currentLevel;
                
                // The distance is recorded for every finished endless run. A new best needs a
                // strictly greater distance: a best of 300 and a run of 300 does not count.
                LevelFSM.currentDistance = LevelFSM.level.GetPlayerDistance();
                
                if (endlessLevel.BestDistance < LevelFSM.level.GetPlayerDistance())
                {
                    LevelFSM.newBestDistance = true;
                    LevelFSM.oldBestDistance = ((EndlessLevelState)LevelFSM.currentLevel).BestDistance;
                    endlessLevel.BestDistance = LevelFSM.level.GetPlayerDistance();
                }
            }
            
            // The score check applies to every finished level type and, like distance, needs a
            // strictly higher score.
            if (LevelFSM.currentLevel.BestScore < LevelFSM.player.GetNumPoints())
            {
                LevelFSM.newBestScore = true;
                LevelFSM.oldBestScore = LevelFSM.currentLevel.BestScore;
                LevelFSM.currentLevel.BestScore = LevelFSM.player.GetNumPoints();
            }
        }
        
        // play video
        if (LevelFSM.playMovieBeforeLevelClear != null && LevelFSM.playMovieBeforeLevelClear != string.Empty)
        {
            MovieState state = AlohaFSM.gameState.GetMovie(LevelFSM.playMovieBeforeLevelClear);
            
            // The movie plays only the first time; the pending name is cleared either way, so it
            // is never played for a later exit.
            if (state.NeverPlayed)
            {
                Utils.PlayMovie(LevelFSM.playMovieBeforeLevelClear, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);             
                state.Unlocked = true;
                state.NeverPlayed = false;               
            }
            
            LevelFSM.playMovieBeforeLevelClear = null;
        }        
	}
    
    /// <summary>
    /// Checked in priority order: an ended level wins over game over, and the IsActive checks stop
    /// the same call being queued each frame while that state runs.
    /// </summary>
    public override void OnUpdate()
    {
        
        if (LevelFSM.levelEnded)
        {
            AlohaFSM.gameCamera.OnPause();
            LevelFSM.level.OnPause(); 
			
			// Builds the menu name from the world, e.g. "Desert" gives "LevelClearDesert", or
			// "LevelClearDesertEndless" for an endless level; any other level type gets the plain
			// name.
			if (LevelFSM.currentLevel is LevelState)
                MenuFSM.startingMenu = "LevelClear" + LevelFSM.currentWorld.name;
            else if (LevelFSM.currentLevel is EndlessLevelState)
                MenuFSM.startingMenu = "LevelClear" + LevelFSM.currentWorld.name + "Endless";
            else
                MenuFSM.startingMenu = "LevelClear" + LevelFSM.currentWorld.name;
			
	        MenuFSM.lastUsedPenguinId = LevelFSM.player.GetPenguinId();
			
            LevelFSM.player.SendMessage("OnPause");
            
            LevelFSM.stopMusicOnFinalize = false;             
            parent.AddTransition(toPreEndLevel);
        }
        else if (LevelFSM.gameOver && !parent.IsActive(toGameOver.to))
        {
            AlohaFSM.gameCamera.OnPause();
            LevelFSM.level.OnPause();  
            parent.AddTransition(toGameOver);
        }
        else if (LevelFSM.reviveEndless && !parent.IsActive(toReviveEndless.to))
        {
            parent.AddTransition(toReviveEndless);
        }
    }
}
