// The host example: builds the scenes, runs the frame loop (60 frames a second of game time) and
// feeds the input lines to the game, as Unity's player and the device did.
//   dotnet example.dll [game|facebook|json|stream|voicefile] [input file]   (no file: stdin)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Driver
{
	/// <summary>
	/// Maps the first argument to the level index that Scenes.Register binds; Main also reads any
	/// argument that is not a key here as the input file path.
	/// </summary>
	public static readonly Dictionary<string, int> SceneNames = new Dictionary<string, int>
	{
		{ "game", 0 }, { "leaderboard", 1 }, { "facebook", 2 }, { "json", 3 }, { "stream", 4 }, { "voicefile", 5 },
	};

	public static int Main(string[] args)
	{
		// An unknown or missing scene word falls back to game: with the single argument moves.txt
		// the scene is game and moves.txt is read as input.
		string scene = args.Length > 0 && SceneNames.ContainsKey(args[0]) ? args[0] : "game";
		string file = args.FirstOrDefault(a => !SceneNames.ContainsKey(a));
		// Without a file argument the lines come from standard input, so the run ends when stdin
		// closes.
		TextReader input = file == null ? Console.In : new StreamReader(file);
		Start(scene);
		// Each line runs in full, frames and all, before the next is read; a quit requested by the
		// game stops reading even with lines left.
		string line;
		while (!Host.QuitRequested && (line = input.ReadLine()) != null) Do(line);
		// Host.Quit runs here only when the input ran out first, so a game that already quit
		// itself is not quit twice.
		if (!Host.QuitRequested) Host.Quit();
		return 0;
	}

	public static void Start(string scene)
	{
		// Reset comes first so the registrations and the level load start on an empty host;
		// Register builds the shared prefabs only on its first call.
		Host.Reset();
		Scenes.Register();
		Host.LoadLevel(SceneNames[scene]);
	}

	/// <summary>
	/// A target is either screen pixels "x,y" in invariant culture ("160,240" gives (160, 240)) or
	/// an object name; anything that is not exactly two numbers, such as "1,2,3", is looked up as a
	/// name.
	/// </summary>
	public static Vector2 Target(string target)
	{
		string[] xy = target.Split(',');
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
			return new Vector2(x, y);
		GameObject go = Host.Find(target);
		if (go == null) throw new ArgumentException("no object " + target);
		Collider c = go.GetComponent<Collider>();
		// The projected point is the object's position plus its collider's center, so a touch
		// lands on the collider's middle rather than on the pivot.
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position + (c == null ? Vector3.zero : c.center));
		return new Vector2(p.x, p.y);
	}

	/// <summary>
	/// Each touch state costs exactly one frame, so a tap takes two frames.
	/// </summary>
	public static void Touch(TouchPhase phase, Vector2 at, Vector2 delta) { Input.SetTouch(phase, at, delta); Host.Frame(); }

	/// <summary>
	/// Seconds become whole frames at 60 per second: "1.5" gives 90, and "0.01" gives 0.6, which
	/// rounds to 1.
	/// </summary>
	static int FramesFor(string seconds) { return (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) * 60); }

	// Runs one input line; `show` gives back what it printed.
	public static List<string> Do(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var shown = new List<string>();
		// Blank lines and lines starting with # are skipped without being echoed.
		if (words.Length == 0 || words[0].StartsWith("#")) return shown;
		Console.WriteLine("[host] > " + line.Trim());
		string rest = line.Trim().Substring(words[0].Length).Trim();
		// An unknown object name or key name raises ArgumentException, which is printed and ends
		// only this line; other exceptions reach Main.
		try
		{
			switch (words[0])
			{
				case "wait": Host.Frames(FramesFor(words[1])); break;
				case "tap":
				{
					Vector2 at = Target(rest);
					Touch(TouchPhase.Began, at, new Vector2(0, 0));
					Touch(TouchPhase.Ended, at, new Vector2(0, 0));
					break;
				}
				case "hold":
				{
					// The last word is the duration and the target is everything before it: "hold
					// Player 2" gives the target Player and 120 stationary frames between Began
					// and Ended.
					string seconds = words[words.Length - 1];
					Vector2 at = Target(rest.Substring(0, rest.Length - seconds.Length).Trim());
					Touch(TouchPhase.Began, at, new Vector2(0, 0));
					for (int i = FramesFor(seconds); i > 0 && !Host.QuitRequested; i--) Touch(TouchPhase.Stationary, at, new Vector2(0, 0));
					Touch(TouchPhase.Ended, at, new Vector2(0, 0));
					break;
				}
				case "drag":
				{
					// The distance is split into ten steps from the screen centre: "drag 50" moves
					// 5 pixels a frame, reports a delta of (0, 5) each Moved frame and ends 50
					// pixels above centre.
					float dy = float.Parse(words[1], CultureInfo.InvariantCulture) / 10;
					var at = new Vector2(Screen.width / 2f, Screen.height / 2f);
					Touch(TouchPhase.Began, at, new Vector2(0, 0));
					for (int i = 0; i < 10; i++) { at.y += dy; Touch(TouchPhase.Moved, at, new Vector2(0, dy)); }
					Touch(TouchPhase.Ended, at, new Vector2(0, 0));
					break;
				}
				// Only the x axis is set and no frame runs; the frames of the next input line see
				// the new value.
				case "tilt": Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0); break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); Host.Frame(); break;
				case "click": GUI.Click(rest); Host.Frame(); break;
				case "show":
					shown = Host.Show();
					foreach (string s in shown) Console.WriteLine("[show] " + s);
					break;
				default: Console.WriteLine("[host] unknown input: " + line); break;
			}
		}
		catch (ArgumentException ex) { Console.WriteLine("[host] " + ex.Message); }
		return shown;
	}
}
