/*
 * Binds a state's entry, exit, init and input to its GuiSceneWrapper.
 */
using UnityEngine;

namespace AppFSM
{
public class GuiSceneState : State
{
	protected GuiSceneWrapper sceneWrapper;

	public GuiSceneState(string stateName, GuiSceneWrapper wrapper = null) : base(stateName)
	{
		sceneWrapper = wrapper;
	}

	public override void OnEntry()
	{
		base.OnEntry();
		
		// isReady stays false from entry until OnInit runs.
		isReady = false;
		sceneWrapper.OnEntry();
	}
	
	public override void OnExit()
	{
		base.OnExit();
		sceneWrapper.OnExit();
	}

	public override bool OnConsumeInput(InputEvent e)
	{
		sceneWrapper.OnConsumeInput(e);
		// always consume any input
		return true;
	}

	public override void OnInit()
	{
		isReady = true;
		sceneWrapper.OnInit();
	}
}

}
