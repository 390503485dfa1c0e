/*
 * Runs one page of a three-page how-to-play sequence in one of two modes chosen by isFromOptions.
 * The scene's init callback only raises a flag; the next OnUpdate does the scene setup and only
 * then lets OnConsumeInput act. In button mode it wires the prev, next and back buttons to their
 * transitions. In arrow mode it starts a looping arrow animation, and a touch that begins anywhere
 * advances through tNext, either inside the parent group or, with exitGroupOnNext set, on the
 * group above it.
 */
using UnityEngine;

public class HowToPlay : AnimatedMenuState
{
	private AppFSM.Transition tPrev;

	private AppFSM.Transition tNext;

	private AppFSM.Transition tBack;

	private bool isFromOptions;

	private bool exitGroupOnNext;

	private bool initScene;

	/// <summary>
	/// Stays false from entry until the deferred setup has run, so no touch or back press can fire
	/// before the buttons are wired.
	/// </summary>
	private bool canConsumeInput;

	public HowToPlay(string name, string sceneName, AppFSM.Transition prev, AppFSM.Transition next, AppFSM.Transition back, int index) : base(name, null)
	{
		this.sceneWrapper = new MenuSceneWrapper(sceneName, "HowToPlayRoot" + index, this.OnInit);
		this.tPrev = prev;
		this.tNext = next;
		this.tBack = back;
		// Pages start in button mode, with next staying inside the group; MenuFSM's SetHowToPlay
		// methods switch all three pages at once.
		this.isFromOptions = true;
		this.exitGroupOnNext = false;
	}

	public override void OnEntry()
	{
		base.OnEntry();
		this.canConsumeInput = false;
		ForgeAnimationManager.LoadLibrary("Common/Animations/how_to_play_arrow");
	}

	public override void OnExit()
	{
		base.OnExit();
		MenuFSM.animateHowToPlayBackButton = false;
		this.canConsumeInput = false;
		ForgeAnimationManager.UnloadLibrary("Common/Animations/how_to_play_arrow");
	}

	public override void OnInit()
	{
		base.OnInit();
		this.initScene = true;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		// Setup runs here on the first update after OnInit. The flag is cleared first, so setup
		// runs once per init.
		if (this.initScene)
		{
			this.initScene = false;
			string path = this.sceneWrapper.GetSceneRoot().name + "/Background";
			if (this.isFromOptions)
			{
				ForgeTwoStateButton prevButton = GameObject.Find(path + "/PrevButton").GetComponent<ForgeTwoStateButton>();
				prevButton.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tPrev);
				this.sceneWrapper.AddGuiElement(prevButton);
				prevButton.renderer.enabled = true;
				ForgeTwoStateButton nextButton = GameObject.Find(path + "/NextButton").GetComponent<ForgeTwoStateButton>();
				nextButton.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tNext);
				this.sceneWrapper.AddGuiElement(nextButton);
				nextButton.renderer.enabled = true;
				ForgeTwoStateButton backButton = GameObject.Find(path + "/BackButton").GetComponent<ForgeTwoStateButton>();
				backButton.releasedAction = new ForgeFsmTransitionAction(this.parent, this.tBack);
				this.sceneWrapper.AddGuiElement(backButton);
				backButton.renderer.enabled = true;
			}
			else
			{
				GameObject arrow = GameObject.Find(path + "/ArrowAnimation");
				arrow.renderer.enabled = true;
				arrow.GetComponent<ForgeAnimation2d>().PlayAnimation("how_to_play_arrow", true);
			}
			this.canConsumeInput = true;
		}
	}

	public override bool OnConsumeInput(AppFSM.InputEvent e)
	{
		if (!this.canConsumeInput)
		{
			return false;
		}
		// Back is handled before the mode check, so tBack works in arrow mode as well as button
		// mode.
		if (e is AppFSM.BackEvent)
		{
			base.parent.AddTransition(this.tBack);
			return true;
		}
		if (this.isFromOptions)
		{
			return base.OnConsumeInput(e);
		}
		if (e is AppFSM.TouchEvent)
		{
			AppFSM.TouchEvent touchEvent = e as AppFSM.TouchEvent;
			// Only the start of a touch advances; later phases of the same touch fall through to
			// false.
			if (touchEvent.phase == TouchPhase.Began)
			{
				if (!this.exitGroupOnNext)
				{
					base.parent.AddTransition(this.tNext);
				}
				else
				{
					// Adds the transition to the group's own parent, which is how page three
					// leaves the menu group in world-map mode.
					base.parent.GetParent().AddTransition(this.tNext);
				}
				return true;
			}
		}
		return false;
	}

	public void SetNext(string from, string to)
	{
		// Changes the stored transition in place, so page three's next target changes without
		// rebuilding the page.
		this.tNext.from = from;
		this.tNext.to = to;
	}

	public void SetExitGroupOnNext(bool exitGroupOnNext)
	{
		this.exitGroupOnNext = exitGroupOnNext;
	}

	public void SetIsFromOptions(bool isFromOptions)
	{
		this.isFromOptions = isFromOptions;
	}
}
