/*
 * Sets up and runs the achievements screen as a state in the app's menu state machine. The
 * constructor ties the screen to its scene and defines the back transition to the options menu.
 * OnInit runs through the scene wrapper once the scene is available: it wires the back button,
 * hides one scene object, caches the three info text fields and hooks up every achievement button
 * found. OnConsumeInput handles a back event the same way the back button does.
 */
using UnityEngine;


public class AchievementsMenu : AnimatedMenuState
{
	/// <summary>
	/// Queued on the parent state machine by both the back button and a back input event.
	/// </summary>
	AppFSM.Transition	tBack;
	
	public ForgeTextBase		nameText;
	public ForgeTextBase		descText;
	public ForgeTextBase		noteText;
	public AchievementButton	selectedButton;
	
	
	public AchievementsMenu( string name ) : base( name, null )
	{
		this.sceneWrapper = new MenuSceneWrapper("GuiAchievements", "GuiAchievementsRoot", this.OnInit);
		
		this.tBack = new AppFSM.Transition( name, "OptionsMenu", AppFSM.TransitionType.TAILCALL );
	}
	
	
	public override void OnInit()
	{
		base.OnInit();
		
		ForgeTwoStateButton button;
		
		// The path is built from the scene root's name, so these lookups depend on the scene's
		// object hierarchy keeping these exact names.
		button = GameObject.Find(this.sceneWrapper.GetSceneRoot().name + "/Background" + "/GuiElement_back/BackButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction( this.parent, this.tBack );
		
		this.sceneWrapper.AddGuiElement( button );
		
		// Only the renderer is switched off, so the object stays in the scene but is not drawn.
		GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/GreeButton" ).renderer.enabled = false;
		
		this.nameText = GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/Background" + "/AchievementInfoRoot/AchievementName" ).GetComponent<ForgeTextBase>();
		this.descText = GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/Background" + "/AchievementInfoRoot/AchievementDesc" ).GetComponent<ForgeTextBase>();
		this.noteText = GameObject.Find( this.sceneWrapper.GetSceneRoot().name + "/Background" + "/AchievementInfoRoot/AchievementNote" ).GetComponent<ForgeTextBase>();

		// Cleared on every init so a button picked on an earlier visit is not carried over.
		this.selectedButton = null;
		
		// FindObjectsOfType returns all active AchievementButton components in the loaded scenes,
		// so every such button gets the wiring below.
		AchievementButton[] buttons = (AchievementButton[])GameObject.FindObjectsOfType(typeof(AchievementButton));
		
		foreach ( AchievementButton ab in buttons )
		{
			// Each button gets a reference back to this menu before its press action is set, so
			// OnPressed can reach the menu's fields.
			ab.SetMenuRef( this );
			ForgeTwoStateButton bt = ab.GetComponent<ForgeTwoStateButton>();
			bt.pressedAction = new ForgeDelegateAction( ab.OnPressed );
			
			this.sceneWrapper.AddGuiElement( bt );
		}
		
		// Only the note text is filled in here; the name and description fields are left as they
		// are.
		this.noteText.textString = ForgeTextManager.GetText( AppSettings.TEXT_ID_ACHIEVEMENT_NOTE );
	}
	
	
	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		if ( e is AppFSM.BackEvent )
		{
			this.parent.AddTransition( this.tBack );
			// Returning true marks the back event as consumed, so the base class does not handle
			// it too.
			return true;
		}
		
		return base.OnConsumeInput( e );
	}
}
