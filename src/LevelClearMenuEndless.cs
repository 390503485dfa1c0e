/*
 * Shows the endless-mode clear screen with score and distance, each with its best value. The
 * jingle plays at init, the fade-in starts on the first update, and both buttons animate in when
 * the fade ends. A new-record jingle plays about two seconds later if either record was beaten.
 * The continue button replays the level by queuing a MenuFSM-to-LevelFSM transition on the
 * grandparent, and the exit button goes to the continue prefix plus the current world.
 */
using System;
using UnityEngine;
using AppFSM;

public class LevelClearMenuEndless : GuiSceneState
{
	private Transition tContinue;
	private Transition tExit;
	
	private FadeOutManager fade;
	private bool checkFade;
	
	private float soundRecordTimer;
	
	private Animation continueButtonAnimation;
	private Animation exitButtonAnimation;
	private Animation exitButtonExchangeAnimation;
	
	private CCText bestText;
	private CCText currentText;
	private CCText bestText2;
	private CCText currentText2;
	private GameObject newRecordLabel;
	/// <summary>
	/// Unlike the other objects, both record labels are found by bare name, not by a path under the
	/// scene root.
	/// </summary>
	private GameObject newRecordLabel2;
	
	private string continueStatePrefix;
	
	private bool initScreen;
	
	public LevelClearMenuEndless (string stateName, string levelName,string continueStatePrefix) : 
		base (stateName, null)
	{
		this.sceneWrapper = new MenuSceneWrapper(levelName, "LevelClearRoot", this.OnInit);
		
		// The target is set in ToContinue from the prefix and the current world's name.
		this.tContinue = new Transition (this.name, null, TransitionType.TAILCALL);
		this.continueStatePrefix = continueStatePrefix;
		
		this.tExit = new Transition (this.name, "MainMenu", TransitionType.TAILCALL);
	}
	
	public override void OnEntry()
	{
		// The replace flag is used once and reset before base.OnEntry, as on the normal clear
		// screen.
		if (MenuFSM.replaceSceneOnNextLoad)
		{
			((MenuSceneWrapper)this.sceneWrapper).ReplaceOnNextLoad();
			MenuFSM.replaceSceneOnNextLoad = false;
		}
		base.OnEntry();
		
		// Only four libraries are loaded here; OnExit unloads the same four.
		ForgeAnimationManager.LoadLibrary("Common/Animations/annie");
		ForgeAnimationManager.LoadLibrary("Common/Animations/athlete");
		ForgeAnimationManager.LoadLibrary("Common/Animations/boss");
		ForgeAnimationManager.LoadLibrary("Common/Animations/fool");
	}
	
	public override void OnInit()
	{
		base.OnInit();
		
		AlohaFSM.advRevMob.ShowInterstitial();
		
		// Play level clear jingle
		AlohaFSM.audioHub.Play(ClipId.LEVEL_CLEAR_JINGLE, true, false, 1);
		
		string sceneRootPath = this.sceneWrapper.GetSceneRoot().name + "/";
		
		this.fade = GameObject.Find(sceneRootPath + "FadeIn").GetComponent<FadeOutManager>();
		sceneRootPath += "Background/";
		
		// Hide the Gree button
		GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/GreeButton").renderer.enabled = false;
		
		// Add new buttons to the scene
		this.bestText = GameObject.Find(sceneRootPath + "Bar/BestScorePosition/BestScore").GetComponent<CCText>();
		this.currentText = GameObject.Find(sceneRootPath + "Bar/CurrentScorePosition/CurrentScore").GetComponent<CCText>();
		this.bestText2 = GameObject.Find(sceneRootPath + "Bar/BestDistancePosition/BestDistance").GetComponent<CCText>();
		this.currentText2 = GameObject.Find(sceneRootPath + "Bar/CurrentDistancePosition/CurrentDistance").GetComponent<CCText>();
		
		this.newRecordLabel = GameObject.Find("NewRecord");
		this.newRecordLabel2 = GameObject.Find("NewRecord2");
		
		ForgeTwoStateButton continueButton = GameObject.Find(sceneRootPath + "GuiElement1/ContinueButton").GetComponent<ForgeTwoStateButton>();
		// The button named Continue replays the level and the one named Exit calls ToContinue; the
		// names do not match the actions.
		continueButton.releasedAction = new ForgeDelegateAction(this.PlayAgain);
		this.sceneWrapper.AddGuiElement(continueButton);
		
		this.continueButtonAnimation = continueButton.GetComponent<Animation>();
		
		ForgeTwoStateButton exitButton = GameObject.Find(sceneRootPath + "GuiElement2/ExitButton").GetComponent<ForgeTwoStateButton>();
		exitButton.releasedAction = new ForgeDelegateAction(this.ToContinue);
		this.sceneWrapper.AddGuiElement(exitButton);
		
		this.exitButtonAnimation = exitButton.GetComponent<Animation>();
		
		this.initScreen = true;
		
		AlohaFSM.musicHandler.ResetFadeTime();
	}

