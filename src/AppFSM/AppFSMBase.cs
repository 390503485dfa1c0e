/*
 * Runs a single root state group as a persistent Unity component: Start builds it, marks the
 * object to survive scene loads and publishes the component as the static appFSM. Subclasses add
 * states with AddState and call UpdateFSM each frame. In that call, transitions run first; an
 * empty stack then triggers OnFSMStop, and otherwise the frame's touches, the Escape key and the
 * mapped buttons become input events for the root group before it updates. Start must run before
 * AddState or UpdateFSM, because mainState is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AppFSM
{
public class AppFSMBase : MonoBehaviour 
{
	protected bool multiTouchEnabled;
	/// <summary>
	/// Maps Unity input button names to ButtonId values; empty after Start, and every entry is
	/// polled once per frame.
	/// </summary>
	protected Dictionary<string, ButtonId> axisMap;
	
	// ------------------------------------------------

	private StateGroup mainState;
	/// <summary>
	/// One BackEvent instance is reused for every Escape press.
	/// </summary>
	private BackEvent backEvent;

	// -------------------------------------------------

	public static AppFSMBase appFSM = null;

	protected void Start()
    {
        axisMap = new Dictionary<string, ButtonId>();
		
		multiTouchEnabled = true;
		
		DontDestroyOnLoad(this.transform.gameObject);
		
		mainState = new StateGroup("__AppFSM__");

		backEvent = new BackEvent();
		// GuiSceneWrapper starts its scene-loading coroutines on this instance.
		appFSM = this;
	}

	protected void AddState(State s)
	{
		if(mainState == null)
		{
			Utils.LogError("FSM not yet initialized! Call InitFSM() first!");
			return;
		}
		
		mainState.AddState(s);

		// Only the first added state enters the root group; later additions do not re-run OnEntry.
		if(mainState.GetStatesCount() == 1)
		{
			mainState.OnEntry();
		}
	}
	
	protected void UpdateFSM ()
	{
		// Transitions run before the emptiness check, so a group emptied this frame stops at once
		// instead of receiving input.
		mainState.DoTransitions();

		if(mainState.IsStackEmpty())
		{
			OnFSMStop();
		}
		else
		{
			DoInputDispatching();
			mainState.OnUpdate();
		}
	}
	
	protected virtual void OnFSMStop()
	{
	}

	private void DoInputDispatching()
	{
		if(multiTouchEnabled)
		{
			foreach (Touch touch in Input.touches)
			{
				TouchEvent t = new TouchEvent();
				t.touchCountThisFrame				= Input.touchCount;
				
				t.deltaPosition		= touch.deltaPosition;
				// Keeps deltaTime positive so any division by it stays finite.
				t.deltaTime			= Mathf.Max(touch.deltaTime, 0.00001f);
				t.fingerId 			= touch.fingerId;
				t.phase				= touch.phase;
				t.position			= touch.position;
				t.tapCount			= touch.tapCount;
				
				mainState.OnConsumeInput(t);
			}
		}
		else
		{
			// In single-touch mode nothing is dispatched while two or more fingers are down.
			if(Input.touchCount == 1)
			{
				Touch touch = Input.touches[0];
				
				TouchEvent t = new TouchEvent();
				t.touchCountThisFrame				= 1;
				
				t.deltaPosition		= touch.deltaPosition;
				t.deltaTime			= Mathf.Max(touch.deltaTime, 0.00001f);
				t.fingerId 			= touch.fingerId;
				t.phase				= touch.phase;
				t.position			= touch.position;
				t.tapCount			= touch.tapCount;
				
				mainState.OnConsumeInput(t);
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Escape) == true)
		{	
			mainState.OnConsumeInput(backEvent);
		}
		
		// Each axis yields at most one event per frame: Down wins on the press frame because
		// GetButton is also true then.
		foreach(var axis in axisMap) 
		{
			ButtonEvent b = new ButtonEvent();
			
			if(Input.GetButtonDown(axis.Key))
			{
				b.id = axis.Value;
				b.phase = ButtonPhase.Down;
				
				mainState.OnConsumeInput(b);
			}
			else if(Input.GetButton(axis.Key))
			{
				b.id = axis.Value;
				b.phase = ButtonPhase.Pressed;

				mainState.OnConsumeInput(b);
			}
			else if(Input.GetButtonUp(axis.Key))
			{
				b.id = axis.Value;
				b.phase = ButtonPhase.Up;
				
				mainState.OnConsumeInput(b);
			}
		}
	}
}

}
