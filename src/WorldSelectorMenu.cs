/*
 * Runs the world selection menu as a state of the parent menu state machine. The constructor
 * creates the scene wrapper, giving it OnInit as its init callback, and builds the transitions to
 * the main menu, the shop and the three level selectors. OnInit wires the globe, signs and buy
 * buttons from AlohaFSM.gameState.worlds, where index 0 is ice, 1 jungle and 2 desert. The first
 * OnUpdate after OnInit rotates the globe to MenuFSM.initialWorldSelectionTarget. Tap handlers set
 * the LevelFSM world and level, then queue a transition on parent, while multitouch is off between
 * OnEntry and OnExit.
 */
using UnityEngine;

public class WorldSelectorMenu : AnimatedMenuState
{
    private AppFSM.Transition tBack, tIce, tJungle, tDesert, tShop;
    /// <summary>
    /// Set by OnInit and cleared by the next OnUpdate, so the globe reset and rotation run once per
    /// init.
    /// </summary>
    private bool initScene;
    /// <summary>
    /// While false, OnConsumeInput passes back events on to the base class instead of queueing
    /// tBack.
    /// </summary>
    private bool canHandleBackEvents;
    private AlohaGuiWorldSelector ws;

    public WorldSelectorMenu(string name) : base(name)
    {
        // OnInit is handed to the wrapper here rather than called by this class.
        sceneWrapper = new WorldSelectionSceneWrapper("GuiWorldSelection", "GuiWorldSelectionRoot", OnInit);
        tBack = new AppFSM.Transition(name, "MainMenu", AppFSM.TransitionType.TAILCALL);
        tIce = new AppFSM.Transition(name, "LevelSelectorAntarctic", AppFSM.TransitionType.TAILCALL);
        tJungle = new AppFSM.Transition(name, "LevelSelectorJungle", AppFSM.TransitionType.TAILCALL);
        tDesert = new AppFSM.Transition(name, "LevelSelectorDesert", AppFSM.TransitionType.TAILCALL);
        tShop = new AppFSM.Transition(name, "ShopMenu", AppFSM.TransitionType.TAILCALL);

        // Resets the shared globe target to world index 0 each time this state is constructed.
        MenuFSM.initialWorldSelectionTarget = 0; // Default
    }

    public override void OnEntry()
    {
        base.OnEntry();
        // Turned back on in OnExit, so the two calls must stay paired.
        Input.multiTouchEnabled = false;
        // Stays false until the last step of OnInit.
        canHandleBackEvents = false;
    }

    public override void OnExit()
    {
        base.OnExit();

        // Re-enable multitouch
        Input.multiTouchEnabled = true;
    }

    public override void OnInit()
    {
        base.OnInit();
        
        initScene = true;
        // All globe lookups use paths under the scene root's name; if a name changes,
        // GameObject.Find returns null and the GetComponent call throws.
        string gui_root = sceneWrapper.GetSceneRoot().name + "/Background";
        
        ws = GameObject.Find (gui_root + "/WorldBackground").GetComponent<AlohaGuiWorldSelector> ();
        // The globe's taps use the same handlers as the signs, so both paths set the same LevelFSM
        // data.
        ws.iceTapAction = new ForgeDelegateAction (ToIce);
        ws.jungleTapAction = new ForgeDelegateAction (ToJungle);
        ws.desertTapAction = new ForgeDelegateAction (ToDesert);
        ws.hand = GameObject.Find (gui_root + "/WorldBackground/Hand").GetComponent <WorldSelectionHand>();
        
        // Found by an absolute path, not under the scene root.
        ForgeTwoStateButton backButton = GameObject.Find("GuiElement_BackButton/BackButton").GetComponent<ForgeTwoStateButton>();
        backButton.releasedAction = new ForgeFsmTransitionAction(parent, tBack);
        sceneWrapper.AddGuiElement(backButton);
        
        ForgeTwoStateButton iceSign = null;
        ForgeTwoStateButton jungleSign = null;
        ForgeTwoStateButton desertSign = null;
        
        // For example, a root named R gives "R/Background/SignRoot" for the sign lookups below.
        gui_root += "/SignRoot";
        
        // The ice world has no purchase check; if it is locked, iceSign stays null and is never
        // registered.
        if (!AlohaFSM.gameState.worlds[0].Locked)
        {
            // Display how many stars the user has in this world
            iceSign = GameObject.Find(gui_root + "/IceSign").GetComponent<ForgeTwoStateButton>();
            iceSign.releasedAction = new ForgeDelegateAction(ToIce);
            iceSign.transform.FindChild("WorldNameText").GetComponent<ForgeTextBase>().textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_ANTARCTICA);
            iceSign.transform.FindChild("Star").renderer.enabled = true;
            // The denominator is fixed, so 7 stars shows "7/15".
            iceSign.transform.FindChild("StarNumber").GetComponent<ForgeTextBase>().textString = AlohaFSM.gameState.worlds[0].GetStarCount().ToString() + "/15";
        }
        
