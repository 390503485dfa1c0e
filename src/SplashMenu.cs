/*
 * Runs the splash screen. The init callback wires the start button, looks up the blink animation
 * and arms a two-second timer; OnUpdate then shows the blinking button animation and loops it.
 * Pressing start hides that animation and performs the tail-call to MainMenu immediately.
 */
using UnityEngine;

public class SplashMenu : AnimatedMenuState
{
	private AppFSM.Transition tStart;

	private ForgeAnimationInfo buttonAnimation;

	private ForgeAnimation2d buttonAnimationController;

	private float blinkTimeout;

	public SplashMenu(string name) : base(name, null)
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiSplash", "GuiSplashRoot", this.OnInit);
		this.tStart = new AppFSM.Transition(name, "MainMenu", AppFSM.TransitionType.TAILCALL);
	}

	public override void OnEntry()
	{
		if (MenuFSM.replaceSceneOnNextLoad)
		{
			(this.sceneWrapper as MenuSceneWrapper).ReplaceOnNextLoad();
			MenuFSM.replaceSceneOnNextLoad = false;
		}
		base.OnEntry();
	}

	public override void OnInit()
	{
		base.OnInit();
		Utils.Log("SplashMenu -> OnInit (request ChartBoost Ad)");
		AlohaFSM.advChartBoost.ShowInterstitial();
		string path = this.sceneWrapper.GetSceneRoot().name + "/Background";
		ForgeTwoStateButton startButton = GameObject.Find(path + "/GuiElement/StartButton").GetComponent<ForgeTwoStateButton>();
		startButton.releasedAction = new ForgeDelegateAction(this.OnExitSplash);
		this.sceneWrapper.AddGuiElement(startButton);
		this.buttonAnimationController = GameObject.Find(path + "/GuiElement/ButtonAnimation").GetComponent<ForgeAnimation2d>();
		this.buttonAnimation = ForgeAnimationManager.GetAnimation("splash_button_blink");
		this.blinkTimeout = 2f;
		AlohaFSM.musicHandler.SetCurrentMusic("Common/Sounds/Musics/alh_m_menu");
	}

	public void OnSplashPressed()
	{
		this.buttonAnimationController.renderer.enabled = false;
	}

	public void OnExitSplash()
	{
		this.buttonAnimationController.renderer.enabled = false;
		// The transition is performed directly from the delegate, because the handler first has to
		// hide the animation.
		new ForgeFsmTransitionAction(this.parent, this.tStart).PerformAction();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		// The guard limits the reveal to one per init. The 2 s count drops by frame deltas, the
		// first frame at or below 0 starts the loop, and the timer then stays non-positive.
		if (this.blinkTimeout > 0f)
		{
			this.blinkTimeout -= Time.deltaTime;
			if (this.blinkTimeout <= 0f)
			{
				this.buttonAnimationController.renderer.enabled = true;
				this.buttonAnimationController.PlayAnimation(this.buttonAnimation, true);
			}
		}
	}
}
