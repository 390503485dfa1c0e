/*
 * Runs the in-level HUD. The constructor picks one of three GUI scenes by GuiType, and OnInit
 * finds that scene's objects by name. It then turns touches into player jump and switch commands
 * according to which half of the screen is touched. Other game code pushes state in through the
 * update, spawn and notify methods, which move the counters, show bonus-point labels above the
 * player and swap the switch-button animation. A pause from the pause button, a back event or the
 * app being paused freezes the camera, level, fade-out and switch animation, then calls the
 * LevelPaused state. Most members read references that OnInit fills, so it must run first.
 */
using UnityEngine;

public class IngameGUI : AppFSM.GuiSceneState
{
    public enum GuiType { NORMAL, ENDLESS, BONUS };
    
    /// <summary>
    /// Pairs a positioned root object with its "BonusText" child so one floating label can be moved
    /// over the player and animated; setRoot must be called before spawn or setText.
    /// </summary>
    protected class BonusText
    {
        public GameObject root;
        public GameObject text;
        
        public BonusText() {}
        
        public void setRoot(GameObject r)
        {
            root = r;
            text = root.transform.FindChild("BonusText").gameObject;	
        }
        
        public void setText(string t)
        {
            text.GetComponent<CCText>().Text = t;
        }
        
        /// <summary>
        /// Keeps the root's own z, moves it 0.62 units above the player, restarts "BonusPoints1"
        /// and writes the text, so 50 points shows as "+50".
        /// </summary>
        public void spawn(int points)
        {
            Vector3 pos = root.transform.position;
            pos.x = LevelFSM.player.transform.position.x;
            pos.y = LevelFSM.player.transform.position.y + 0.62f;
            root.transform.position = pos;
            text.animation.Play("BonusPoints1");
            setText("+" + System.Convert.ToString(points));
        }
        
        /// <summary>
        /// The text-less overload sits 0.84 units higher, 1.46 above the player, above where the
        /// points overload puts its labels, and shows whatever text the label already holds.
        /// </summary>
        public void spawn()
        {
            Vector3 pos = root.transform.position;
            pos.x = LevelFSM.player.transform.position.x;
            pos.y = LevelFSM.player.transform.position.y + 0.62f + 0.84f;
            root.transform.position = pos;
            text.animation.Play("BonusPoints1");
        }
    }
    
    private GuiType guiType;
    
    private AppFSM.Transition toPause;
    
    private GameObject jumpButton;
    private GameObject switchButton;
    private GameObject jumpText;
    private GameObject switchText;	
	
    private GameObject heartCounter;	
	private GameObject starCounter;
    private GameObject score;
    
    /// <summary>
    /// Set when a jump touch begins, so a release is forwarded only for a press the player
    /// received; cleared when jumping is disabled or when a switch touch ends the jump early.
    /// </summary>
    private bool jumpPressed;
    /// <summary>
    /// Gates left-half touches in OnConsumeInput; SetSwitchButtonActive is the only writer.
    /// </summary>
    private bool switchEnabled;
    
    private ForgeAnimation2d switchAnim;
    private ForgeAnimationInfo normalAnim;
    private ForgeAnimationInfo perfectAnim;
	
    private InGameGuiHearts heartsController;
    private InGameGuiStars starsController;
    private InGamePointDisplay currentPointsController;
	
    private InGamePointDisplay distanceController;
    
	private bool ignorePause;

    private BonusText bonus1;
    private BonusText bonus2;
    private BonusText bonusPerfect;
    /// <summary>
    /// Holds bonus1 and bonus2, which SpawnPointsFromPlayer uses in turn; bonusTextCounter is the
    /// index of the next label to use.
    /// </summary>
    private BonusText[] bonusArray;
    private int bonusTextCounter;
    
    /// <summary>
    /// Starts true and changes only through SetJumpButtonActive, and only while jumpButton is
    /// found.
    /// </summary>
    private bool jumpEnabled = true;
    
