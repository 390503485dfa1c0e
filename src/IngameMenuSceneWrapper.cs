/*
 * Loads its scene additively. When the keep flag is set, OnExit detaches the root with
 * SetSceneRoot(null) and adds it to the shared static destroyList before the base exit runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameMenuSceneWrapper : AppFSM.GuiSceneWrapper
{
    private bool keepUntilNextSceneLoaded;
    
    /// <summary>
    /// Static, so roots kept by every wrapper instance collect in one list.
    /// </summary>
    public static List<GameObject> destroyList = new List<GameObject>();
	
    public IngameMenuSceneWrapper(string scene, string rootName, AppFSM.GuiSceneWrapper.InitCallback callback, bool keep = false) : base(scene, rootName, callback, AppFSM.GuiSceneWrapper.LoadMode.ADD)
    {
        keepUntilNextSceneLoaded = keep;
    }
	
    public void KeepUntilNextSceneLoaded(bool keep)
    {
        keepUntilNextSceneLoaded = keep;
    }

    public override void OnExit()
    {
        if (keepUntilNextSceneLoaded)
        {
            destroyList.Add(GetSceneRoot());
            SetSceneRoot(null);
        }
        
        base.OnExit();
    }
    
    public override void OnInit()
    {
        base.OnInit();
    }
}
