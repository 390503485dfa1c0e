/*
 * Runs the main menu. Its scene init callback hooks the play, options, extras and more-games
 * buttons to tail-call transitions, and the promobar buttons to handlers that either toggle the
 * bar or open external pages. OnUpdate starts four looping character run animations once after
 * init. It then replays the promobar hint animation every promoHintTimeoutValue seconds while the
 * bar is closed. The back event quits the application.
 */
using UnityEngine;

public class MainMenu : AnimatedMenuState
{
	private AppFSM.Transition tPlayTemp;

	private AppFSM.Transition tPlay;

	private AppFSM.Transition tOptions;

	private AppFSM.Transition tExtras;

	private AppFSM.Transition tShop;

	private bool shouldInit;

	private PromobarController promobarController;

	private ForgeOnOffGuiImage promobarButtonImage;

	private float promoHintTimeout;

	private float promoHintTimeoutValue;

	public MainMenu(string name) : base(name, null)
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiMainmenu", "GuiMainmenuRoot", this.OnInit);
		this.tPlay = new AppFSM.Transition(name, "WorldSelectorMenu", AppFSM.TransitionType.TAILCALL);
		this.tOptions = new AppFSM.Transition(name, "OptionsMenu", AppFSM.TransitionType.TAILCALL);
		this.tExtras = new AppFSM.Transition(name, "ExtrasMenu", AppFSM.TransitionType.TAILCALL);
		this.tShop = new AppFSM.Transition(name, "ShopMenu", AppFSM.TransitionType.TAILCALL);
	}

	public override void OnEntry()
	{
		// The shared one-shot replace request is taken here, before base.OnEntry, so this load
		// replaces the scene and the flag is cleared for the other menus.
		if (MenuFSM.replaceSceneOnNextLoad)
		{
			(this.sceneWrapper as MenuSceneWrapper).ReplaceOnNextLoad();
			MenuFSM.replaceSceneOnNextLoad = false;
		}
		base.OnEntry();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void OnInit()
	{
		base.OnInit();
		this.shouldInit = true;
		Utils.Log("MainMenu -> OnInit (request ChartBoost Ad)");
		// Requests an interstitial ad each time the scene's init callback runs.
		AlohaFSM.advChartBoost.ShowInterstitial();
		AlohaFSM.musicHandler.SetCurrentMusic("Common/Sounds/Musics/alh_m_menu");
		// This button is only hidden and gets no action.
		GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/GreeButton").renderer.enabled = false;
		ForgeTwoStateButton button = GameObject.Find("GuiElement_play/PlayButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tPlay);
		this.sceneWrapper.AddGuiElement(button);
		button = GameObject.Find("GuiElement_options/OptionButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tOptions);
		this.sceneWrapper.AddGuiElement(button);
		button = GameObject.Find("GuiElement_extras/ExtrasButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tExtras);
		this.sceneWrapper.AddGuiElement(button);
		button = GameObject.Find("GuiElement_moregames/MoreGamesButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tShop);
		this.sceneWrapper.AddGuiElement(button);
		this.promobarController = GameObject.Find("PromobarMoving").GetComponent<PromobarController>();
		this.promobarButtonImage = GameObject.Find("PromobarButtonImage").GetComponent<ForgeOnOffGuiImage>();
		// The button image starts switched off, matching a closed bar.
		this.promobarButtonImage.SwitchOff();
		// Hint interval in seconds. The countdown starts full, so the first hint plays five
		// seconds after init.
		this.promoHintTimeoutValue = 5f;
		this.promoHintTimeout = this.promoHintTimeoutValue;
		ForgeTwoStateButton promobarButton = GameObject.Find("PromobarButton").GetComponent<ForgeTwoStateButton>();
		promobarButton.releasedAction = new ForgeDelegateAction(this.OnPromobarPressed);
		this.sceneWrapper.AddGuiElement(promobarButton);
		promobarButton = GameObject.Find("PromobarFacebookButton").GetComponent<ForgeTwoStateButton>();
		promobarButton.releasedAction = new ForgeDelegateAction(this.OnPromobarFacebookPressed);
		this.sceneWrapper.AddGuiElement(promobarButton);
		promobarButton = GameObject.Find("PromobarTwitterButton").GetComponent<ForgeTwoStateButton>();
		promobarButton.releasedAction = new ForgeDelegateAction(this.OnPromobarTwitterPressed);
		this.sceneWrapper.AddGuiElement(promobarButton);
		promobarButton = GameObject.Find("PromobarYoutubeButton").GetComponent<ForgeTwoStateButton>();
		promobarButton.releasedAction = new ForgeDelegateAction(this.OnPromobarYoutubePressed);
		this.sceneWrapper.AddGuiElement(promobarButton);
		promobarButton = GameObject.Find("PromobarMoreGamesButton").GetComponent<ForgeTwoStateButton>();
		promobarButton.releasedAction = new ForgeDelegateAction(this.OnPromobarMoreGamesPressed);
		this.sceneWrapper.AddGuiElement(promobarButton);
	}

	public void OnPromobarPressed()
	{
		// Any running hint animation is stopped before the bar moves, and the button image is
		// switched to follow the new state.
		if (this.promobarController.IsOpen())
		{
			this.promobarController.animation.Stop();
			this.promobarController.Close();
			this.promobarButtonImage.SwitchOff();
		}
		else
		{
			this.promobarController.animation.Stop();
			this.promobarController.Open();
			this.promobarButtonImage.SwitchOn();
		}
	}

	/// <summary>
	/// Each of these handlers passes a fixed external address to the platform's URL opener, with no
	/// menu state change.
	/// </summary>
	public void OnPromobarFacebookPressed()
	{
		Application.OpenURL("http://www.facebook.com/examplestudio");
	}

	public void OnPromobarTwitterPressed()
	{
		Application.OpenURL("http://twitter.com/examplestudio");
	}

	public void OnPromobarYoutubePressed()
	{
		Application.OpenURL("http://www.youtube.com/examplestudio");
	}

	public void OnPromobarMoreGamesPressed()
	{
		Application.OpenURL("http://moregames.example/AdsBar/SmartPhone?appid=YOUR_APP_ID&pid=4");
	}

	public void OnGreeButtonPressed()
	{
	}

	public override void OnUpdate()
	{
		if (this.shouldInit)
		{
			// Started on the first update after init rather than in OnInit; the flag is cleared so
			// each loop starts once.
			GameObject.Find("MainMenuZiggy").GetComponent<ForgeAnimation2d>().PlayAnimation("fool_run_mainmenu", true);
			GameObject.Find("MainMenuBob").GetComponent<ForgeAnimation2d>().PlayAnimation("boss_run_mainmenu", true);
			GameObject.Find("MainMenuMax").GetComponent<ForgeAnimation2d>().PlayAnimation("athlete_run_mainmenu", true);
			GameObject.Find("MainMenuAnnie").GetComponent<ForgeAnimation2d>().PlayAnimation("annie_run_mainmenu", true);
			this.shouldInit = false;
		}
		// The countdown keeps running while the bar is open and resets only after a hint plays.
		// For example, open the bar 4 s after init and close it at 12 s: the timeout is then -7,
		// so the hint plays on the next frame and the timer returns to 5.
		this.promoHintTimeout -= Time.deltaTime;
		if (this.promoHintTimeout <= 0f && !this.promobarController.IsOpen())
		{
			this.promobarController.animation.Play();
			this.promoHintTimeout = this.promoHintTimeoutValue;
		}
		base.OnUpdate();
	}

	public override bool OnConsumeInput(AppFSM.InputEvent e)
	{
		// On the main menu, back quits instead of navigating; all other events go to the base
		// state.
		if (e is AppFSM.BackEvent)
		{
			Application.Quit();
			return true;
		}
		return base.OnConsumeInput(e);
	}
}
