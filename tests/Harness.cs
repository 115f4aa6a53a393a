using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does (the same scene, frames and touch input) on a new save, and reads
/// what is on screen. Positions are reference pixels of the 1080x1920 screen from its top left.
/// </summary>
public static class Harness
{
	public static StringWriter log;

	public static void Start(bool live = true, string datastore = null)
	{
		Environment.SetEnvironmentVariable("WORDGAME_PREFS", null);
		Environment.SetEnvironmentVariable("WORDGAME_DATASTORE", datastore);
		Environment.SetEnvironmentVariable("WORDGAME_FB_USER", null);
		Environment.SetEnvironmentVariable("WORDGAME_SEED", "7");
		Environment.SetEnvironmentVariable("WORDGAME_OFFLINE", null);
		AnalyticsController.IsLiveVersion = live;
		CheatController.unlockAllLevels = false;
		SelectLocationController.openNextLevel = true;
		TutorialMenu.instance = null;
		// The Facebook SDK forgets its session when the app restarts.
		FB.LogOut();
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		log = new StringWriter();
		Console.SetError(log);
		EngineHost.Reset();
		PlayerPrefs.DeleteAll();
		PlayerScene.Build();
		EngineHost.Run(0.5f);
	}

	/// <summary>Marks every tutorial as seen, so a level starts without one.</summary>
	public static void SkipTutorials()
	{
		foreach (string name in new[] { "Tutorial01", "Tutorial02", "Tutorial03", "Tutorial04", "Tutorial05", "Tutorial06", "Tutorial07", "TutorialHint", "TutorialShuffle", "TutorialBomb" })
			PlayerPrefs.SetInt(name, 1);
	}

	/// <summary>Gives the first levels of world 1 stars so that `level` (0-based) is the next one to play.</summary>
	public static void Unlock(int level)
	{
		for (int i = 0; i < level; i++)
			PlayerPrefs.SetInt("Castle1_" + i + "_stars", 3);
	}

	public static Vector2 ToScreen(float x, float y)
	{
		return new Vector2(x, Screen.height - y);
	}

	public static void Tap(float x, float y)
	{
		EngineHost.MouseDown(ToScreen(x, y));
		EngineHost.Frame();
		EngineHost.MouseUp(ToScreen(x, y));
		EngineHost.Frame();
		EngineHost.Run(0.2f);
	}

	/// <summary>Presses at the first point, slides through the others in 30-pixel steps, lifts.</summary>
	public static void Drag(params Vector2[] points)
	{
		EngineHost.MouseDown(ToScreen(points[0].x, points[0].y));
		EngineHost.Frame();
		for (int i = 1; i < points.Length; i++)
		{
			int steps = Mathf.Max(1, (int)Math.Ceiling(Vector2.Distance(points[i - 1], points[i]) / 30f));
			for (int s = 1; s <= steps; s++)
			{
				Vector2 p = points[i - 1] + (points[i] - points[i - 1]) * ((float)s / steps);
				EngineHost.MouseMove(ToScreen(p.x, p.y));
				EngineHost.Frame();
			}
		}
		EngineHost.MouseUp(ToScreen(points[points.Length - 1].x, points[points.Length - 1].y));
		EngineHost.Frame();
		EngineHost.Run(0.2f);
	}

	public static void Escape()
	{
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Run(0.2f);
	}

	public static void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	public static string Scene
	{
		get { return UpdateController.toUpdate != null && UpdateController.toUpdate.Target != null ? UpdateController.toUpdate.Target.GetType().Name : "none"; }
	}

	public static List<string> ScreenLines()
	{
		return EngineHost.ScreenLines();
	}

	/// <summary>The first screen line that contains the fragment, or null.</summary>
	public static string Find(string fragment)
	{
		foreach (string line in EngineHost.ScreenLines())
			if (line.Contains(fragment))
				return line;
		return null;
	}

	/// <summary>The centre of the first screen line that contains the fragment.</summary>
	public static Vector2 CentreOf(string fragment)
	{
		string line = Find(fragment);
		Assert.True(line != null, "not on screen: " + fragment + "\n" + string.Join("\n", EngineHost.ScreenLines()));
		string[] parts = line.Split(' ');
		string[] xy = parts[parts.Length - 2].Split(',');
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	/// <summary>Taps the centre of the first thing on screen whose line contains the fragment, e.g. "\"Play\"".</summary>
	public static void TapOn(string fragment)
	{
		Vector2 c = CentreOf(fragment);
		Tap(c.x, c.y);
	}

	/// <summary>From the main menu through the map into world 1's next level, past its intro panel.</summary>
	public static void PlayNextLevel()
	{
		TapOn("\"Play\"");
		Wait(1f);
		TapOn("\"Play\"");
		Wait(4f);
		Assert.Equal("GameController", Scene);
	}

	/// <summary>The centre of board cell (x, y) on screen.</summary>
	public static Vector2 Cell(int x, int y)
	{
		return new Vector2(90 + 150 * x, 442.5f + 150 * y);
	}

	public static GUILetter Tile(int x, int y)
	{
		var objects = (List<List<GUILetter>>)Field(GameController.instance, "objects");
		return objects[x][y];
	}

	/// <summary>Writes letters into a row of the board from (x, y) rightwards.</summary>
	public static void SetRow(int x, int y, string letters)
	{
		for (int i = 0; i < letters.Length; i++)
			Tile(x + i, y).letter = letters[i].ToString();
	}

	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>No script threw during the run (the engine logs exceptions, as Unity does).</summary>
	public static void NoErrors()
	{
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
