/*
 * The base action's PerformAction does nothing, and the delegate variant runs its stored delegate
 * when performed.
 */
using UnityEngine;

public class ForgeAction
{
	
	public ForgeAction ()
	{
		
		
	}
	
	public virtual void PerformAction()
	{
		
	}
}

public class ForgeDelegateAction : ForgeAction
{
	public ForgeActionDelegate actionDelegate;
	
	public ForgeDelegateAction(ForgeActionDelegate d)
	{ 
		actionDelegate = d;
	}
	
	public override void PerformAction()
	{
		actionDelegate();
	}
}
