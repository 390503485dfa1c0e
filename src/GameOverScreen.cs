/*
 * Shows the game-over GUI and offers revive, restart or exit, but waits to wire its buttons until
 * the game-over animation has finished. OnInit sets lateInit, and the first OnUpdate that also
 * sees LevelFSM.gameOverAnimationEnded activates and wires the buttons. Revive spends one stored
 * revive and returns to the level; with none left it calls the purchase state instead. While the
 * screen runs, its OnUpdate also handles the shop flags that the purchase state raises and
 * refreshes the revive labels after a successful purchase.
 */
using UnityEngine;

public class GameOverScreen : AppFSM.GuiSceneState
{
	AppFSM.Transition restartLevel;
	AppFSM.Transition exitLevel;
	AppFSM.Transition returnTr;
	AppFSM.Transition toPurchaseGui;
	
	ForgeTextBase actionText;
	ForgeTextBase counterText;

	/// <summary>
	/// Links OnInit to the one deferred setup pass in OnUpdate; OnEntry clears it, so the setup
	/// waits for the next OnInit.
	/// </summary>
	bool lateInit;

	public GameOverScreen (string name) : base(name)
    {
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiGameOver", "InGameGuiGameOverRoot", OnInit);
		restartLevel = new AppFSM.Transition("PlayLevel", "LoadLevel", AppFSM.TransitionType.TAILCALL);
		// This transition is added to the grandparent machine in OnExitPressed, so the whole level
		// machine is replaced by the menu machine.
		exitLevel = new AppFSM.Transition("LevelFSM", "MenuFSM", AppFSM.TransitionType.TAILCALL);
		// RETURN with no target state goes back to whichever state called this one.
		returnTr = new AppFSM.Transition(name, null, AppFSM.TransitionType.RETURN);
		// A CALL rather than a tail call, so the purchase state's own RETURN comes back to this
		// screen.
		toPurchaseGui = new AppFSM.Transition(name, "IngameGuiPurchase", AppFSM.TransitionType.CALL);
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		lateInit = false;
	}

	public override void OnExit()
	{
		base.OnExit();

		AlohaFSM.musicHandler.ResetFadeTime();
		Resources.UnloadUnusedAssets();
	}

	public void OnExitPressed()
	{
		MenuFSM.startingMenu = "MainMenu";

		// Opens the menu on the current world's level selector; any other world name keeps
		// "MainMenu".
		if(LevelFSM.currentWorld.name == "Antarctic")
			MenuFSM.startingMenu = "LevelSelectorAntarctic";
		else if(LevelFSM.currentWorld.name == "Jungle")
			MenuFSM.startingMenu = "LevelSelectorJungle";
		else if(LevelFSM.currentWorld.name == "Desert")
			MenuFSM.startingMenu = "LevelSelectorDesert";

		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		// The GUI scene is kept (argument true) and the menu is told to replace the scene on its
		// next load.
		MenuFSM.replaceSceneOnNextLoad = true;
		parent.GetParent().AddTransition(exitLevel);
	}