    /// <summary>
    /// Only the scene name depends on the type, and the root object name is shared. OnInit is
    /// passed as the wrapper's callback so the name lookups run once the scene is loaded.
    /// </summary>
    public IngameGUI(string name, GuiType type) : base(name, null)
    {   
        guiType = type;
        
        string root = null;
        switch (guiType)
        {
        case GuiType.NORMAL:
            root = "InGameGuiMain";
            break;
        case GuiType.BONUS:
            root = "InGameGuiMainBonus";
            break;
        case GuiType.ENDLESS:
            root = "InGameGuiMainEndless";
            break;
        }
        
        sceneWrapper = new IngameMenuSceneWrapper(root, "InGameGuiMainRoot", OnInit);
    	
		
        toPause = new AppFSM.Transition(null, "LevelPaused", AppFSM.TransitionType.CALL);
        
		jumpButton = null;
        switchButton = null;
		
		ignorePause = false;
		
		bonus1 = new BonusText();
		bonus2 = new BonusText();
		bonusArray = new BonusText[]{bonus1, bonus2};
		bonusPerfect = new BonusText();
    }
	
    /// <summary>
    /// Pauses only while this state is in the foreground, so a menu already on top of the HUD does
    /// not receive a second pause.
    /// </summary>
    public void OnApplicationPause()
    {
        if (parent.IsForeground(this))
        {
            OnPausePressed();
        }
    }

    /// <summary>
    /// Order matters here: jumpText must be found before SetJumpButtonActive recolours it, and
    /// switchAnim must be set before SetSwitchButtonActive(false) calls IsPlaying on it.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        
        heartCounter = GameObject.Find("heart2");
        score = GameObject.Find("CurrentPoints");
		
		bonus1.setRoot(GameObject.Find("Bonus1"));
        bonus2.setRoot(GameObject.Find("Bonus2"));

        bonusTextCounter = 0;
		
        bonusPerfect.setRoot(GameObject.Find("BonusPerfect"));
        	    
        heartsController = GameObject.Find("heart1").GetComponent<InGameGuiHearts>();
        currentPointsController = GameObject.Find("CurrentPoints").GetComponent<InGamePointDisplay>();
        		
	    jumpText = GameObject.Find("JumpText");
	    jumpButton = GameObject.Find("JumpButton");
		
        SetJumpButtonActive(true);		
		
        switchText = GameObject.Find("SwitchText");
        switchButton = GameObject.Find("SwitchButton");
		
        switchAnim = switchButton.GetComponent<ForgeAnimation2d>();
        normalAnim = ForgeAnimationManager.GetAnimation("sm_button");
        perfectAnim = ForgeAnimationManager.GetAnimation("sm_button_2part");
		
        SetSwitchButtonActive(false);
        ForgeTwoStateButton pauseButton = GameObject.Find("PauseButton").GetComponent<ForgeTwoStateButton>();
	    pauseButton.releasedAction = new ForgeDelegateAction(OnPausePressed);
	    
        sceneWrapper.AddGuiElement(pauseButton);
		
		// Clears any earlier SetPauseButtonActive(false) each time the scene initialises.
		ignorePause = false;
		
        // Publishes the scene's fade-out manager in shared static state; OnPausePressed and
        // LevelPaused.OnResumePressed use it, and OnExit clears it.
        LevelFSM.fadeOutManager = GameObject.Find("FadeOut").GetComponent<FadeOutManager>();
        
