// The engine's part of starting the game: the first scene holds one object with AlohaFSM; each line
// of standard input is the phone's input for a frame.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		EngineHost.EchoLog = true;
		GameObject app = new GameObject("AlohaFSM");
		app.AddComponent<AlohaFSM>();
		string line;
		while (!EngineHost.QuitRequested && app != null && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string cmd = words.Length > 0 ? words[0] : "";
			if (cmd == "tap")
			{
				EngineHost.Tap(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				EngineHost.Step(2);
			}
			else if (cmd == "back")
			{
				EngineHost.PressKey(KeyCode.Escape);
				EngineHost.Step();
			}
			else
			{
				EngineHost.Step(cmd == "wait" ? int.Parse(words[1]) : 1);
			}
		}
		EngineHost.Shutdown();
	}
}
