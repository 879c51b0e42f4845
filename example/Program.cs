/*
 * Runs stage 1-1 headless. Main resets the engine and game state, unlocks world 1 stage 1,
 * registers and loads the stage, then turns each command into key input and steps the engine. A
 * direction key is held for the command's seconds, while jump, attack and pause each add one entry
 * to keysDown. Report prints the hero, time and scene after each command, and the static seen
 * keeps its place in Engine.log between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays stage 1-1 from typed commands (arguments, or standard input one per line):
/// right S, left S, down S, wait S, jump, attack, pause, quit.
/// </summary>
public static class Program
{
	const float Frame = 0.02f;

	public static void Main(string[] args)
	{
		// Anything the game writes through Console.Out is dropped, but Report still gets through
		// because Out writes to a stream opened directly on standard output.
		Console.SetOut(TextWriter.Null);
		Engine.Reset();
		GameState.Clear();
		GameState.SetStageLock(1, 1, Enums.StageLock.Unlocked);
		Stage.Register();
		Stage.Load();
		IEnumerable<string> commands = args.Length > 0 ? args : ReadLines();
		Report("start");
		foreach (string line in commands)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			float seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0.1f;
			KeyCode key = KeyCode.None;
			switch (words[0])
			{
				case "right": key = KeyCode.RightArrow; break;
				case "left": key = KeyCode.LeftArrow; break;
				case "down": key = KeyCode.DownArrow; break;
				case "jump": Engine.keysDown.Add(KeyCode.A); break;
				case "attack": Engine.keysDown.Add(KeyCode.S); break;
				case "pause": Engine.keysDown.Add(KeyCode.Escape); break;
				case "wait": break;
				// This continue applies to the foreach, so an unknown command steps no frames and
				// prints no report.
				default: Console.Error.WriteLine("unknown command: " + words[0]); continue;
			}
			if (key != KeyCode.None) Engine.keysHeld.Add(key);
			// The 1e-4 margin keeps float rounding from adding an extra frame; for the default 0.1
			// seconds, steps run at t = 0, 0.02, 0.04, 0.06 and 0.08, giving five frames.
			for (float t = 0; t < seconds - 1e-4f; t += Frame) Engine.Step(Frame);
			Engine.keysHeld.Clear();
			Report(line.Trim());
		}
	}

	static IEnumerable<string> ReadLines()
	{
		string line;
		while ((line = Console.In.ReadLine()) != null) yield return line;
	}

	static int seen;
	static readonly string[] Shown = { "item", "power", "level completed", "Level '", "Localytics", "FacebookAndroid" };

	static void Report(string command)
	{
		GameObject hero = GameObject.FindWithTag("White");
		string state = hero
			? string.Format(CultureInfo.InvariantCulture, "hero ({0:F2}, {1:F2}) hearts {2} coins {3}",
				hero.transform.position.x, hero.transform.position.y, hero.GetComponent<White>().hitsLeft, hero.GetComponent<White>().coins)
			: "no hero";
		Out(string.Format(CultureInfo.InvariantCulture, "[{0,6:F2}s] {1,-10} {2}  scene {3}", Time.time, command, state, Application.loadedLevelName));
		// Skip(seen) takes only the log lines added since the last report, and Distinct prints
		// repeated lines once.
		foreach (string line in Engine.log.Skip(seen).Where(l => Shown.Any(s => l.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)).Distinct())
			Out("    " + line);
		seen = Engine.log.Count;
	}

	static readonly TextWriter stdout = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
	static void Out(string line) { stdout.WriteLine(line); }
}
