/*
 * Builds the level as it is played by chaining block prefabs along each parallax layer ahead of
 * the view, spawns the crowd and player, and tracks progress. OnInit moves EMPTY to
 * INIT_INSTANCES. There the first frame spawns the actors and fills the intro stretch, and the
 * next frame switches to INTRO. OnPlay then moves to PLAYING, and OnPause and OnResume toggle
 * PAUSED while broadcasting to each layer's instances and the GUI. Each layer keeps a cursor made
 * of the next step and the end locator of its last placed block. In endless levels
 * TickEndlessState measures distance and raises the difficulty window used when picking game-layer
 * blocks.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Level : MonoBehaviour
{
    private enum LevelState : int
    {
        EMPTY = 0,
        INIT_INSTANCES,
        INTRO,
        PLAYING,
        PAUSED
    }

    private LevelState state;

    /// <summary>
    /// A per-layer cursor. nextStep is the step whose prefab is chosen next, and parallaxEnd is
    /// where the next block's start locator goes. It begins as the layer's own transform.
    /// </summary>
    private struct ParallaxState
    {
        public ParallaxStep nextStep;
        public Transform parallaxEnd;
    }
    

    private Parallax[]                  parallax;
    private ParallaxState[]				parallaxState;
    /// <summary>
    /// Index of the first layer flagged as the game layer; it stays 0 if no layer is flagged.
    /// </summary>
    private int							gameLayerIndex;
    private Transform					startSpawnPoint;
    private GameObject					crowdPrefab;
    private Transform					gameCameraTr;
    private Transform					playerTr;
    private Transform					crowdTr;
    /// <summary>
    /// Half of the visible width at the game camera's largest and smallest size, computed in Start
    /// as size times aspect.
    /// </summary>
    private float						halfMaxGameCameraWidth;
    private float						halfMinGameCameraWidth;
    /// <summary>
    /// Look-ahead distances for the intro and for play, and the trailing distance for old blocks,
    /// each a settings factor times a full camera width.
    /// </summary>
    private float						_blockBufferMinSizeIntro;
    private float						_blockBufferMinSize;
    private float						_oldBlockBufferSize;

    private bool                        isEndless;
    /// <summary>
    /// Endless difficulty window: game-layer blocks are chosen between these two bounds, which rise
    /// as the player covers distance.
    /// </summary>
    private int                         blockDifficultyLower;
    private int                         blockDifficultyUpper;
    /// <summary>
    /// Distance the player must cover before the matching bound rises by one; it shrinks after each
    /// rise.
    /// </summary>
    private float                       blockDifficultyLowerDelta;
    private float                       blockDifficultyUpperDelta;
    private float                       lastPlayerX;
    private float                       playerPartialDistanceLower;
    private float                       playerPartialDistanceUpper;
    /// <summary>
    /// The current distance moves back and forth with the player, while the max keeps the peak that
    /// is shown and returned as the score.
    /// </summary>
    private float                       playerCurrentDistance;
    private float                       playerMaxDistance;
    private bool                        endlessStateActive;
    /// <summary>
    /// Count of game-layer blocks placed during play. OnPlayerDeath turns it into a completion
    /// percentage and keeps the raw value in oldStepCounter.
    /// </summary>
    private int                         stepCounter;
    private int                         oldStepCounter;

    /// <summary>
    /// Counts frames in INIT_INSTANCES, so spawning happens on the first frame and the switch to
    /// INTRO on a later one.
    /// </summary>
    private uint                        frameCounter;
    private float						gameTimer;
    /// <summary>
    /// True until the endless time achievement has been unlocked for this run.
    /// </summary>
    private bool						unlockAchievement;
    
    // Color overlay
    public bool useColor;
    /// <summary>
    /// Tint given to the camera's LevelColor overlay when useColor is set.
    /// </summary>
    public Color multiplyColor = Color.white;
    
    private void Start()
    {
        state = LevelState.EMPTY;
        // Layers are collected once, and the state array is matched to them by index.
        parallax = GetComponentsInChildren<Parallax>();
        parallaxState = new ParallaxState[parallax.Length];
        for (int i = 0; i < parallax.Length; ++i)
        {
            if (parallax[i].isGameLayer)
            {
                gameLayerIndex = i;
                break;
            }
        }

        startSpawnPoint = transform.FindChild("StartSpawnPoint");

        // Chooses the crowd prefab path by world name; any other name is only logged.
        switch (LevelFSM.currentWorld.name)
        {
        case "Jungle":
            crowdPrefab = (GameObject)UnityEngine.Resources.Load("Worlds/Jungle/Actors/Crowd");
            break;

        case "Desert":
            crowdPrefab = (GameObject)UnityEngine.Resources.Load("Worlds/Desert/Actors/Crowd");
            break;

        case "Antarctic":
            crowdPrefab = (GameObject)UnityEngine.Resources.Load("Worlds/Antarctic/Actors/Crowd");
            break;

		default:
            Utils.LogError("Unknown world: {0}", LevelFSM.currentWorld.name);
            break;
        }

        float aspect = Camera.mainCamera.aspect;
        float maxSize = AlohaFSM.gameCamera.maxSize;
        float minSize = AlohaFSM.gameCamera.minSize;
        
        // Color stuff
        GameObject levelColorObj = Camera.mainCamera.transform.FindChild("LevelColor").gameObject;
        
        // Both branches clear the texture so the overlay shows plain color; without useColor the
        // overlay is also turned off.
        if (useColor)
        {
            levelColorObj.renderer.enabled = true;
            levelColorObj.renderer.material.mainTexture = null;
            levelColorObj.renderer.material.color = multiplyColor;
        }
        else
        {
            levelColorObj.renderer.enabled = false;
            levelColorObj.renderer.material.mainTexture = null;
            levelColorObj.renderer.material.color = Color.white;
        }        
        
        // Example: camera size 5 and aspect 1.5 give a half width of 7.5, and a
        // BLOCK_BUFFER_MIN_SIZE of 0.5 makes the look-ahead 0.5 × 15 = 7.5 units.
        halfMaxGameCameraWidth = maxSize * aspect;
        halfMinGameCameraWidth = minSize * aspect;
        // The intro buffer is based on the smallest camera width, and both play buffers on the
        // largest.
        _blockBufferMinSizeIntro = AppSettings.BLOCK_BUFFER_MIN_SIZE * halfMinGameCameraWidth * 2;
        _blockBufferMinSize = AppSettings.BLOCK_BUFFER_MIN_SIZE * halfMaxGameCameraWidth * 2;
        _oldBlockBufferSize = AppSettings.OLD_BLOCK_BUFFER_SIZE * halfMaxGameCameraWidth * 2;
        frameCounter = 0;
    }

    private void Update()
    {
        int i;
        switch (state)
        {
        case LevelState.INTRO:
            {
                for (i = 0; i < parallax.Length; ++i)
                {
                    LoadNextIntroStep(parallax[i], ref parallaxState[i]);
                }
                
            }break;
        case LevelState.PLAYING:
            {
                if (isEndless)
                {
                    // Difficulty is updated before spawning, so blocks placed this frame already
                    // use the new bounds.
                    TickEndlessState();
                }

                for (i = 0; i < parallax.Length; ++i)
                {
                    LoadNextStep(parallax[i], ref parallaxState[i]);
                }
                
            }break;
        case LevelState.INIT_INSTANCES:
            {
                // Setup is spread over frames: frame 0 creates the actors and intro blocks, and
                // any later frame switches to INTRO and resumes the player.
                switch (frameCounter)
                {
                case 0:
                    {
                        Crowd crowd = crowdPrefab.GetComponent<Crowd>();  
                        
                        Vector3 position = startSpawnPoint.position;
                        // The crowd starts introInitialOffset behind the spawn point, at its own z
                        // depth.
                        position.x  -= crowd.introInitialOffset;
                        position.z = crowd.crowdZ;
                        
                        GameObject crowdObj = (GameObject)Instantiate(crowdPrefab, position, Quaternion.identity);
                        crowdTr = crowdObj.transform;
                        // Parenting under the game layer's instances puts the crowd, and below it
                        // the player, in reach of the pause and resume broadcasts.
                        crowdTr.parent = parallax[gameLayerIndex].instances;
                        LevelFSM.crowd = crowdObj.GetComponent<Crowd>();
                        
                        GameObject playerPrefab = (GameObject)UnityEngine.Resources.Load("Common/Actors/Player");
                        
                        GameObject playerObj = (GameObject)Instantiate(playerPrefab, Vector3.zero, playerPrefab.transform.rotation);
                        playerObj.transform.parent = parallax[gameLayerIndex].instances;
                        LevelFSM.player = playerObj.GetComponent<AlohaPlayer>();
                        playerTr = LevelFSM.player.transform;
                        position = LevelFSM.level.startSpawnPoint.position;
                        position.z = LevelFSM.player.playerZ;
                        playerTr.position = position;
                        
                        // Each cursor must be set up before the first intro fill below reads it.
                        for (i = 0; i < parallax.Length; ++i)
                        {
                            InitParallax(parallax[i], ref parallaxState[i]);
                        }
                        
                        // LoadNextStep measures its look-ahead from this camera during play.
                        gameCameraTr = Camera.mainCamera.transform;
                        
                        for (i = 0; i < parallax.Length; ++i)
                        {
                            LoadNextIntroStep(parallax[i], ref parallaxState[i]);
                        }

                        ++frameCounter;

                        break;
                    }

                default:
                    {
                        state = LevelState.INTRO;
                        // RequireReceiver makes Unity log an error if the player has no OnResume
                        // handler.
                        LevelFSM.player.SendMessage("OnResume", SendMessageOptions.RequireReceiver);
                        // Passes the trailing distance: half the widest camera view plus the
                        // old-block buffer.
                        AlohaFSM.gameCamera.SetBlockDestroyerOffset(halfMaxGameCameraWidth + _oldBlockBufferSize);

                        break;
                    }
                }
            }break;
        case LevelState.EMPTY:
        case LevelState.PAUSED:
            {
            }break;
        }
    }
    
    public bool IsReady()
    {
        // True once the spawn frame is done, in INTRO, PLAYING or PAUSED.
        return state != LevelState.EMPTY && state != LevelState.INIT_INSTANCES;
    }
    
    public void OnInit()
    {
        // Only an empty level starts spawning; any later call is ignored.
        if (state == LevelState.EMPTY)
        {
            frameCounter = 0;
            state = LevelState.INIT_INSTANCES;
        }
    }
    
    public void OnPlay()
    {
        // Play starts only from INTRO, so a call made during spawning is ignored.
        if (state == LevelState.INTRO)
        {
            state = LevelState.PLAYING;
            Vector3 position = LevelFSM.player.transform.position;
            // The crowd is moved to playInitialOffset behind the player, at its own z.
            position.x -= LevelFSM.crowd.playInitialOffset;
            position.z = LevelFSM.crowd.crowdZ;
            LevelFSM.crowd.transform.position = position;
            LevelFSM.player.onLevelStart();
            LevelFSM.crowd.onGameStart();

            isEndless = LevelFSM.currentLevel is EndlessLevelState;
            if (isEndless)
            {
                InitEndlessState();
            }
            else
            {
                // Finite levels count blocks from zero at the start of play; blocks placed in the
                // intro are not counted.
                stepCounter = 0;
            }
        }
    }
    
    public void OnPause()
    {
        if (state == LevelState.PLAYING)
        {
            for (int i = 0; i < parallax.Length; ++i)
            {
                // DontRequireReceiver lets objects without an OnPause method ignore the broadcast.
                parallax[i].instances.BroadcastMessage("OnPause", SendMessageOptions.DontRequireReceiver);
            }
            
            LevelFSM.ingameGuiState.GetSceneRoot().BroadcastMessage("OnPause", SendMessageOptions.DontRequireReceiver);
        }
        
        if (state == LevelState.PLAYING)
        {
            state = LevelState.PAUSED;
        }
    }
    
    public void OnResume()
    {
        if (state == LevelState.PAUSED)
        {
            for (int i = 0; i < parallax.Length; ++i)
            {
                parallax[i].instances.BroadcastMessage("OnResume", SendMessageOptions.DontRequireReceiver);
            }

            LevelFSM.ingameGuiState.GetSceneRoot().BroadcastMessage("OnResume", SendMessageOptions.DontRequireReceiver);
        }
        
        if (state == LevelState.PAUSED)
        {
            state = LevelState.PLAYING;
        }
    }

    public void OnPlayerDeath()
    {
        if (isEndless)
        {
            // In endless mode, death only stops distance tracking.
            endlessStateActive = false;
        }
        else
        {
            // The denominator is the number of ParallaxStep components under the game layer.
            int totalSteps = parallax[gameLayerIndex].GetComponentsInChildren<ParallaxStep>().Length;
            // The count from before this adjustment is kept so ResetOldStepCounter can restore it.
            oldStepCounter = stepCounter;
            // Each placed block whose center is still ahead of the player is taken off the count.
            // Example: 12 counted, 3 ahead and 40 steps give 9/40, floored to 22 percent.
            foreach (var block in parallax[gameLayerIndex].instances.GetComponentsInChildren<Block>())
            {
                float blockCenter = (block.endLocator.position.x + block.startLocator.position.x) * 0.5f;
                if (LevelFSM.player.GetPositionX() < blockCenter)
                {
                    --stepCounter;
                }
            }

            LevelFSM.levelCompleted = Mathf.FloorToInt(((float)stepCounter / totalSteps) * 100.0f);
            // Blocks ahead of the player that were placed during the intro were never counted, so
            // the result can drop below zero; it is clamped at 0.
            if (LevelFSM.levelCompleted < 0)
            {
                LevelFSM.levelCompleted = 0;
            }
        }
    }

    public Vector3 GetNearestSpawnPoint()
    {
        // Returns the spawn point of the first block, in child order, whose start-to-end x span
        // contains the player's x (both ends inclusive); otherwise the zero vector.
        foreach (var block in parallax[gameLayerIndex].instances.GetComponentsInChildren<Block>())
        {
            if (LevelFSM.player.GetPositionX() >= block.startLocator.position.x)
			{
				if (LevelFSM.player.GetPositionX() <= block.endLocator.position.x)
				{
                    return block.spawnPoint.position;
				}
            }
        }

        return Vector3.zero;   
    }

    public void OnLevelStarted()
    {
        if (isEndless)
        {
            endlessStateActive = true;
            lastPlayerX = LevelFSM.player.GetPositionX();
            // All four distance accumulators restart from zero at the player's current x.
            playerPartialDistanceLower = playerPartialDistanceUpper = playerCurrentDistance = playerMaxDistance = 0.0f;
            gameTimer = 0.0f;
            unlockAchievement = true;
        }
    }

    public void SetEndlessStateActive(bool active)
    {
        endlessStateActive = active;
    }

    public int GetPlayerDistance()
    {
        return toIntDistance(playerMaxDistance);
    }

    public void ResetOldStepCounter()
    {
        stepCounter = oldStepCounter;
    }

    private void InitEndlessState()
    {
        // Tracking waits for OnLevelStarted. Both bounds start at their minimum and both step
        // distances at their maximum, so difficulty climbs slowly at first.
        endlessStateActive = false;
        blockDifficultyLower = AppSettings.BLOCK_DIFFICULTY_LOWER_MIN;
        blockDifficultyUpper = AppSettings.BLOCK_DIFFICULTY_UPPER_MIN;
        blockDifficultyLowerDelta = AppSettings.BLOCK_DIFFICULTY_LOWER_DELTA_MAX;
        blockDifficultyUpperDelta = AppSettings.BLOCK_DIFFICULTY_UPPER_DELTA_MAX;
        
        foreach (var p in parallax[gameLayerIndex].GetComponentsInChildren<ParallaxStep>())
        {
            // Each step's blocks are sorted here once, before the bounded GetRandomChoice is used
            // in LoadNextStep.
            p.SortBlocksByDifficulty();
        }
    }

    private int toIntDistance(float fdistance)
    {
        return Mathf.RoundToInt(fdistance);
    }

    private void TickEndlessState()
    {
        if (!endlessStateActive)
            return;
        
        // xOffset is negative when the player moves back. The current distance drops but the max
        // does not, and the GUI is updated only on a new max.
        float xOffset = LevelFSM.player.GetPositionX() - lastPlayerX;
        lastPlayerX = LevelFSM.player.GetPositionX();
        playerCurrentDistance += xOffset;
        
        if (playerCurrentDistance > playerMaxDistance)
        {
            playerMaxDistance = playerCurrentDistance;
            LevelFSM.ingameGuiState.UpdateDistance(toIntDistance(playerMaxDistance));
        }

        // With a delta of 100 and a rate of 10, the lower bound rises after 100 units, then after
        // 90, then 80, until the delta reaches LOWER_DELTA_MIN; the surplus carries over through
        // the subtraction.
        if (blockDifficultyLower < AppSettings.BLOCK_DIFFICULTY_LOWER_MAX)
        {
            playerPartialDistanceLower += xOffset;
            if (playerPartialDistanceLower >= blockDifficultyLowerDelta)
            {
                playerPartialDistanceLower -= blockDifficultyLowerDelta;
                blockDifficultyLowerDelta -= AppSettings.BLOCK_DIFFICULTY_DELTA_RATE;

                if (blockDifficultyLowerDelta < AppSettings.BLOCK_DIFFICULTY_LOWER_DELTA_MIN)
                {
                    blockDifficultyLowerDelta = AppSettings.BLOCK_DIFFICULTY_LOWER_DELTA_MIN;
                }

                blockDifficultyLower++;
            }
        }
        
        // The upper bound follows the same scheme with its own accumulator, delta floor and
        // maximum.
        if (blockDifficultyUpper < AppSettings.BLOCK_DIFFICULTY_UPPER_MAX)
        {
            playerPartialDistanceUpper += xOffset;
            if (playerPartialDistanceUpper >= blockDifficultyUpperDelta)
            {
                playerPartialDistanceUpper -= blockDifficultyUpperDelta;
                blockDifficultyUpperDelta -= AppSettings.BLOCK_DIFFICULTY_DELTA_RATE;

                if (blockDifficultyUpperDelta < AppSettings.BLOCK_DIFFICULTY_UPPER_DELTA_MIN)
                {
                    blockDifficultyUpperDelta = AppSettings.BLOCK_DIFFICULTY_UPPER_DELTA_MIN;
                }

                blockDifficultyUpper++;
            }
        }
        
        if (unlockAchievement)
        {
			gameTimer += Time.deltaTime;
            // 600 × 3 is 1800 seconds, or 30 minutes. The timer only advances while endless
            // tracking is active in PLAYING, not while paused.
            if (gameTimer >= 600 * 3)
            {
                unlockAchievement = false;
                AlohaFSM.gameState.UnlockAchievement(AchievementId.HIGHLANDER);
            }
        }
    }
    
    private void InitParallax( Parallax p, ref ParallaxState s )
    {
        // The layer's first block will start at the layer's own position.
        s.nextStep = p.start;
        s.parallaxEnd = p.transform;
    }
    
    private void LoadNextIntroStep( Parallax p, ref ParallaxState s )
    {
        // Fills until the last block ends at least half the narrowest view plus the intro buffer
        // ahead of the player.
        while(	s.parallaxEnd.position.x < playerTr.position.x + halfMinGameCameraWidth + _blockBufferMinSizeIntro )
        {
            // Decorative layers stop when their step chain ends. The game layer ignores nextStep
            // here and keeps placing random intro blocks.
            if(s.nextStep == null && !p.isGameLayer) return;
            
            GameObject newStepPrefab;
            
            if(!p.isGameLayer)
            {
                newStepPrefab = s.nextStep.GetRandomChoice();
            }
            else
            {
                newStepPrefab = p.GetRandomIntroBlock();
            }
            
            Block block = newStepPrefab.GetComponent<Block>();
            // Puts the new block's start locator on the previous end locator: with an end at x =
            // 20 and a start locator at local x = -4, the block origin goes to x = 24.
            Vector3 position = s.parallaxEnd.position - block.startLocator.localPosition;
            GameObject newBlock = (GameObject)Instantiate(newStepPrefab, position, Quaternion.identity);
            newBlock.transform.parent = p.instances;
            // The cursor moves to the new block's end, so the while test sees the grown chain.
            s.parallaxEnd = newBlock.GetComponent<Block>().endLocator;
            
            if(!p.isGameLayer) s.nextStep = s.nextStep.next;
        }
    }
    
    private void LoadNextStep( Parallax p, ref ParallaxState s )
    {
        // During play, the look-ahead is measured from the camera using the widest view; in the
        // intro it is measured from the player using the narrowest.
        while( s.parallaxEnd.position.x < gameCameraTr.position.x + halfMaxGameCameraWidth + _blockBufferMinSize )
        {
            // Any layer, the game layer included, stops placing blocks when its step chain runs
            // out.
            if (s.nextStep == null) return;

            GameObject newStepPrefab;

            if (isEndless && p.isGameLayer)
            {
                // Endless game-layer blocks are chosen within the current difficulty window.
                newStepPrefab = s.nextStep.GetRandomChoice(blockDifficultyLower, blockDifficultyUpper);
            }
            else
            {
                newStepPrefab = s.nextStep.GetRandomChoice();
            }

            Block block = newStepPrefab.GetComponent<Block>();
            Vector3 position = s.parallaxEnd.position - block.startLocator.localPosition;
            GameObject newBlock = (GameObject)Instantiate(newStepPrefab, position, Quaternion.identity);
            newBlock.transform.parent = p.instances;
            s.parallaxEnd = newBlock.GetComponent<Block>().endLocator;
            s.nextStep = s.nextStep.next;

            if (p.isGameLayer)
            {
                // Only game-layer blocks count toward completion.
                stepCounter++;
            }
        }
    }
}
