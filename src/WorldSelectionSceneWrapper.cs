/*
 * Limits world selection input to single touches. Canceled touches are rewritten as ended, frames
 * with several touches are rejected before the base handler, and an ended touch clears the active
 * GUI element afterwards.
 */
using UnityEngine;

public class WorldSelectionSceneWrapper : MenuSceneWrapper
{
	public WorldSelectionSceneWrapper(string scene, string rootName, AppFSM.GuiSceneWrapper.InitCallback callback) : base(scene, rootName, callback)
	{
	}

	public override bool OnConsumeInput(AppFSM.InputEvent e)
	{
		if (e is AppFSM.TouchEvent)
		{
			AppFSM.TouchEvent touchEvent = e as AppFSM.TouchEvent;
			if (touchEvent.phase == TouchPhase.Canceled)
			{
				// This rewrites the event object itself, so the ended-touch cleanup below also
				// runs for canceled touches.
				touchEvent.phase = TouchPhase.Ended;
			}
			if (touchEvent.touchCountThisFrame > 1)
			{
				return false;
			}
		}
		bool result = base.OnConsumeInput(e);
		if (e is AppFSM.TouchEvent)
		{
			AppFSM.TouchEvent touchEvent = e as AppFSM.TouchEvent;
			if (touchEvent.phase == TouchPhase.Ended)
			{
				this.activeGuiElement = null;
			}
		}
		return result;
	}
}
