using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player example: does Unity's part (the scene, the frames, the touch screen, the keys) and reads
/// one command a line from standard input. Positions are reference pixels of the 1080x1920 screen from its
/// top left. Debug logs go to standard error.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		foreach (string arg in args)
			if (arg == "--dev")
				AnalyticsController.IsLiveVersion = false;
		if (Environment.GetEnvironmentVariable("WORDGAME_PREFS") == null)
			Environment.SetEnvironmentVariable("WORDGAME_PREFS", "wordgame-prefs.json");
		if (Environment.GetEnvironmentVariable("WORDGAME_DATASTORE") == null)
			Environment.SetEnvironmentVariable("WORDGAME_DATASTORE", "wordgame-datastore.json");

		EngineHost.Reset();
		PlayerScene.Build();
		EngineHost.Run(0.5f);

		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			try
			{
				if (!Run(words, line.Trim()))
					break;
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line.Trim() + "  (commands: tap X Y | drag X1 Y1 X2 Y2 ... | key escape | wait S | screen | gui LABEL | pause | resume | quit)");
			}
		}
		if (EngineHost.quitRequested)
			Console.WriteLine("the game quit");
		PlayerPrefs.Save();
		return 0;
	}

	static bool Run(string[] words, string line)
	{
		switch (words[0])
		{
			case "tap":
				Vector2 point = Screen(words, 1);
				EngineHost.MouseDown(point);
				EngineHost.Frame();
				EngineHost.MouseUp(point);
				EngineHost.Frame();
				EngineHost.Run(0.2f);
				break;
			case "drag":
				Vector2 from = Screen(words, 1);
				EngineHost.MouseDown(from);
				EngineHost.Frame();
				for (int i = 3; i + 1 < words.Length; i += 2)
				{
					Vector2 to = Screen(words, i);
					// Moves in steps of at most 30 pixels, a frame each, as a finger passes over the tiles.
					int steps = Mathf.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / 30f));
					for (int s = 1; s <= steps; s++)
					{
						EngineHost.MouseMove(from + (to - from) * ((float)s / steps));
						EngineHost.Frame();
					}
					from = to;
				}
				EngineHost.MouseUp(from);
				EngineHost.Frame();
				EngineHost.Run(0.2f);
				break;
			case "key":
				if (words[1] != "escape")
					throw new FormatException();
				EngineHost.Key(KeyCode.Escape);
				EngineHost.Run(0.2f);
				break;
			case "wait":
				EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "screen":
				object scene = UpdateController.toUpdate != null ? UpdateController.toUpdate.Target : null;
				Console.WriteLine("scene " + (scene != null ? scene.GetType().Name : "none"));
				foreach (string item in EngineHost.ScreenLines())
					Console.WriteLine(item);
				break;
			case "gui":
				EngineHost.PressGUI(line.Substring(3).Trim());
				EngineHost.Run(0.1f);
				break;
			case "pause":
				EngineHost.Pause(true);
				EngineHost.Frame();
				break;
			case "resume":
				EngineHost.Pause(false);
				EngineHost.Run(0.2f);
				break;
			case "quit":
				return false;
			default:
				throw new FormatException();
		}
		return true;
	}

	/// <summary>Reference pixels from the top left to Unity's screen pixels from the bottom left.</summary>
	static Vector2 Screen(string[] words, int index)
	{
		float x = float.Parse(words[index], CultureInfo.InvariantCulture);
		float y = float.Parse(words[index + 1], CultureInfo.InvariantCulture);
		return new Vector2(x, UnityEngine.Screen.height - y);
	}
}
