/*
 * Wraps one Unity scene. OnEntry loads it asynchronously, either replacing or adding to the loaded
 * scenes, and a coroutine calls the init callback once loading completes. OnExit drops the GUI
 * elements and destroys the scene root. Input goes to the registered GUI elements, and the last
 * element that accepted an event keeps first claim on later ones. AppFSMBase.appFSM must already
 * be set before OnEntry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AppFSM
{
public class GuiSceneWrapper
{
	public delegate void InitCallback();

	public enum LoadMode
	{
		REPLACE,
		ADD
	};

	private string sceneName;
	private string sceneRootName;
	private LoadMode loadMode;
	/// <summary>
	/// Invoked once per OnEntry, after the scene load finishes.
	/// </summary>
	private InitCallback initCallback;

	private GameObject sceneRoot;

	protected ForgeGuiElement activeGuiElement;
	private List<ForgeGuiElement> guiElements;
	private bool acceptInput;

	public GuiSceneWrapper(string scene, string rootName, InitCallback callback, LoadMode mode)
	{
		sceneName = scene;
		sceneRootName = rootName;
		initCallback = callback;
		loadMode = mode;
		acceptInput = true;
		sceneRoot = null;
		activeGuiElement = null;
		guiElements = new List<ForgeGuiElement>();
	}

	public LoadMode GetLoadMode()
	{
		return loadMode;
	}

	public void AcceptInput(bool accept)
	{
		acceptInput = accept;
	}
    
	public void SetLoadMode(LoadMode mode)
	{
		loadMode = mode;
	}
    
	public void SetSceneRoot(GameObject root)
	{
		sceneRoot = root;
	}

	public GameObject GetSceneRoot()
	{
		return sceneRoot;
	}

	public void AddGuiElement(ForgeGuiElement e)
	{
		guiElements.Add(e);
	}

	/// <summary>
	/// Clearing the active element stops input from still reaching an element that has been
	/// removed.
	/// </summary>
	public bool RemoveGuiElement(ForgeGuiElement e)
	{
		if(activeGuiElement == e)
		{
			activeGuiElement = null;
		}
		return guiElements.Remove(e);
	}

	public virtual void OnEntry()
	{
		AsyncOperation loadOp = null;

		switch(loadMode)
		{
		case LoadMode.REPLACE:
			loadOp = Application.LoadLevelAsync(sceneName);
			break;
		case LoadMode.ADD:
			loadOp = Application.LoadLevelAdditiveAsync(sceneName);
			break;
		default:
			Utils.LogError("Unknown load mode: {0}", loadMode);
			break;
		}

		if(loadOp != null)
		{
			// The coroutine runs on the persistent FSM object, which a REPLACE load does not
			// destroy, so the wait survives the scene change.
			AppFSMBase.appFSM.StartCoroutine( WaitSceneLoading( loadOp ) );
		}
	}
	
	public virtual void OnExit()
	{
		activeGuiElement = null;
		guiElements.Clear();

		if(sceneRoot != null)
		{
			AppFSMBase.Destroy(sceneRoot);
			sceneRoot = null;
		}
	}

	public virtual void OnInit()
	{
		// GameObject.Find returns null when nothing matches; OnExit then skips the Destroy.
		if(sceneRootName != null)
		{
			SetSceneRoot( GameObject.Find( sceneRootName ) );
		}
	}

	public virtual bool OnConsumeInput(InputEvent e)
	{
		// Disabled input still reports the event as consumed, so nothing else receives it.
		if(!acceptInput)
		{
			return true;
		}

		// The active element is asked first; if it declines, it loses focus and all elements are
		// tried again in order, itself included.
		if(activeGuiElement != null)
		{
			if(activeGuiElement.OnConsumeInput(e))
			{
				return true;
			}
			else
			{
				activeGuiElement = null;
			}
		}

		// The first element in insertion order that accepts becomes active.
		foreach(ForgeGuiElement guiElement in guiElements)
		{
			if(guiElement.OnConsumeInput(e))
			{
				activeGuiElement = guiElement;
				return true;
			}
		}

		return false;
    }

	IEnumerator WaitSceneLoading(AsyncOperation loadOp)
	{
		yield return loadOp;
		initCallback();
	}
}

}
