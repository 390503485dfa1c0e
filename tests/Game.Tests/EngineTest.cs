using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public abstract class EngineTest : IDisposable
{
	static Dictionary<FieldInfo, object> freshStatics;

	protected EngineTest()
	{
		EngineHost.Reset();
		ResetGameStatics();
	}

	// A restart of the program within a test: what ran so far logged no exception.
	protected static void Restart(bool keepPrefs = false)
	{
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception:"));
		EngineHost.Reset(keepPrefs);
		ResetGameStatics();
	}

	// The game's statics are read once, before any test has run the game, and each test starts from those
	// values, with its own copy of each collection.
	static void ResetGameStatics()
	{
		if (freshStatics == null) {
			freshStatics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(AlohaFSM).Assembly.GetTypes())
				if (!type.IsDefined(typeof(CompilerGeneratedAttribute), false) && !type.ContainsGenericParameters)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
						if (!field.IsLiteral && !field.IsInitOnly)
							freshStatics[field] = field.GetValue(null);
		}
		foreach (KeyValuePair<FieldInfo, object> fresh in freshStatics) {
			object value = fresh.Value;
			if (value is Array)
				value = ((Array)value).Clone();
			else if (value is ICollection)
				value = Activator.CreateInstance(value.GetType(), value);
			fresh.Key.SetValue(null, value);
		}
	}

	// The engine logs an exception thrown inside a message and goes on, as Unity does; a test fails on it.
	public void Dispose()
	{
		string[] log = EngineHost.Log.ToArray();
		EngineHost.Reset();
		Assert.DoesNotContain(log, line => line.Contains("Exception:"));
	}
}
