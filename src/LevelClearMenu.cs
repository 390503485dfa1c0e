/*
 * Runs the level-clear screen. When the scene is initialised it wires up the continue, exit and
 * exchange-exit buttons. On the first update after that it fills in the scores, star icons and
 * unlock labels and starts a fade-in. When the fade ends it brings in either the continue and exit
 * buttons or, after "Antarctic_05" with world 1 unpurchased, a shop button instead. A new-record
 * jingle follows about two seconds later when a best score was set. Continuing or exiting reads
 * and clears the LevelFSM unlock flags and then queues a transition on the parent state machine.
 */
using System;
using UnityEngine;
using AppFSM;

public class LevelClearMenu : GuiSceneState
{
	private Transition tContinue;
	private Transition tExit;
	private Transition tShop;
	
	private FadeOutManager fade;
	/// <summary>
	/// True from the first update until the fade-in is seen to end; while it is true, OnUpdate
	/// skips the record timer and the new-world label logic.
	/// </summary>
	private bool checkFade;
	
	/// <summary>
	/// Seconds counted after the fade ends; -1 marks the new-record check as done so the jingle can
	/// play at most once per visit.
	/// </summary>
	private float soundRecordTimer;
	
	private Animation continueButtonAnimation;
	private Animation exitButtonAnimation;
	private Animation exitButtonExchangeAnimation;
	
	private CCText bestText;
	private CCText currentText;
	private GameObject newRecordLabel;
	private GameObject newWorldLabel;
	private GameObject endlessLabel;
	private GameObject bonusLabel;
	
	private Renderer star1Renderer;
	private Renderer star2Renderer;
	private Renderer star3Renderer;
	
	private ForgeOnOffGuiImage star1OnOff;
	private ForgeOnOffGuiImage star2OnOff;
	private ForgeOnOffGuiImage star3OnOff;
	
	/// <summary>
	/// Prepended to a world name to form the continue target, so prefix P and world W give the
	/// state name PW.
	/// </summary>
	private string continueStatePrefix;
	
	/// <summary>
	/// Set by OnInit so that the next OnUpdate runs the one-time screen setup, which then clears
	/// it.
	/// </summary>
	private bool initScreen;
	/// <summary>
	/// True when the shop button replaced continue and exit; while it is set, the new-world label
	/// is never moved.
	/// </summary>
	private bool showingPopup;
	
	public LevelClearMenu (string stateName, string levelName,string continueStatePrefix) : 
		base (stateName, null)
	{
		// The wrapper is handed OnInit, which holds every scene lookup below, so those lookups
		// depend on the wrapper's scene being in place.
		this.sceneWrapper = new MenuSceneWrapper(levelName, "LevelClearRoot", this.OnInit);
		
		// The target starts as null and is filled in by ToContinue just before the transition is
		// queued.
		this.tContinue = new Transition (this.name, null, TransitionType.TAILCALL);
		this.continueStatePrefix = continueStatePrefix;
		
		this.tShop = new Transition (this.name, "ShopMenu", TransitionType.TAILCALL);
		this.tExit = new Transition (this.name, "MainMenu", TransitionType.TAILCALL);
	}
	
	public override void OnEntry()
	{
		// The flag is used once: it is applied to the wrapper before base.OnEntry runs and then
		// reset, so later entries load the scene the normal way.
		if (MenuFSM.replaceSceneOnNextLoad)
		{
			((MenuSceneWrapper)this.sceneWrapper).ReplaceOnNextLoad();
			MenuFSM.replaceSceneOnNextLoad = false;
		}
		base.OnEntry();
		
		// OnExit unloads these same six libraries, so the two lists must be kept in step.
		ForgeAnimationManager.LoadLibrary("Common/Animations/annie");
		ForgeAnimationManager.LoadLibrary("Common/Animations/athlete");
		ForgeAnimationManager.LoadLibrary("Common/Animations/boss");
		ForgeAnimationManager.LoadLibrary("Common/Animations/fool");
		
		ForgeAnimationManager.LoadLibrary("Common/Animations/clear_1");
		ForgeAnimationManager.LoadLibrary("Common/Animations/clear_2");
	}
	
