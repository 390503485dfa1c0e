/*
 * Loads menu scenes additively unless a one-shot replace is requested. On exit, the wrapper queues
 * its root in the shared destroyList and detaches it, then unloads unused assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuSceneWrapper : AppFSM.GuiSceneWrapper
{
	public static List<GameObject> destroyList = new List<GameObject>();

	private bool replaceOnNextLoad;

	public MenuSceneWrapper(string scene, string rootName, AppFSM.GuiSceneWrapper.InitCallback callback) : base(scene, rootName, callback, AppFSM.GuiSceneWrapper.LoadMode.ADD)
	{
		this.replaceOnNextLoad = false;
	}

	public void ReplaceOnNextLoad()
	{
		this.replaceOnNextLoad = true;
	}

	public override void OnEntry()
	{
		if (this.replaceOnNextLoad)
		{
			base.SetLoadMode(AppFSM.GuiSceneWrapper.LoadMode.REPLACE);
		}
		base.OnEntry();
		// The request is cleared after the base entry, so it covers a single load.
		this.replaceOnNextLoad = false;
	}

	public override void OnExit()
	{
		MenuSceneWrapper.destroyList.Add(base.GetSceneRoot());
		// The root is handed to destroyList and cleared from the wrapper before the base exit
		// runs.
		base.SetSceneRoot(null);
		base.OnExit();
		Resources.UnloadUnusedAssets();
	}

	public override void OnInit()
	{
		base.OnInit();
	}
}