        // In BONUS neither branch runs, so getStarTarget and updateStars need NORMAL.
        // UpdateDistance checks for null instead.
        switch (guiType)
        {
        case GuiType.NORMAL:
		    starCounter = GameObject.Find("Star2");
            starsController = GameObject.Find("Star1").GetComponent<InGameGuiStars>();
            break;
        case GuiType.ENDLESS:
            distanceController = GameObject.Find("Distance").GetComponent<InGamePointDisplay>();
            break;
        }
    }

    /// <summary>
    /// With the button references cleared, SetJumpButtonActive and SetSwitchButtonActive do nothing
    /// until the next OnInit.
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
        jumpButton = null;
        switchButton = null;
        
        LevelFSM.fadeOutManager = null;
    }
    
    public GameObject GetSceneRoot()
    {
        return sceneWrapper.GetSceneRoot();
    }
	
    /// <summary>
    /// Stores the inverse: passing false makes OnPausePressed ignore every pause request, including
    /// back events and app pause.
    /// </summary>
    public void SetPauseButtonActive(bool activeValue)
    {
		ignorePause = !activeValue;
    }
	
    /// <summary>
    /// Freezes four systems before queueing the call to LevelPaused; LevelPaused.OnResumePressed
    /// resumes the same four in the same order.
    /// </summary>
    public void OnPausePressed()
    {
		if (ignorePause)
			return;
        
        AlohaFSM.gameCamera.OnPause();
        LevelFSM.level.OnPause();
        LevelFSM.fadeOutManager.PauseFadeOut();
        PauseSwitchButton();        
        
        parent.AddTransition(toPause);
    }

    /// <summary>
    /// Disabling dims the sprite to alpha 0.1 and the label to 0.31, keeping the label's colour;
    /// while jumpEnabled is false, right-half touches are rejected.
    /// </summary>
    public void SetJumpButtonActive(bool activeValue)
    {
        if (jumpButton != null)
        {
            jumpEnabled = activeValue;
            
            if (activeValue)
            {
                jumpButton.GetComponent<ForgeSprite>().color = Color.white;
                Color tempColor = jumpText.GetComponent<CCText>().Color;
			    tempColor.a = 1f;
			    jumpText.GetComponent<CCText>().Color = tempColor;
            }
            else
            {
                jumpButton.GetComponent<ForgeSprite>().color = new Color(1f, 1f, 1f, 0.1f);
                Color tempColor = jumpText.GetComponent<CCText>().Color;
			    tempColor.a = 0.31f;
			    jumpText.GetComponent<CCText>().Color = tempColor;
            }
        }
    }
	
    /// <summary>
    /// Both renderers are switched on at every call, so a disabled button stays visible but dimmed.
    /// Enabling starts the looping normal animation only if nothing is playing, which keeps a
    /// running perfect animation.
    /// </summary>
    public void SetSwitchButtonActive(bool activeValue)
    {
        if (switchButton != null)	
        {
            switchText.renderer.enabled = true;
            switchButton.renderer.enabled = true;
            
            if (activeValue && !switchAnim.IsPlaying())
            {			
                switchAnim.PlayAnimation(normalAnim, true);
            }
            else if (!activeValue && switchAnim.IsPlaying())
            {
                switchAnim.StopAnimation();
                switchButton.GetComponent<ForgeSprite>().spriteScale = new Vector2(1f, 1f);
                switchButton.GetComponent<ForgeSprite>().pivot = new Vector2(0f, 0f);
                switchButton.GetComponent<ForgeSprite>().color = new Color(1f, 1f, 1f, 0.1f);
            }
            
            if (switchEnabled != activeValue)
            {
                switchEnabled = activeValue;
            }
                        
            // The disabled branch stops the animation again and sets the multiply material, so it
            // takes effect even when the earlier branch did not run.
            if (activeValue)
            {
                Color tempColor = switchText.GetComponent<CCText>().Color;
			    tempColor.a = 1f;
			    switchText.GetComponent<CCText>().Color = tempColor;
            }
            else
            {
                switchAnim.StopAnimation();
                switchButton.GetComponent<ForgeSprite>().color = new Color(1f, 1f, 1f, 0.1f);
                switchButton.GetComponent<ForgeSprite>().materialType = ForgeMaterialType.SPRITE_MULTIPLY;
                Color tempColor = switchText.GetComponent<CCText>().Color;
			    tempColor.a = 0.31f;
			    switchText.GetComponent<CCText>().Color = tempColor;
            }
        }
    }   
    
    /// <summary>
    /// Pauses rather than stops, so ResumeSwitchButton can continue the current animation.
    /// </summary>
    private void PauseSwitchButton()
    {
        switchAnim.IsPaused = true;
    }
    
    public void ResumeSwitchButton()
    {
        switchAnim.IsPaused = false;
    }
    
    /// <summary>
    /// Changes the loop only when the other one is current, so repeated notices with the same flag
    /// do not restart the animation.
    /// </summary>
    public void NotifySwitchButton(bool isPerfect)
    {
        if (isPerfect)
        {
            if (switchAnim.CurrentAnimation == normalAnim)
            {
                switchAnim.PlayAnimation(perfectAnim, true);
            }
        }
        else
        {
            if (switchAnim.CurrentAnimation == perfectAnim)
            {
                switchAnim.PlayAnimation(normalAnim, true);
            }
        }
    }
	
    /// <summary>
    /// Back events always report consumed, even when ignorePause makes the pause a no-op. The
    /// scene's own buttons get the first chance at input, so tapping the pause button does not also
    /// jump. False is returned only when the touched half is disabled; moved or stationary touches
    /// and other events are reported as consumed.
    /// </summary>
    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if (e is AppFSM.BackEvent)
        {
            OnPausePressed();
            return true;
        }    
        if (sceneWrapper.OnConsumeInput(e))
        {
            return true;
        }
        else if (e is AppFSM.TouchEvent)
        {
            AppFSM.TouchEvent te = (AppFSM.TouchEvent)e;
			
			// Splits at half the width: on a 1080-pixel-wide screen, x = 540 counts as the right
			// half and triggers jump, and x = 539 counts as the left half and triggers switch.
			if (te.position.x >= Screen.width * 0.5f)
            {
                // right button
                if (!jumpEnabled)
                {
                    jumpPressed = false;
                    return false;
                }
                
                if (te.phase == TouchPhase.Began)
                {
                    jumpPressed = true;
                    LevelFSM.player.OnJumpButtonPressed();
                }
                else if (te.phase == TouchPhase.Ended && jumpPressed)
                {
                    jumpPressed = false;
                    LevelFSM.player.OnJumpButtonReleased();
                }
            }
            else
            {
                // left button
                if (!switchEnabled)
                {
                    return false;
                }
                
                // Switch acts only on Began; a held jump is released first so the player never
                // switches with jump still held.
                if (te.phase == TouchPhase.Began)
                {
                    if (jumpPressed)
                    {    
                        jumpPressed = false;
                        LevelFSM.player.OnJumpButtonReleased();
                    }
							
                    LevelFSM.player.OnSwitchButtonPressed();
                }
            }
        }

        return true;
    }
	
    /// <summary>
    /// getStarTarget needs GuiType.NORMAL, because only that type sets starCounter.
    /// </summary>
    public Transform getStarTarget()
    {
		return starCounter.transform;
    }
    
    public Transform getHeartTarget()
    {
		return heartCounter.transform;
    }
    
    public Transform getScoreTarget()
    {
		return score.transform;
    }
    
    public void updateHearts(int heartsToAdd)
    {
		heartsController.UpdateHeartCounter(heartsToAdd);
	}
	
    public void updateStars(int id)
    {
        starsController.UpdateStarCounter(id);
    }
    
    /// <summary>
    /// Only ENDLESS sets distanceController, so in the other types this call has no effect.
    /// </summary>
    public void UpdateDistance(int distance)
    {
        if (distanceController != null)
        {
            distanceController.targetValue = distance;
        }
    }
    
    /// <summary>
    /// Takes the player's current total rather than a delta, so repeated calls are harmless.
    /// </summary>
    public void updatePoints()
    {
		currentPointsController.targetValue = LevelFSM.player.GetNumPoints();
    }
    
    /// <summary>
    /// Alternates labels: the first call uses bonus1, the second bonus2 and the third bonus1 again,
    /// which restarts bonus1 even if its animation is still running.
    /// </summary>
    public void SpawnPointsFromPlayer(int pointsToSpawn)
    {
        bonusArray[bonusTextCounter].spawn(pointsToSpawn);
        
        bonusTextCounter++;
        if (bonusTextCounter >= bonusArray.Length)
            bonusTextCounter = 0;
		
    }
    
    public void ShowPerfectBonus()
    {
        bonusPerfect.spawn();
    }
	
    /// <summary>
    /// Forwards to the wrapper so this HUD's scene root is handed to destroyList when the state
    /// exits; PlayLevel sets true on entry, and the confirm dialog sets it on Yes.
    /// </summary>
    public void KeepUntilNextSceneLoaded(bool keep)
    {
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keep);
    }
}    
