/*
 * Packages adding one transition to a state group as an action, so it can run later whenever
 * PerformAction is called.
 */
using UnityEngine;

public class ForgeFsmTransitionAction : ForgeAction
{
	public AppFSM.StateGroup parent;
	public AppFSM.Transition transition;
	
	public ForgeFsmTransitionAction (AppFSM.StateGroup _parent, AppFSM.Transition _transition)
	{
		parent = _parent;
		transition = _transition;
	}
	
	public override void PerformAction()
	{
		parent.AddTransition(transition);
	}
}
