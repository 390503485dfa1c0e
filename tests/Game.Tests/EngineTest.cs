using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
		foreach (Type manager in new[] { typeof(ForgeTextManager), typeof(ForgeTextureManager), typeof(ForgeAnimationManager) })
			manager.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// The engine logs an exception thrown inside a message and goes on, as Unity does; a test fails on it.
	public void Dispose()
	{
		string[] log = EngineHost.Log.ToArray();
		EngineHost.Reset();
		Assert.DoesNotContain(log, line => line.Contains("Exception:"));
	}
}
