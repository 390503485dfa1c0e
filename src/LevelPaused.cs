/*
 * Runs the pause menu over the level. OnInit calls ShowInterstitial and wires four buttons. Resume
 * undoes what IngameGUI.OnPausePressed froze and returns to the caller. Restart, options and exit
 * tail-call other states and keep this menu's root until the next scene loads.
 */
using UnityEngine;

public class LevelPaused : AppFSM.GuiSceneState
{
    private AppFSM.Transition resumeLevel;
    private AppFSM.Transition restartLevel;
    private AppFSM.Transition exitLevel;
    private AppFSM.Transition gotoOption;
    
    public LevelPaused(string name) : base (name, null)
	{
        sceneWrapper = new IngameMenuSceneWrapper("InGameGuiPause", "InGameGuiPauseRoot", OnInit);
        
        // A RETURN with no target state, paired with the CALL that IngameGUI uses to open this
        // menu.
        resumeLevel = new AppFSM.Transition(name, null, AppFSM.TransitionType.RETURN);
        restartLevel = new AppFSM.Transition(name, "ConfirmRestartFromPause", AppFSM.TransitionType.TAILCALL);
        gotoOption = new AppFSM.Transition(name, "IngameOptions", AppFSM.TransitionType.TAILCALL);
        exitLevel = new AppFSM.Transition(name, "ConfirmExit", AppFSM.TransitionType.TAILCALL);
    }
	
    public override void OnInit()
    {
        base.OnInit();
		
        AlohaFSM.advRevMob.ShowInterstitial();
		
        ForgeTwoStateButton resumeButton = GameObject.Find("ResumeButton").GetComponent<ForgeTwoStateButton>();
	    resumeButton.releasedAction = new ForgeDelegateAction(OnResumePressed);
	    sceneWrapper.AddGuiElement(resumeButton);
        
        ForgeTwoStateButton restartButton = GameObject.Find("RestartButton").GetComponent<ForgeTwoStateButton>();
	    restartButton.releasedAction = new ForgeDelegateAction(OnRestartPressed);
	    sceneWrapper.AddGuiElement(restartButton);
		
        ForgeTwoStateButton optionButton = GameObject.Find("OptionButton").GetComponent<ForgeTwoStateButton>();
	    optionButton.releasedAction = new ForgeDelegateAction(OnOptionPressed);
	    sceneWrapper.AddGuiElement(optionButton);
		
	    ForgeTwoStateButton exitButton = GameObject.Find("ExitButton").GetComponent<ForgeTwoStateButton>();
	    exitButton.releasedAction = new ForgeDelegateAction(OnExitPressed);
	    sceneWrapper.AddGuiElement(exitButton);
    }
	
    public override void OnExit()
    {
        base.OnExit();
    }
    
    public override void OnUpdate()
    {
        base.OnUpdate();
    }
	
    public void OnResumePressed()
    {
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);

        AlohaFSM.gameCamera.OnResume();
        LevelFSM.level.OnResume();
        LevelFSM.fadeOutManager.ResumeFadeOut();
        LevelFSM.ingameGuiState.ResumeSwitchButton();                
        
        parent.AddTransition(resumeLevel);
    }
    
    public void OnRestartPressed()
    {
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
        parent.AddTransition(restartLevel);
    }
    
    public void OnOptionPressed()
    {
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
        parent.AddTransition(gotoOption);
    }
    
    /// <summary>
    /// Picks the menu to start in from the world name: "Jungle" gives "LevelSelectorJungle", and
    /// any name not listed gives "MainMenu".
    /// </summary>
    public void OnExitPressed()
    {  
        if(LevelFSM.currentWorld.name == "Antarctic")
        {
            MenuFSM.startingMenu = "LevelSelectorAntarctic";
        }
        else if (LevelFSM.currentWorld.name == "Jungle")
        {
            MenuFSM.startingMenu = "LevelSelectorJungle";
        }
        else if (LevelFSM.currentWorld.name == "Desert")
        {
            MenuFSM.startingMenu = "LevelSelectorDesert";
        }
        else
        {
            MenuFSM.startingMenu = "MainMenu";
        }       
        
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
        MenuFSM.replaceSceneOnNextLoad = true;
        
        parent.AddTransition(exitLevel);
    }
}