	private void ToContinue(){
		// Resume menu music
		LevelFSM.PlayLevelMusic(false);
			
		this.tContinue.to = this.continueStatePrefix + LevelFSM.currentWorld.name;
		this.parent.AddTransition(this.tContinue);	
	}
	
	/// <summary>
	/// The transition is queued on the parent's parent and leaves MenuFSM for LevelFSM, so it
	/// leaves the whole menu machine rather than moving between menu states.
	/// </summary>
	private void PlayAgain()
	{
		// Resume menu music
		LevelFSM.PlayLevelMusic(false);
		
		// Play the level again
		this.parent.GetParent().AddTransition(new Transition("MenuFSM", "LevelFSM", TransitionType.TAILCALL));
	}
	
	// Update is called once per frame
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if (this.initScreen)
		{
			this.fade.startFadeIn(true, 1f);
			this.checkFade = true;
			
			this.currentText.Text = Convert.ToString(LevelFSM.player.GetNumPoints());
			this.currentText2.Text = Convert.ToString(LevelFSM.currentDistance);
			
			// As with score, a new best shows the old value and moves the label to local y 0.
			if (LevelFSM.newBestScore)
			{
				this.bestText.Text = Convert.ToString(LevelFSM.oldBestScore);
				
				// Move new record label
				Vector3 pos = newRecordLabel.transform.localPosition;
				pos.y = 0;
				newRecordLabel.transform.localPosition = pos;
			}
			else
			{
				this.bestText.Text = LevelFSM.currentLevel.BestScore.ToString();
			}
			
			if (LevelFSM.newBestDistance)
			{
				this.bestText2.Text = Convert.ToString(LevelFSM.oldBestDistance);
				
				// Move new record label
				Vector3 pos = newRecordLabel2.transform.localPosition;
				pos.y = 0;
				newRecordLabel2.transform.localPosition = pos;
			}
			else
			{
				// The cast requires the current level to be an EndlessLevelState; any other type
				// makes it throw InvalidCastException.
				this.bestText2.Text = ((EndlessLevelState) LevelFSM.currentLevel).BestDistance.ToString();
			}
			
			this.initScreen = false;
			
			// The timer starts at 0 here but only advances once the fade has ended.
			soundRecordTimer = 0;
		}
		
		if (this.checkFade)
		{
			if (this.fade.hasFadeEnded())
			{
				Camera.mainCamera.GetComponent<AchievementNotifier>().Resume();
				this.checkFade = false;
				continueButtonAnimation.Play("LevelClearButtonEnter");
				exitButtonAnimation.Play("LevelClearButtonEnter");
			}
		}
		else
		{
			// -1 marks the check as done; after more than 2 s the jingle plays once if either
			// score or distance set a record.
			if (this.soundRecordTimer != -1)
			{
				this.soundRecordTimer += Time.deltaTime;
				
				if (this.soundRecordTimer > 2)
				{
					if (LevelFSM.newBestScore || LevelFSM.newBestDistance)
					{
						// Reproducir el sonido de new record
						AlohaFSM.audioHub.Play(ClipId.NEW_RECORD_JINGLE, true, false, 1);
					}
					
					this.soundRecordTimer = -1;
				}
			}
		}
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		AlohaFSM.audioHub.UnloadSounds();
		
		ForgeAnimationManager.UnloadLibrary("Common/Animations/annie");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/athlete");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/boss");
		ForgeAnimationManager.UnloadLibrary("Common/Animations/fool");
	}
	
	public override bool OnConsumeInput( InputEvent e )
	{
		if (e is BackEvent)
		{
			// Back goes straight to MainMenu without calling PlayLevelMusic, unlike both buttons.
			this.parent.AddTransition(this.tExit);
			return true;
		}
		return base.OnConsumeInput(e);
	}
}
