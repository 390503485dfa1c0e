/*
 * Shows a yes/no dialog in a scene loaded additively. The constructor fixes which transitions to
 * queue and whether to keep this dialog's scene until the next scene loads. No queues the cancel
 * transition on this state's own parent. Yes queues the confirm transition on a separate group,
 * which SetConfirmGroup can replace, then runs the optional callback.
 */
using UnityEngine;

public class IngameGUIConfirm : AppFSM.GuiSceneState
{
    public delegate void ConfirmActionDelegate();
    
	private AppFSM.StateGroup confirmGroup;
    
	private AppFSM.Transition confirmTransition;
	private AppFSM.Transition cancelTransition;
	
	private bool keepOnYes;
    private bool keepOnNo;
    
    private bool mainGUIKeep;
    
    private ConfirmActionDelegate confirmAction;
	
    public IngameGUIConfirm(string name, AppFSM.StateGroup confirmGrp, AppFSM.Transition confirmTr, AppFSM.Transition cancelTr, bool keepOnYes, bool keepOnNo, bool mainGUIKeep = true, ConfirmActionDelegate confirmAction = null) : base(name, null)
    {
        sceneWrapper = new IngameMenuSceneWrapper("InGameGuiConfirm", "InGameGuiConfirmRoot", OnInit);
		
        confirmGroup = confirmGrp;
		
        confirmTransition = confirmTr;
        cancelTransition = cancelTr;
        
        this.keepOnYes = keepOnYes;
        this.keepOnNo = keepOnNo;
        this.mainGUIKeep = mainGUIKeep;
        
		this.confirmAction = confirmAction;
    }

    public void SetConfirmGroup(AppFSM.StateGroup confirmGrp)
    {
        confirmGroup = confirmGrp;
    }
    
    public void OnNoPressed()
    {
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnNo);
        parent.AddTransition(cancelTransition);
    }

    public void OnYesPressed()
    {
        // Only Yes touches the main HUD's keep flag, defaulting to true; No leaves the HUD's flag
        // as it was.
        LevelFSM.ingameGuiState.KeepUntilNextSceneLoaded(mainGUIKeep);
        ((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnYes);
		confirmGroup.AddTransition(confirmTransition);
		
		// The callback runs after the transition is queued.
		if (confirmAction != null)
			confirmAction();
    }
    
    /// <summary>
    /// Buttons are registered with the wrapper so input routed through it reaches them.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
		
	    ForgeTwoStateButton yesButton = GameObject.Find("YesButton").GetComponent<ForgeTwoStateButton>();
	    yesButton.releasedAction = new ForgeDelegateAction(OnYesPressed);
	    sceneWrapper.AddGuiElement(yesButton);
		
	    ForgeTwoStateButton noButton = GameObject.Find("NoButton").GetComponent<ForgeTwoStateButton>();
	    noButton.releasedAction = new ForgeDelegateAction(OnNoPressed);
        sceneWrapper.AddGuiElement(noButton);
    }
	
	
	public override void OnExit()
	{	
		base.OnExit();
	}
}
