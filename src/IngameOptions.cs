/*
 * Runs the in-game options screen with music and sound-effect sliders and a back button that
 * tail-calls the pause state. The slider positions are loaded from the saved volumes on the first
 * OnUpdate after OnInit. Each slider move converts its 0–100 percentage to 0–1, stores it and
 * applies it at once.
 */
using UnityEngine;

public class IngameOptions : AppFSM.GuiSceneState {
	
	AppFSM.Transition toPause;

	ForgeSliderButton musicSliderButton;
	ForgeSliderButton sfxSliderButton;

	/// <summary>
	/// OnInit sets this so that OnUpdate positions the sliders once, after they have been found.
	/// </summary>
	bool initSliders = true;

	public IngameOptions(string name) : base(name)
	{
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiOption", "InGameGuiOptionRoot", OnInit);
		toPause = new AppFSM.Transition(name, "LevelPaused", AppFSM.TransitionType.TAILCALL);

		musicSliderButton = null;
		sfxSliderButton = null;
	}

	public override void OnInit()
	{
		base.OnInit();

		initSliders = true;

		musicSliderButton = GameObject.Find("MusicSlider").GetComponent<ForgeSliderButton>();
		musicSliderButton.movedAction = new ForgeDelegateAction(OnMusicSliderMoved);
		sceneWrapper.AddGuiElement(musicSliderButton);

		sfxSliderButton = GameObject.Find("SfxSlider").GetComponent<ForgeSliderButton>();
		sfxSliderButton.movedAction = new ForgeDelegateAction(OnSfxSliderMoved);
		sfxSliderButton.pressedAction = new ForgeDelegateAction(OnSfxSliderPressed);
		sfxSliderButton.releasedAction = new ForgeDelegateAction(OnSfxSliderReleased);
		sceneWrapper.AddGuiElement(sfxSliderButton);

		ForgeTwoStateButton backButton = GameObject.Find("BackButton").GetComponent<ForgeTwoStateButton>();
		backButton.releasedAction = new ForgeDelegateAction(OnBackButtonPressed);
		sceneWrapper.AddGuiElement(backButton);
	}

	public void OnMusicSliderMoved()
	{
		// For example, a percentage of 75 becomes 0.75 and is both saved and applied as the music
		// master volume.
		float music = musicSliderButton.percentage * 0.01f;

		AlohaFSM.gameState.volume.SetMusicVolume(music);
		AlohaFSM.musicHandler.SetMasterVolume(music);
	}

	public void OnSfxSliderMoved()
	{
		float sfx = sfxSliderButton.percentage * 0.01f;
		
		AlohaFSM.gameState.volume.SetSfxVolume(sfx);
		
		// AudioListener.volume is the global listener volume, so this scales all audio, music
		// included.
		AudioListener.volume = sfx;
	}

	public void OnBackButtonPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		parent.AddTransition(toPause);
	}

	public override void OnUpdate()
	{
		if(initSliders)
		{
			// Saved volumes run from 0 to 1 and are scaled by 100 into slider percentages before
			// positioning.
			musicSliderButton.percentage = AlohaFSM.gameState.volume.GetMusicVolume() * 100.0f;
			musicSliderButton.SetPositionToPercentage(musicSliderButton.percentage);

			sfxSliderButton.percentage = AlohaFSM.gameState.volume.GetSfxVolume() * 100.0f;
			sfxSliderButton.SetPositionToPercentage(sfxSliderButton.percentage);

			initSliders = false;
		}


	}

	public void OnSfxSliderPressed()
	{
		// Plays the slider's own audio source while it is dragged, so the new effect volume can be
		// heard.
		sfxSliderButton.audio.Play();
	}
	
	public void OnSfxSliderReleased()
	{
		sfxSliderButton.audio.Stop();
	}
}
