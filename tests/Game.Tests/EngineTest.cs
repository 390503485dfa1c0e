using System;
using UnityEngine;

public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}
}
