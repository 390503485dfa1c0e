using System;
using System.Reflection;
using UnityEngine;

public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
		foreach (Type manager in new[] { typeof(ForgeTextManager), typeof(ForgeTextureManager), typeof(ForgeAnimationManager) })
			manager.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}
}
