/*
 * Runs the credits screen as a menu state. The constructor binds the credits scene and a
 * transition back to the options menu. OnInit wires the back button, and a back input event queues
 * the same transition.
 */
using UnityEngine;


public class CreditsMenu : AnimatedMenuState
{
	AppFSM.Transition	tBack;
	
	
	public CreditsMenu( string name ) : base( name, null )
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiCredits", "GuiCreditsRoot", this.OnInit);
		this.tBack = new AppFSM.Transition( name, "OptionsMenu", AppFSM.TransitionType.TAILCALL );
	}
	
	
	public override void OnInit()
	{
		base.OnInit();
		
		ForgeTwoStateButton button;
		// This back button sits one level deeper, under BackgroundBottom, than on the other menus.
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background/BackgroundBottom" + "/GuiElement_back/BackButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tBack );
		
		this.sceneWrapper.AddGuiElement( button );
	}
	
	
	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		if ( e is AppFSM.BackEvent )
		{
			this.parent.AddTransition( this.tBack );
			// Consumed here so the base class never sees the back event.
			return true;
		}
		
		return base.OnConsumeInput( e );
	}
}