	public void OnReviveReleased()
	{
		// Restores the white tint that OnRevivePressed darkened.
		ForgeSprite buttonImage = (ForgeSprite)GameObject.Find("ReviveImage").GetComponent("ForgeSprite");
		buttonImage.color = Color.white;
		// With revives left, one is spent, the game-over flag is cleared, the camera and level
		// resume, the player is flagged to revive and control returns. With zero revives it calls
		// the purchase state, which sets LevelFSM.ingamePurchaseSuccess on success.
		if(AlohaFSM.gameState.shop.Revive > 0)
		{
			AlohaFSM.gameState.shop.Revive -= 1;
			LevelFSM.gameOver = false;

			AlohaFSM.gameCamera.OnResume();
			LevelFSM.level.OnResume();
			LevelFSM.player.revive = true;
			((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
			parent.AddTransition(returnTr);
		}
		else
		{
			parent.AddTransition(toPurchaseGui);
		}
	}
	
	public void OnRevivePressed()
	{
		ForgeSprite buttonImage = (ForgeSprite)GameObject.Find("ReviveImage").GetComponent("ForgeSprite");
		// Darkens the icon to 60% grey while the button is held.
		buttonImage.color = new Color(0.6f,0.6f,0.6f,1.0f);
	}
	
	public void OnReviveExit()
	{
		ForgeSprite buttonImage = (ForgeSprite)GameObject.Find("ReviveImage").GetComponent("ForgeSprite");
		buttonImage.color = Color.white;
	}

	public void OnRestartPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
		// LevelFSM.FinalizeLevel runs before the tail call to LoadLevel is queued.
		LevelFSM.FinalizeLevel();
		parent.AddTransition(restartLevel);
	}

	public override void OnInit()
	{
		base.OnInit();

		// The buttons are not wired here; OnUpdate does it once the game-over animation has ended.
		AlohaFSM.gameCamera.onGameOver();
		lateInit = true;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Initialize buttons after gameoveranimation ends.
		if(lateInit && LevelFSM.gameOverAnimationEnded)
		{
			// The background, buttons and texts are activated only here, so they stay hidden
			// during the animation.
			Transform root = sceneWrapper.GetSceneRoot().transform;

			GameObject gameOverBackground = root.FindChild("Background/GuiImage").gameObject;
			gameOverBackground.SetActive(true);

			GameObject reviveButton = root.FindChild("Background/GuiElement_ReviveButton").gameObject;
			reviveButton.SetActive(true);

			// GameObject.Find only returns active objects, so this lookup depends on the revive
			// button being activated just above.
			ForgeTwoStateButton changeButton = (ForgeTwoStateButton)GameObject.Find("ReviveButton").GetComponent("ForgeTwoStateButton");
			changeButton.releasedAction = new ForgeDelegateAction(OnReviveReleased);
			changeButton.pressedAction = new ForgeDelegateAction(OnRevivePressed);
			changeButton.exitAction = new ForgeDelegateAction(OnReviveExit);
			sceneWrapper.AddGuiElement(changeButton);
			
			actionText = GameObject.Find("ActionText").GetComponent<ForgeTextBase>();
			// The label reads "save me" when revives are owned and "buy" at zero; the counter
			// shows, for example, "x2".
			if(AlohaFSM.gameState.shop.Revive > 0)
			{
				actionText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_SAVE_ME);
			}
			else
			{
				actionText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_BUY);
			}
			
			counterText = GameObject.Find("CounterText").GetComponent<ForgeTextBase>();
			counterText.textString = "x" + AlohaFSM.gameState.shop.Revive;

			GameObject restartButton = root.FindChild("Background/RestartButton").gameObject;
			restartButton.SetActive(true);

			ForgeTwoStateButton restart = restartButton.GetComponent<ForgeTwoStateButton>();
			restart.releasedAction = new ForgeDelegateAction(OnRestartPressed);
			sceneWrapper.AddGuiElement(restart);

			GameObject exitButton = root.FindChild("Background/ExitButton").gameObject;
			exitButton.SetActive(true);
			
			ForgeTwoStateButton exit = exitButton.GetComponent<ForgeTwoStateButton>();
			exit.releasedAction = new ForgeDelegateAction(OnExitPressed);
			sceneWrapper.AddGuiElement(exit);

			GameObject levelCompletes = root.FindChild("Background/LevelCompletedText").gameObject;
			levelCompletes.SetActive(true);
			
			CCText levelCompleted = levelCompletes.GetComponent<CCText>();
			// The percentage follows the localized text; for example, a levelCompleted of 75 ends
			// in "75%".
			levelCompleted.Text = ForgeTextManager.GetText(AppSettings.TEXT_ID_LEVEL_COMPLETED) + LevelFSM.levelCompleted + "%";
			
			// The branches are chained with else-if, so at most one shop flag is handled per
			// frame, and none in the frame the setup runs.
			lateInit = false;
		}
		else if(LevelFSM.doProductRequest)
		{
			// Each flag is cleared before the shop call, so the request is issued only once.
			LevelFSM.doProductRequest = false;
			AlohaFSM.gameState.shop.RequestProductInfo();
		}
		else if(LevelFSM.doIngamePurchase)
		{
			LevelFSM.doIngamePurchase = false;
			AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.revive", 1);
		}
		else if(LevelFSM.ingamePurchaseSuccess)
		{
			LevelFSM.ingamePurchaseSuccess = false;
			
			// Relies on actionText and counterText having been assigned by the deferred setup
			// pass.
			actionText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_SAVE_ME);
			counterText.textString = "x" + AlohaFSM.gameState.shop.Revive;
		}
	}
}
