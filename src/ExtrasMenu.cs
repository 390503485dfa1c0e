/*
 * Runs the extras screen, where four buttons play unlockable movies, as a menu state. OnInit wires
 * the back button and the four movie buttons, and makes each locked one look and sound locked. A
 * press on an unlocked movie goes through PlayMovie, which stops the music and starts a phase
 * sequence in OnUpdate: FADE_IN plays the movie, FADE_OUT waits FADE_TIME and then restarts the
 * menu music, and the state returns to IDLE. OnEntry resets the phase each time the state is
 * entered, so a sequence left unfinished on exit does not resume.
 */
using UnityEngine;


public class ExtrasMenu : AnimatedMenuState
{
	AppFSM.Transition	tBack;
	
	/// <summary>
	/// Current step of the movie sequence; only IDLE accepts a new movie request.
	/// </summary>
	MoviesPhase phase;
	
	MovieLock movie1;
	MovieLock movie2;
	MovieLock movie3;
	MovieLock movie4;
	/// <summary>
	/// Name of the movie chosen in PlayMovie, read when the FADE_IN phase ends.
	/// </summary>
	string		movieName;
	float		fadeInTimer;
	float		fadeOutTimer;
	
	public ExtrasMenu(string name) : base(name, null)
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiExtras", "GuiExtrasRoot", this.OnInit);
		
		this.tBack = new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL );
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		phase = MoviesPhase.IDLE;
	}

	public override void OnInit()
	{
		base.OnInit();
		
		ForgeTwoStateButton button;
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_back/BackButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tBack );
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_b1/MovieButton1").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnMovie1ButtonPressed);
		
		movie1 = button.transform.GetComponentInChildren<MovieLock>();
		
		// The locked check runs once at init; a movie unlocked later is not restyled until OnInit
		// runs again.
		if(!AlohaFSM.gameState.GetMovie(movie1.movie).Unlocked)
		{
			// Using the normal texture as the pressed one removes the visual press feedback on a
			// locked button, and the sound is swapped for the locked effect.
			button.pressedTexture = button.normalTexture;
			button.onPressedSound = (AudioClip)Resources.Load("Common/Sounds/Effects/alh_s_locked");
		}
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_b2/MovieButton2").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnMovie2ButtonPressed);
		
		movie2 = button.transform.GetComponentInChildren<MovieLock>();
		
		if(!AlohaFSM.gameState.GetMovie(movie2.movie).Unlocked)
		{
			button.pressedTexture = button.normalTexture;
			button.onPressedSound = (AudioClip)Resources.Load("Common/Sounds/Effects/alh_s_locked");
		}
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_b3/MovieButton3").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnMovie3ButtonPressed);
		
		movie3 = button.transform.GetComponentInChildren<MovieLock>();
		
		if(!AlohaFSM.gameState.GetMovie(movie3.movie).Unlocked)
		{
			button.pressedTexture = button.normalTexture;
			button.onPressedSound = (AudioClip)Resources.Load("Common/Sounds/Effects/alh_s_locked");
		}
		
		this.sceneWrapper.AddGuiElement( button );
		
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_b4/MovieButton4").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnMovie4ButtonPressed);
		
		movie4 = button.transform.GetComponentInChildren<MovieLock>();
		
		if(!AlohaFSM.gameState.GetMovie(movie4.movie).Unlocked)
		{
			button.pressedTexture = button.normalTexture;
			button.onPressedSound = (AudioClip)Resources.Load("Common/Sounds/Effects/alh_s_locked");
		}
		
		this.sceneWrapper.AddGuiElement( button );
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		switch (phase) 
		{
		
		case MoviesPhase.FADE_IN:
			
			// PlayMovie sets this timer to 0, so the first update in FADE_IN drops it to or below
			// 0 and the movie starts on that frame; e.g. 0 minus a 0.016 s frame gives -0.016.
			fadeInTimer -= Time.deltaTime;
			
			if (fadeInTimer <= 0.0f) 
			{
				//Play movie here and after we start the Fade out to black behind the movie
				Utils.PlayMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
				
				fadeOutTimer = AppSettings.FADE_TIME;
				phase = MoviesPhase.FADE_OUT;
			}
			break;
			
		case MoviesPhase.FADE_OUT:
			
			// Counts down FADE_TIME seconds after the movie call before the menu music comes back.
			fadeOutTimer -= Time.deltaTime;
			
			if (fadeOutTimer <= 0.0f) 
			{
				// Restores the menu music that PlayMovie switched off.
				AlohaFSM.musicHandler.SetCurrentMusic("Common/Sounds/Musics/alh_m_menu");
				phase = MoviesPhase.IDLE;
			}
			break;
		}
	}
	
	void OnMovie1ButtonPressed()
	{
		// The unlock state is checked again at press time, not taken from the styling set in
		// OnInit.
		if(AlohaFSM.gameState.GetMovie(movie1.movie).Unlocked)
		{
			PlayMovie(movie1.movie);
		}
		else
		{
			// A locked movie only notifies its MovieLock; nothing is played.
			movie1.HasBeenClicked();
		}
	}
	
	void OnMovie2ButtonPressed()
	{
		if(AlohaFSM.gameState.GetMovie(movie2.movie).Unlocked)
		{
			PlayMovie(movie2.movie);
		}
		else
		{
			movie2.HasBeenClicked();
		}
	}
	
	void OnMovie3ButtonPressed()
	{
		if(AlohaFSM.gameState.GetMovie(movie3.movie).Unlocked)
		{
			PlayMovie(movie3.movie);
		}
		else
		{
			movie3.HasBeenClicked();
		}
	}
	
	void OnMovie4ButtonPressed()
	{
		if(AlohaFSM.gameState.GetMovie(movie4.movie).Unlocked)
		{
			PlayMovie(movie4.movie);
		}
		else
		{
			movie4.HasBeenClicked();
		}
	}
	
	void PlayMovie(string movieName)
	{
		// Presses during a running fade sequence are ignored, so a second movie cannot start over
		// the first.
		if(phase == MoviesPhase.IDLE)
		{
			this.movieName = movieName;

			fadeInTimer = 0.0f;

			//Stop music
			AlohaFSM.musicHandler.SetCurrentMusic(null);

			//Do fade IN to black
			phase = MoviesPhase.FADE_IN;	
		}
	}

	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		if ( e is AppFSM.BackEvent )
		{
			this.parent.AddTransition( this.tBack );
			return true;
		}
		
		return base.OnConsumeInput( e );
	}
	
	/// <summary>
	/// Enum order has no meaning; the phases are only compared for equality and switched on.
	/// </summary>
	private enum MoviesPhase
	{
		IDLE,
		FADE_OUT,
		FADE_IN,
	}
}
