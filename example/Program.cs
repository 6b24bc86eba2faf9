// The host: does the engine's part for the game's scripts. It registers the scenes, loads the
// start menu and runs the frame loop at 60 frames a second of game time, driven by commands typed
// one a line (see README). After each command it prints the new log lines and, when it changed,
// what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		PlayerPrefs.UseFile("shooter.prefs");
		Scenes.RegisterAll();
		Engine.LoadScene("StartMenu");
		Engine.Step(1f / 60f);
		var shown = new List<string>();
		Print(ref shown);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			string[] words = line.Trim().Split(' ', 2);
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "click":
					if (!GUI.Click(arg)) { Console.WriteLine("no button, toolbar entry or toggle \"" + arg + "\" on the screen"); continue; }
					// the click acts in the next frame's GUI pass; one more frame draws its result
					Engine.Step(1f / 60f);
					Engine.Step(1f / 60f);
					break;
				case "slide":
					string[] s = arg.Split(' ');
					if (s.Length != 2 || !int.TryParse(s[0], out int n) || !float.TryParse(s[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v) || !GUI.Slide(n, v))
					{ Console.WriteLine("usage: slide <slider number on the screen> <value>"); continue; }
					Engine.Step(1f / 60f);
					Engine.Step(1f / 60f);
					break;
				case "press":
					Input.Press(arg);
					Engine.Step(1f / 60f);
					break;
				case "hold":
					int space = arg.LastIndexOf(' ');
					if (space > 0 && float.TryParse(arg.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
						Input.Hold(arg.Substring(0, space), value);
					else
						Input.Hold(arg);
					break;
				case "release":
					Input.Release(arg);
					break;
				case "wait":
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { Console.WriteLine("usage: wait <seconds>"); continue; }
					Engine.Run(seconds);
					break;
				case "quit":
					return;
				default:
					Console.WriteLine("commands: click <text>, slide <n> <value>, press <name>, hold <name> [value], release <name>, wait <seconds>, quit");
					continue;
			}
			Print(ref shown);
		}
	}

	static void Print(ref List<string> shown)
	{
		foreach (var l in Engine.TakeLog()) Console.WriteLine("  " + l);
		var screen = GUI.Screen.ToList();
		if (screen.SequenceEqual(shown)) return;
		Console.WriteLine("  screen:");
		foreach (var l in screen) Console.WriteLine("    " + l);
		shown = screen;
	}
}