	public override void OnInit()
	{
		base.OnInit();
		
		AlohaFSM.advRevMob.ShowInterstitial();
		
		// Paths are built from the scene root's name; after the fade object the prefix gains
		// "Background/", so every later lookup except the Gree button is under Background.
		string sceneRootPath = this.sceneWrapper.GetSceneRoot().name + "/";
		
		this.fade = GameObject.Find(sceneRootPath + "FadeIn").GetComponent<FadeOutManager>();
		sceneRootPath += "Background/";
		
		// Star2 is itself the middle star and also the parent of Star1, Star3 and the Endless and
		// Bonus labels.
		GameObject star1 = GameObject.Find(sceneRootPath + "Star2/Star1");
		GameObject star2 = GameObject.Find(sceneRootPath + "Star2");
		GameObject star3 = GameObject.Find(sceneRootPath + "Star2/Star3");
		
		this.star1OnOff = star1.GetComponent<ForgeOnOffGuiImage>();
		this.star2OnOff = star2.GetComponent<ForgeOnOffGuiImage>();
		this.star3OnOff = star3.GetComponent<ForgeOnOffGuiImage>();
		
		this.star1Renderer = star1.GetComponent<Renderer>();
		this.star2Renderer = star2.GetComponent<Renderer>();
		this.star3Renderer = star3.GetComponent<Renderer>();
		
		// Hide the Gree button
		GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/GreeButton").renderer.enabled = false;
		
		// Add new buttons to the scene
		this.bestText = GameObject.Find(sceneRootPath + "Bar/BestScorePosition/BestScore").GetComponent<CCText>();
		this.currentText = GameObject.Find(sceneRootPath + "Bar/CurrentScorePosition/CurrentScore").GetComponent<CCText>();
		
		this.newRecordLabel = GameObject.Find(sceneRootPath + "Bar/CurrentScorePosition/NewRecord");
		this.newWorldLabel = GameObject.Find(sceneRootPath + "GuiElement1/ContinueButton/NewWorld");
		
		this.endlessLabel = GameObject.Find(sceneRootPath + "Star2/Endless");
		this.bonusLabel = GameObject.Find(sceneRootPath + "Star2/Bonus");
		
		// Each button gets its action, is registered with the wrapper, and keeps its Animation so
		// OnUpdate can play the entry animation once the fade ends.
		ForgeTwoStateButton continueButton = GameObject.Find(sceneRootPath + "GuiElement1/ContinueButton").GetComponent<ForgeTwoStateButton>();
		continueButton.releasedAction = new ForgeDelegateAction(this.ToContinue);
		this.sceneWrapper.AddGuiElement(continueButton);
		
		this.continueButtonAnimation = continueButton.GetComponent<Animation>();
		
		ForgeTwoStateButton exitButton = GameObject.Find(sceneRootPath + "GuiElement2/ExitButton").GetComponent<ForgeTwoStateButton>();
		exitButton.releasedAction = new ForgeDelegateAction(this.ToExit);
		this.sceneWrapper.AddGuiElement(exitButton);
		
		this.exitButtonAnimation = exitButton.GetComponent<Animation>();
		
		ForgeTwoStateButton exitButtonExchange = GameObject.Find(sceneRootPath + "GuiElement3/ExitButtonExchange").GetComponent<ForgeTwoStateButton>();
		// This button queues tExit directly, so unlike ToExit it neither clears the unlock flags
		// nor changes the music.
		exitButtonExchange.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tExit);
		this.sceneWrapper.AddGuiElement(exitButtonExchange);
		
		this.exitButtonExchangeAnimation = exitButtonExchange.GetComponent<Animation>();
		
		this.initScreen = true;
		this.showingPopup = false;
		
