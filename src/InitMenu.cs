/*
 * Plays the logo movie at most once while showLogoAnimation is set, then tail-calls into the menu
 * named by startingMenu.
 */
using UnityEngine;

public class InitMenu : AppFSM.State
{
	public InitMenu(string name) : base(name)
	{
	}

	public override void OnEntry()
	{
		base.OnEntry();
		if (MenuFSM.showLogoAnimation)
		{
			Utils.PlayMovie("logo_animation.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
			MenuFSM.showLogoAnimation = false;
		}
		base.parent.AddTransition(new AppFSM.Transition(this.name, MenuFSM.startingMenu, AppFSM.TransitionType.TAILCALL));
		// The transition already holds the old value, so this reset only sends later entries to
		// MainMenu.
		MenuFSM.startingMenu = "MainMenu";
	}
}
