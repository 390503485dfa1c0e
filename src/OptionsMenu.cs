/*
 * Runs the options screen as a menu state: music and sound-effect volume sliders, and buttons to
 * how-to-play, credits, achievements and back to the main menu. OnInit finds and wires the scene's
 * controls and sets initSliders, so the first OnUpdate afterwards moves both sliders to the saved
 * volumes. Moving a slider converts its percentage to a 0-to-1 volume, applies it at once and
 * stores it in the game state. Pressing the sound-effect slider plays its own audio and releasing
 * it stops that audio.
 */
using UnityEngine;


//	OPTIONS STATE //

public class OptionsMenu : AnimatedMenuState
{
	AppFSM.Transition	tBack;
	AppFSM.Transition	tCredits;
	AppFSM.Transition	tHowtoplay;
	AppFSM.Transition	tAchievements;
	
	ForgeSliderButton	musicSliderButton;
	ForgeSliderButton	sfxSliderButton;
	/// <summary>
	/// Set in OnInit and cleared after the first OnUpdate, so the sliders are positioned from saved
	/// values once per init rather than every frame.
	/// </summary>
	bool				initSliders;
	
	
	public OptionsMenu(string name) : base(name, null)
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiOptions", "GuiOptionsRoot", this.OnInit);
	
		this.tBack = new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL );
		this.tCredits = new AppFSM.Transition( name, "CreditsMenu", AppFSM.TransitionType.TAILCALL );
		this.tHowtoplay = new AppFSM.Transition( name, "HowToPlay1", AppFSM.TransitionType.TAILCALL );
		this.tAchievements = new AppFSM.Transition( name, "AchievementsMenu", AppFSM.TransitionType.TAILCALL );
	}
	
	
	public override void OnInit()
	{
		base.OnInit();

		this.initSliders = true;
		
		ForgeTwoStateButton button;
		
		GameObject gameObject = GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_music/MusicSlider/SliderStart/MusicSliderButton" );
		musicSliderButton = gameObject.GetComponent<ForgeSliderButton>();
		musicSliderButton.movedAction = new ForgeDelegateAction( this.OnMusicSliderMoved );
		
		this.sceneWrapper.AddGuiElement( this.musicSliderButton );
		
		gameObject = GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_Sfx/SfxSlider/SliderStart/SfxSliderButton" );
		
		sfxSliderButton = gameObject.GetComponent<ForgeSliderButton>();
		sfxSliderButton.movedAction = new ForgeDelegateAction( this.OnSfxSliderMoved );
		// Press and release are wired only on the sound-effect slider, to drive its sample sound
		// while it is held.
		sfxSliderButton.pressedAction = new ForgeDelegateAction( this.OnSfxSliderPressed );
		sfxSliderButton.releasedAction = new ForgeDelegateAction( this.OnSfxSliderReleased );
		
		this.sceneWrapper.AddGuiElement( this.sfxSliderButton );
		
		ForgeTwoStateButton howtoplayButton = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_howtplay/HowtoplayButton").GetComponent<ForgeTwoStateButton>();
		
		// How-to-play uses a delegate rather than a direct transition action, because a flag has
		// to be set before the transition is queued.
		howtoplayButton.releasedAction = new ForgeDelegateAction( this.OnHowToPlayPressed );
		
		this.sceneWrapper.AddGuiElement( howtoplayButton );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_credits/CreditsButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tCredits );
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_achievements/AchievementsButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tAchievements );
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_back/BackButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tBack );
		
		this.sceneWrapper.AddGuiElement( button );
	}
	
	
	public void OnMusicSliderMoved()
	{
		// Slider percentage is scaled to a volume fraction; e.g. a percentage of 75 gives 0.75.
		float vol = this.musicSliderButton.percentage * 0.01f;
		// Applied to the music handler at once and also saved in the game state, so the level is
		// both heard now and restored later.
		AlohaFSM.musicHandler.SetMasterVolume( vol );
		AlohaFSM.gameState.volume.SetMusicVolume( vol );
	}
	
	
	public void OnSfxSliderMoved()
	{
		float vol = this.sfxSliderButton.percentage * 0.01f;
		// AudioListener.volume is Unity's global output level, so this scales all sound heard
		// through the listener, not only effects.
		AudioListener.volume = vol;
		AlohaFSM.gameState.volume.SetSfxVolume( vol );
	}


	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if ( this.initSliders == true )
		{
			// Reverse of the slider handlers: a saved volume of 0.6 becomes a percentage of 60,
			// and the slider knob is moved to match.
			this.musicSliderButton.percentage = AlohaFSM.gameState.volume.GetMusicVolume() * 100;
			this.musicSliderButton.SetPositionToPercentage( this.musicSliderButton.percentage );
			
			this.sfxSliderButton.percentage = AlohaFSM.gameState.volume.GetSfxVolume() * 100;
			this.sfxSliderButton.SetPositionToPercentage( this.sfxSliderButton.percentage );
			
			this.initSliders = false;
		}
	}
	
	
	public void OnSfxSliderPressed()
	{
		// Plays the AudioSource on the slider's own object, letting the player hear the effect
		// level while dragging.
		this.sfxSliderButton.audio.Play();
	}
	
	
	public void OnSfxSliderReleased()
	{
		this.sfxSliderButton.audio.Stop();
	}
	
	
	void OnHowToPlayPressed()
	{
		// The flag is set before the transition is queued, so it is already in place when the
		// how-to-play state is reached.
		MenuFSM.SetHowToPlayFromOptions();
		this.parent.AddTransition( this.tHowtoplay );
	}
	
	
	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		if ( e is AppFSM.BackEvent )
		{
			this.parent.AddTransition( this.tBack );
			// Returning true stops the back event from reaching the base class handler.
			return true;
		}

		return base.OnConsumeInput( e );
	}
}