        // Purchased and unlocked gets a tap action and stars; purchased but locked only shows the
        // unlock text and has no tap action.
        if (AlohaFSM.gameState.worlds[1].Purchased)
        {
            jungleSign = GameObject.Find(gui_root + "/JungleSign").GetComponent<ForgeTwoStateButton>();
            jungleSign.transform.FindChild("WorldNameText").GetComponent<ForgeTextBase>().textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_JUNGLE);
            if (!AlohaFSM.gameState.worlds[1].Locked)
            {
                // Display how many stars the user has in this world
                jungleSign.releasedAction = new ForgeDelegateAction(ToJungle);
                jungleSign.transform.FindChild("Star").renderer.enabled = true;
                jungleSign.transform.FindChild("StarNumber").GetComponent<ForgeTextBase>().textString = AlohaFSM.gameState.worlds[1].GetStarCount().ToString() + "/15";
            }
            else
            {
                jungleSign.transform.FindChild("UnlockText").GetComponent<ForgeTextEffect>().visible = true;
            }
        }
        else if (!AlohaFSM.gameState.worlds[1].Purchased)
        {
            // On this path jungleSign stays null, and only the shop button is registered as a GUI
            // element.
            GameObject button = GameObject.Find(gui_root + "/JungleSign/ShopButton");
            // Display the "Buy" button.
            button.renderer.enabled = true;
            button.SetActive(true);
            button.transform.Find("GuiTextNew").gameObject.SetActive(true);
            ForgeTwoStateButton buyQuestButton = button.GetComponent<ForgeTwoStateButton>();
            buyQuestButton.releasedAction = new ForgeDelegateAction(ToShop);
            sceneWrapper.AddGuiElement(buyQuestButton);
            ForgeTextEffect buyText = GameObject.Find(gui_root + "/JungleSign/BuyText").GetComponent<ForgeTextEffect>();
            buyText.visible = true;
            // The text effects are refreshed after the visibility change.
            buyText.UpdateEffects();
        }
        
        // Same three-way handling as the jungle sign, using index 2.
        if (AlohaFSM.gameState.worlds[2].Purchased)
        {
            desertSign = GameObject.Find(gui_root + "/DesertSign").GetComponent<ForgeTwoStateButton>();
            desertSign.transform.FindChild("WorldNameText").GetComponent<ForgeTextBase>().textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_DESERT);
            if (!AlohaFSM.gameState.worlds[2].Locked)
            {
                // Display how many stars the user has in this world
                desertSign.releasedAction = new ForgeDelegateAction(ToDesert);
                desertSign.transform.FindChild("Star").renderer.enabled = true;
                desertSign.transform.FindChild("StarNumber").GetComponent<ForgeTextBase>().textString = AlohaFSM.gameState.worlds[2].GetStarCount().ToString() + "/15";
            }
            else
            {
                desertSign.transform.FindChild("UnlockText").GetComponent<ForgeTextEffect>().visible = true;
            }
        }
        else if (!AlohaFSM.gameState.worlds[2].Purchased)
        {
            GameObject button = GameObject.Find(gui_root + "/DesertSign/ShopButton");
            // Display the "Buy" button.
            button.renderer.enabled = true;
            button.SetActive(true);
            button.transform.Find("GuiTextNew").gameObject.SetActive(true);
            ForgeTwoStateButton buyQuestButton = button.GetComponent<ForgeTwoStateButton>();
            buyQuestButton.releasedAction = new ForgeDelegateAction(ToShop);
            sceneWrapper.AddGuiElement(buyQuestButton);
            ForgeTextEffect buyText = GameObject.Find(gui_root + "/DesertSign/BuyText").GetComponent<ForgeTextEffect>();
            buyText.visible = true;
            buyText.UpdateEffects();
        }

        // The globe is registered first, then only the signs that were found above.
        sceneWrapper.AddGuiElement(ws);
        if (iceSign != null)
        {
            sceneWrapper.AddGuiElement(iceSign);
        }
        if (jungleSign != null)
        {
            sceneWrapper.AddGuiElement(jungleSign);
        }
        if (desertSign != null)
        {
            sceneWrapper.AddGuiElement(desertSign);
        }

        // Back events become available only after every element is wired.
        canHandleBackEvents = true;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // This runs in the first update after OnInit rather than inside OnInit, and the flag keeps
        // later frames from rotating the globe again.
        if (initScene)
        {
            // Set the globe position to match the last selection.
            ws.resetAnimations();
            // The value is a world index, where 0 is ice.
            ws.RotateToTarget(MenuFSM.initialWorldSelectionTarget);
            initScene = false;
        }
    }

    protected void ToShop()
    {
        // Set return state to be this state.
        MenuFSM.returnFromShopMenu = "WorldSelectorMenu";
        // The return name is written before the transition is queued.
        parent.AddTransition(tShop);
    }

    protected void ToIce()
    {
        // Before switching, initialize some world data.
        LevelFSM.currentWorld = AlohaFSM.gameState.worlds[0];
        // LevelFSM.currentWorld and currentLevel must be set before the transition is queued; the
        // level comes from that world's GetLastUnlockedLevel.
        LevelFSM.currentLevel = AlohaFSM.gameState.worlds[0].GetLastUnlockedLevel();
        parent.AddTransition(tIce);
    }

    protected void ToJungle()
    {
        // Before switching, initialize some world data.
        LevelFSM.currentWorld = AlohaFSM.gameState.worlds[1];
        LevelFSM.currentLevel = AlohaFSM.gameState.worlds[1].GetLastUnlockedLevel();
        parent.AddTransition(tJungle);
    }

    protected void ToDesert()
    {
        LevelFSM.currentWorld = AlohaFSM.gameState.worlds[2];
        LevelFSM.currentLevel = AlohaFSM.gameState.worlds[2].GetLastUnlockedLevel();
        parent.AddTransition(tDesert);
    }

    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        // Returning true marks the event as consumed, and any other input goes to the base class.
        if (canHandleBackEvents && e is AppFSM.BackEvent)
        {
            parent.AddTransition(tBack);
            return true;
        }

        return base.OnConsumeInput(e);
    }
}
