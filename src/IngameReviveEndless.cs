/*
 * Shows a revive prompt for endless play with a five-second countdown that fades the music down
 * and chooses death when it runs out. Revive spends one endless revive, keeps the best score,
 * resets the points and returns to the level. With none left, the countdown stops and the purchase
 * state is called. Like GameOverScreen, its OnUpdate handles the shop flags raised by the purchase
 * state and refreshes the labels after a successful purchase.
 */
using UnityEngine;

public class IngameReviveEndless : AppFSM.GuiSceneState
{
	float timeout;
	/// <summary>
	/// Seconds since OnInit; drives the music fade.
	/// </summary>
	float volumeTimer;

	bool tickTimeout;

	AppFSM.Transition returnTr;
	AppFSM.Transition toPurchaseGui;

	ForgeTextBase actionText;
	ForgeTextBase counterText;
	ForgeTextBase countdownText;

	ForgeAnimation2d reviveIconAnimation;
	ForgeAnimationInfo saveMe2;

	public IngameReviveEndless(string name) : base(name)
	{
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiEndlessRevive", "InGameGuiEndlessReviveRoot", OnInit);
		returnTr = new AppFSM.Transition(name, null, AppFSM.TransitionType.RETURN);
		toPurchaseGui = new AppFSM.Transition(name, "IngameGuiPurchase", AppFSM.TransitionType.CALL);
	}

	public override void OnExit()
	{
		base.OnExit();
		Resources.UnloadUnusedAssets();
	}

	public override void OnEntry()
	{
		base.OnEntry();

		tickTimeout = false;
	}

	public override void OnInit()
	{
		base.OnInit();

		ForgeTwoStateButton revive = (ForgeTwoStateButton)GameObject.Find("ReviveButton").GetComponent("ForgeTwoStateButton");
		revive.releasedAction = new ForgeDelegateAction(OnRevivePressed);
		sceneWrapper.AddGuiElement(revive);

		reviveIconAnimation = GameObject.Find("ReviveIcon").GetComponent<ForgeAnimation2d>();
		saveMe2 = ForgeAnimationManager.GetAnimation("save_me_2");

		reviveIconAnimation.PlayAnimation(saveMe2, true);

		actionText = GameObject.Find("ReviveText").GetComponent<ForgeTextBase>();
		counterText = GameObject.Find("CounterText").GetComponent<ForgeTextBase>();
		countdownText = GameObject.Find("CountdownText").GetComponent<ForgeTextBase>();

		ForgeTwoStateButton die = (ForgeTwoStateButton)GameObject.Find("DieButton").GetComponent("ForgeTwoStateButton");
		die.releasedAction = new ForgeDelegateAction(OnDiePressed);
		sceneWrapper.AddGuiElement(die);

		timeout = 5.0f;

		tickTimeout = true;

		volumeTimer = 0.0f;

		// The initial label is "5", the floor of 5.0.
		countdownText.textString = string.Format("{0}", Mathf.FloorToInt(timeout));
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		volumeTimer += Time.deltaTime;

		// Lerp clamps its factor to 0–1, so the volume falls from 1.0 to 0.2 over two seconds and
		// then stays there; after one second it is 0.6.
		AlohaFSM.musicHandler.SetCurrentVolume(Mathf.Lerp(1.0f,0.2f,volumeTimer/2.0f));

		if(tickTimeout)
		{
			timeout -= Time.deltaTime;

			if(timeout <= 0.0f)
			{
				OnDiePressed();
			}
			else
			{
				// Rounds up, so 4.3 seconds left shows "5" and the label reads "1" until zero is
				// reached.
				countdownText.textString = string.Format("{0}", Mathf.CeilToInt(timeout));
			}
		}

		// This check is separate from the countdown block, so the shop flags are checked every
		// frame.
		if(LevelFSM.doProductRequest)
		{
			LevelFSM.doProductRequest = false;
			AlohaFSM.gameState.shop.RequestProductInfo();
		}
		else if(LevelFSM.doIngamePurchase)
		{
			LevelFSM.doIngamePurchase = false;
			AlohaFSM.gameState.shop.PurchaseProduct("com.rennetra.aloha.reviveendless", 1);
		}
		else if(LevelFSM.ingamePurchaseSuccess)
		{
			LevelFSM.ingamePurchaseSuccess = false;

			actionText.textString = ForgeTextManager.GetText(AppSettings.TEXT_ID_SAVE_ME);
			counterText.textString = "x" + AlohaFSM.gameState.shop.ReviveEndless;
		}
	}

	void OnRevivePressed()
	{
		if(AlohaFSM.gameState.shop.ReviveEndless > 0)
		{
			AlohaFSM.gameState.shop.ReviveEndless--;

			// The best score is updated before the points are reset, so a higher pre-death score
			// is kept.
			if(LevelFSM.currentLevel.BestScore < LevelFSM.player.GetNumPoints())
			{
				LevelFSM.currentLevel.BestScore = LevelFSM.player.GetNumPoints();
			}

			LevelFSM.player.ResetNumPoints();
			LevelFSM.ingameGuiState.updatePoints();

			AlohaFSM.gameCamera.OnResume();
			LevelFSM.player.revive = true;

			((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
			parent.AddTransition(returnTr);
		}
		else
		{
			// Stopping the countdown keeps the timeout from choosing death while the purchase
			// dialog is open.
			tickTimeout = false;

			countdownText.GetComponent<ForgeTextEffect>().visible = false;

			parent.AddTransition(toPurchaseGui);
		}
	}

	void OnDiePressed()
	{
		// Sets LevelFSM.doDie for the level to act on; this state only returns.
		LevelFSM.doDie = true;
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
		parent.AddTransition(returnTr);
	}
}