		AlohaFSM.musicHandler.ResetFadeTime();
	}
	
	public void OnGreeButtonPressed()
	{
	}

	/// <summary>
	/// Picks the continue target from the LevelFSM flags. If endless is unlocked, it stays in the
	/// current world, selects the endless level and clears both unlock flags. If no next world is
	/// unlocked, it stays put without changing the level. Otherwise it moves to the new world and
	/// its levels[0]: with next world W, the target becomes prefix+W.
	/// </summary>
	private void ToContinue()
	{
		if(LevelFSM.unlockedEndlessLevel){
			this.tContinue.to = this.continueStatePrefix + LevelFSM.currentWorld.name;
			LevelFSM.currentLevel = LevelFSM.currentWorld.endless;
			
			LevelFSM.unlockedEndlessLevel = false;
			LevelFSM.unlockedNextWorld = null;
		}
		else if (LevelFSM.unlockedNextWorld == null)
		{
			this.tContinue.to = this.continueStatePrefix + LevelFSM.currentWorld.name;
		}
		else
		{
			this.tContinue.to = this.continueStatePrefix + LevelFSM.unlockedNextWorld;
			
			// currentWorld must be replaced before levels[0] is read, so the first level comes
			// from the newly unlocked world.
			LevelFSM.currentWorld = AlohaFSM.gameState.GetWorld(LevelFSM.unlockedNextWorld);
			LevelFSM.currentLevel = LevelFSM.currentWorld.levels[0];
			
			LevelFSM.unlockedNextWorld = null;
		}
		
		this.parent.AddTransition(this.tContinue);
	}
	
	private void ToExit()
	{
		// All four unlock flags are cleared here so that ToContinue and this screen's setup cannot
		// read stale values on a later visit.
		LevelFSM.unlockedNextLevel = null;
		LevelFSM.unlockedNextWorld = null;
		LevelFSM.unlockedEndlessLevel = false;
		LevelFSM.unlockedBonusLevel = false;
		
		// Resume menu music
		LevelFSM.PlayLevelMusic(false);
		
		this.parent.AddTransition(this.tExit);
	}
	
	// Update is called once per frame
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if (this.initScreen)
		{
			// Starting the fade and raising checkFade together makes the block below poll for the
			// fade's end from this same frame.
			this.fade.startFadeIn(true, 1f);
			this.checkFade = true;
			
			this.currentText.Text = Convert.ToString(LevelFSM.player.GetNumPoints());
			AlohaFSM.audioHub.Play(ClipId.LEVEL_CLEAR_JINGLE, true, false, 1);
			this.soundRecordTimer = 0f;
			
			// On a new best, the best field shows the previous best and the NewRecord label is
			// moved to local y 0; otherwise the field shows the level's stored BestScore.
			if (LevelFSM.newBestScore)
			{
				this.bestText.Text = Convert.ToString(LevelFSM.oldBestScore);
				
				Vector3 pos = newRecordLabel.transform.localPosition;
				pos.y = 0;
				newRecordLabel.transform.localPosition = pos;
			}
			else
			{
				this.bestText.Text = LevelFSM.currentLevel.BestScore.ToString();
			}
			
			// Stars appear only for LevelState levels: all three renderers are enabled, then index
			// 0 lights Star1, 1 lights Star2 and 2 lights Star3 when each was found.
			if (LevelFSM.currentLevel is LevelState)
			{
				LevelState clearedLevel = (LevelState)LevelFSM.currentLevel;
				
				// activate mesh renderers
				star1Renderer.enabled = true;
				star2Renderer.enabled = true;
				star3Renderer.enabled = true;
			
				// enable stars value found
				if (clearedLevel.IsStarFound(0))
				{
					star1OnOff.SwitchOn();
				}
				
				if (clearedLevel.IsStarFound(1))
				{
					star2OnOff.SwitchOn();
				}
				if (clearedLevel.IsStarFound(2))
				{
					star3OnOff.SwitchOn();
				}
			}
			
			// The Endless label is moved to local y -1 and the Bonus label to y 0, each only when
			// its unlock flag is set.
			if (LevelFSM.unlockedEndlessLevel)
			{
				Vector3 pos = endlessLabel.transform.localPosition;
				pos.y = -1;
				endlessLabel.transform.localPosition = pos;
			}
			
			if (LevelFSM.unlockedBonusLevel)
			{
				Vector3 pos = bonusLabel.transform.localPosition;
				pos.y = 0;
				bonusLabel.transform.localPosition = pos;
			}
			
			this.initScreen = false;
		}
		
		if (this.checkFade)
		{
			if (this.fade.hasFadeEnded())
			{
				this.checkFade = false;
				// The achievement notifier is resumed only once the fade has finished.
				Camera.mainCamera.GetComponent<AchievementNotifier>().Resume();
				
				// The shop button is found by a path outside the scene root and registered only
				// now, so it cannot react before the fade ends.
				if (LevelFSM.currentLevel.name == "Antarctic_05" && !AlohaFSM.gameState.worlds[1].Purchased)
				{
					ForgeTwoStateButton shopButton = GameObject.Find("GuiElement4/ShopButton").GetComponent<ForgeTwoStateButton>();
					shopButton.releasedAction = new ForgeDelegateAction(this.OnShopPressed);
					this.sceneWrapper.AddGuiElement(shopButton);
					
					shopButton.animation.Play("LevelClearButtonEnter");
					
					this.showingPopup = true;
				}
				else
				{
					continueButtonAnimation.Play("LevelClearButtonEnter");
					exitButtonAnimation.Play("LevelClearButtonEnter");
				}
			}
		}
		else
		{
			// This branch starts on the frame after the fade end is detected. Once the timer
			// passes 2 s it is set to -1 and the jingle plays on a new best; with 0.5 s frames it
			// fires on the fifth frame (2.5 s).
			if (this.soundRecordTimer != -1f)
			{
				this.soundRecordTimer += Time.deltaTime;
				if (this.soundRecordTimer > 2f)
				{
					this.soundRecordTimer = -1f;
					if (LevelFSM.newBestScore)
					{
						AlohaFSM.audioHub.Play(ClipId.NEW_RECORD_JINGLE, true, false, 1);
					}
				}
			}
			
			// Once the continue button's entry animation has stopped and a next world is unlocked,
			// the new-world label is set to y 1.7; this repeats every frame after that.
			if (!this.showingPopup)
			{
				if (!this.continueButtonAnimation.IsPlaying("LevelClearButtonEnter")
					&& LevelFSM.unlockedNextWorld != null)
				{
					Vector3 pos = this.newWorldLabel.transform.localPosition;
					pos.y = 1.7f;
					this.newWorldLabel.transform.localPosition = pos;
				}
			}
		}
	}
	
	public void OnShopPressed()
	{
		Utils.PlayMovie ("teaser.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		
		// The shop's return target and the initial world selection are set before the transition,
		// so the shop menu can read them.
		MenuFSM.returnFromShopMenu = "WorldSelectorMenu";
		MenuFSM.initialWorldSelectionTarget = 1;
		
		this.parent.AddTransition(this.tShop);
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		// Sounds are unloaded, then the libraries loaded in OnEntry are released.
		AlohaFSM.audioHub.UnloadSounds();
		
		ForgeAnimationManager.UnloadLibrary("Common/Animations/annie");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/athlete");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/boss");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/fool");
		
		ForgeAnimationManager.UnloadLibrary("Common/Animations/clear_1");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/clear_2");
	}
	
	public override bool OnConsumeInput( InputEvent e )
	{
		if (e is BackEvent)
		{
			// Back behaves like the exit button, including clearing the flags, and consumes the
			// event; any other event goes to the base class.
			this.ToExit();
			return true;
		}
		return base.OnConsumeInput(e);
	}
}
