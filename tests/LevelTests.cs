using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	static GameController G { get { return GameController.instance; } }

	/// <summary>World 1's first level on a new save, past its intro; tutorials seen and the auto-hint held off unless asked.</summary>
	static void Level(bool live = true, bool tutorials = false, bool autoHint = false)
	{
		Harness.Start(live);
		if (!tutorials)
			Harness.SkipTutorials();
		Harness.PlayNextLevel();
		if (!autoHint)
			Settings.hintCooldowns = new List<float> { 999f };
	}

	static void Drag(params (int x, int y)[] cells)
	{
		Harness.Drag(cells.Select(c => Harness.Cell(c.x, c.y)).ToArray());
	}

	/// <summary>Writes the word into row y from x, drags over it and lets the level process it.</summary>
	static void Spell(int x, int y, string word, float wait = 2f)
	{
		Harness.SetRow(x, y, word);
		Drag(Enumerable.Range(x, word.Length).Select(i => (i, y)).ToArray());
		Harness.Wait(wait);
	}

	static string Board()
	{
		var s = "";
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 7; y++)
				s += Harness.Tile(x, y).letter;
		return s;
	}

	static bool Marked()
	{
		return Harness.ScreenLines().Any(l => l.Contains("Selection"));
	}

	// Job 1: a word is removed, scores 10 a tile, costs a move, counts for the target and the board refills; a non-word does nothing.
	[Fact]
	public void SpellingAWordScoresItAndRefillsTheBoard()
	{
		Level();
		Spell(0, 6, "xqz");
		Assert.Equal("0", G.scoreText.text);
		Assert.Equal("8", G.movesText.text);
		var tile = Harness.Tile(1, 0);
		Spell(0, 0, "dog");
		Assert.Null(tile.gameObject);
		Assert.Equal("30", G.scoreText.text);
		Assert.Equal("7", G.movesText.text);
		Assert.NotNull(Harness.Find("\"3/15\""));
		Assert.Equal(49, Harness.ScreenLines().Count(l => l.StartsWith("button Textures/Letters/")));
		Harness.NoErrors();
	}

	// Job 2: coolness 5 clears row and column (13 tiles), coolness 4 only the row (7 tiles).
	[Fact]
	public void SpecialTilesClearTheirRowAndColumn()
	{
		Level();
		Harness.Tile(3, 3).coolness = 5;
		Spell(2, 3, "dog");
		Assert.Equal("130", G.scoreText.text);
		Harness.Tile(0, 0).coolness = 4;
		Spell(0, 0, "dog");
		Assert.Equal("200", G.scoreText.text);
		Harness.NoErrors();
	}

	// Job 3: the wildcard "ё" shows "?" and spells as any letter.
	[Fact]
	public void WildcardStandsForAnyLetter()
	{
		Level();
		Harness.SetRow(0, 0, "cёt");
		Assert.NotNull(Harness.Find("\"?\" 240,443"));
		var wild = Harness.Tile(1, 0);
		Spell(0, 0, "cёt");
		Assert.Null(wild.gameObject);
		Assert.Equal("30", G.scoreText.text);
		Assert.Equal("7", G.movesText.text);
	}

	// Job 4: a target never scored holds the win; meeting all shows the banner, then stars and points; the record is kept and Next opens the next level.
	[Fact]
	public void MeetingTheTargetsWinsAndNextOpensTheNextLevel()
	{
		Level();
		Settings.levelTargets = new GameController.LevelTargets("3&1&0");
		Settings.pointsToStars = new Vector3(10, 50, 100);
		Spell(0, 0, "dog");
		Assert.Null(Harness.Find("Level complete!"));
		Settings.levelTargets = new GameController.LevelTargets("3&0&0");
		Spell(0, 0, "dog", 1.5f);
		Assert.NotNull(Harness.Find("Level complete!"));
		Harness.Wait(3f);
		Assert.Null(Harness.Find("Level complete!"));
		Assert.NotNull(Harness.Find("\"Points: 60\""));
		Assert.Equal(2, Harness.ScreenLines().Count(l => l.Contains("Map/Star ")));
		Assert.Equal(2, Settings.GetRecordStars(Settings.Location.Castle1, 0));
		Harness.TapOn("\"Next\"");
		Harness.Wait(1.5f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		Assert.NotNull(Harness.Find("\"Level 2\""));
		Harness.NoErrors();
	}

	// Job 5: the last move without the targets opens the menu after 1 s: buy for coins, a free video, or quit to the map.
	[Fact]
	public void OutOfMovesSellsMovesGivesThemForAVideoOrQuits()
	{
		Level();
		Harness.SetField(G, "movesLeft", 1);
		Spell(0, 0, "dog", 1.2f);
		Assert.Null(Harness.Find("Out of moves"));
		Harness.Wait(1f);
		Assert.NotNull(Harness.Find("\"Out of moves\""));
		Harness.TapOn("\"+5 moves for 50\"");
		Assert.Null(Harness.Find("Out of moves"));
		Assert.Equal(50, Settings.money);
		Assert.Equal("5", G.movesText.text);
		Harness.SetField(G, "movesLeft", 1);
		Spell(0, 1, "dog", 3f);
		Harness.TapOn("\"Watch video\"");
		Harness.Wait(1f);
		Assert.Null(Harness.Find("Out of moves"));
		Assert.Equal(50, Settings.money);
		Assert.Equal("5", G.movesText.text);
		Harness.SetField(G, "movesLeft", 1);
		Spell(0, 2, "dog", 3f);
		Harness.TapOn("\"Quit\"");
		Harness.Wait(1.5f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		Harness.NoErrors();
	}

	// Job 6: hint, shuffle and bomb each use a charge; with none left a booster opens the shop, which sells charges for coins.
	[Fact]
	public void BoostersHintShuffleAndClearARowAndTheShopSellsThem()
	{
		Level();
		foreach (var skill in new[] { "Skill1", "Skill2", "Skill3" })
			Settings.AddSkillCount(skill, 1);
		Harness.TapOn("Gameplay/Skill1 ");
		Harness.Wait(0.8f);
		Assert.True(Marked());
		Assert.True(WordsController.instance.Contains(G.selectedStringText.text.ToLower()));
		Harness.Wait(2.5f);
		Assert.False(Marked());
		Assert.Equal("0", G.scoreText.text);
		Assert.Equal("8", G.movesText.text);
		Assert.Equal(0, Settings.GetSkillCount("Skill1"));

		Harness.SetRow(0, 0, "-");
		var before = Board();
		Harness.TapOn("Gameplay/Skill2 ");
		var after = Board();
		Assert.NotEqual(before, after);
		Assert.Equal("-", Harness.Tile(0, 0).letter);
		Assert.Equal(before.OrderBy(c => c), after.OrderBy(c => c));
		Assert.NotNull(Harness.Field(G, "newWordToFind3"));
		Assert.NotNull(Harness.Field(G, "newWordToFind4"));
		Assert.Equal(0, Settings.GetSkillCount("Skill2"));

		Harness.TapOn("Gameplay/Skill3 ");
		Assert.NotNull(Harness.Find("Select any row"));
		var row = Enumerable.Range(0, 7).Select(x => Harness.Tile(x, 5)).ToList();
		var cell = Harness.Cell(3, 5);
		Harness.Tap(cell.x, cell.y);
		Harness.Wait(2f);
		Assert.All(row, t => Assert.Null(t.gameObject));
		Assert.Equal("70", G.scoreText.text);
		Assert.Equal("8", G.movesText.text);
		Assert.Equal(0, Settings.GetSkillCount("Skill3"));

		Harness.TapOn("Gameplay/Skill1 ");
		Assert.NotNull(Harness.Find("\"Boosters\""));
		Harness.TapOn("\"Buy\"");
		Assert.Equal(3, Settings.GetSkillCount("Skill1"));
		Assert.Equal(0, Settings.money);
		Harness.TapOn("\"Back\"");
		Assert.Equal("3", ((GUIText)Harness.Field(G, "skill1Text")).text);
		Harness.NoErrors();
	}

	// Job 7: after the level's first hint cooldown (5 s) of idle time a word is shown, then cleared, and counted for analytics.
	[Fact]
	public void IdleTimeShowsAHintAndCountsIt()
	{
		Level(autoHint: true);
		Harness.SetField(G, "timeIdle", 0f);
		Harness.Wait(4.5f);
		Assert.False(Marked());
		Harness.Wait(1f);
		Assert.True(Marked());
		Harness.Wait(2f);
		Assert.False(Marked());
		Assert.Equal("0", G.scoreText.text);
		Harness.TapOn("Buttons/Options");
		Harness.TapOn("\"Quit\"");
		Assert.Matches("DDNA event levelPlayed .*autoHintsSeen=1", Harness.log.ToString());
	}

	// Job 8: a new save's first level points at "egg" and dims the rest; spelling it leads, past the achievement, to the next step.
	[Fact]
	public void FirstLevelTutorialLeadsThroughTheFirstWord()
	{
		Level(tutorials: true);
		Harness.Wait(1f);
		Assert.NotNull(Harness.Find("Slide your finger over"));
		var lines = Harness.ScreenLines();
		int dim = lines.FindIndex(l => l.Contains("Textures/Black "));
		int lit = lines.FindIndex(l => l.Contains("\"E\" 390,893"));
		Assert.InRange(lit, 0, dim - 1);
		Assert.True(lines.FindIndex(l => l.Contains(" 90,443 ")) > dim);
		Drag((2, 3), (3, 3), (4, 3));
		Assert.Null(Harness.Find("Slide your finger over"));
		Harness.Wait(1f);
		Assert.NotNull(Harness.Find("New achievment"));
		Assert.Null(Harness.Find("Tiles can be linked"));
		Harness.TapOn("\"OK\"");
		Harness.Wait(1.5f);
		Assert.NotNull(Harness.Find("Tiles can be linked"));
		Assert.Equal("30", G.scoreText.text);
		Harness.NoErrors();
	}

	// Job 9: "cat" completes Word1 with one popup that holds the level until OK; the achievements screen shows it done and Standart1's progress.
	[Fact]
	public void FindingCatCompletesAnAchievementShownOnItsScreen()
	{
		Level();
		Spell(0, 0, "cat", 1f);
		Assert.Equal(1, PlayerPrefs.GetInt("AchievmentStateWord1"));
		Assert.NotNull(Harness.Find("\"New achievment\""));
		Assert.Equal("8", G.movesText.text);
		Harness.TapOn("\"OK\"");
		Harness.Wait(1.5f);
		Assert.Null(Harness.Find("New achievment"));
		Assert.Equal("7", G.movesText.text);
		Spell(0, 0, "cat");
		Assert.Null(Harness.Find("New achievment"));
		Assert.Equal("6", G.movesText.text);

		Harness.Escape();
		Harness.Wait(1.5f);
		Harness.Escape();
		Harness.TapOn("GoldButton");
		Harness.Wait(1.5f);
		Assert.Equal("AchievmentController", Harness.Scene);
		Assert.NotNull(Harness.Find("\"6/20\""));
		for (int i = 0; i < 3; i++)
			Harness.Drag(new Vector2(540, 1750), new Vector2(540, 350));
		Assert.True(Math.Abs(Harness.CentreOf("Achievments/Checked").y - Harness.CentreOf("CAT").y) < 10);
		Harness.NoErrors();
	}

	// Job 9: a 6-letter word finishes the three length achievements: a popup each, one after another, each paid once, the word counted once.
	[Fact]
	public void OneLongWordShowsEachLengthAchievementInTurn()
	{
		Level();
		int money = Settings.money;
		Spell(0, 0, "signal", 1f);
		foreach (var (letters, reward) in new[] { ("4 letters", 50), ("5 letters", 100), ("6 letters", 150) })
		{
			money += reward;
			Assert.Equal(money, Settings.money);
			Assert.NotNull(Harness.Find(letters));
			Harness.TapOn("\"OK\"");
			Harness.Wait(1.5f);
		}
		Assert.Null(Harness.Find("New achievment"));
		Assert.Equal(money, Settings.money);
		Assert.Equal(1, PlayerPrefs.GetInt("AchievmentProgressLength4"));
		Assert.Equal(1, PlayerPrefs.GetInt("AchievmentProgressLength7"));
		Harness.NoErrors();
	}

	// Job 10: a won level (here by the cheat menu's "Finish level") is recorded and raises the analytics counters.
	[Fact]
	public void AWonLevelIsLoggedAndRaisesTheAnalyticsCounters()
	{
		Level(live: false);
		int highest = PlayerPrefs.GetInt("AnalyticsHighestLevel");
		int played = PlayerPrefs.GetInt("AnalyticsLevelsPlayed");
		for (int i = 0; i < 5; i++)
			Harness.Tap(540, 300);
		EngineHost.PressGUI("Finish level");
		Harness.Wait(0.5f);
		Assert.NotNull(Harness.Find("Level complete!"));
		Assert.Matches("DDNA event levelPlayed \\{.*levelId=1, levelWon=true", Harness.log.ToString());
		Assert.Equal(highest + 1, PlayerPrefs.GetInt("AnalyticsHighestLevel"));
		Assert.Equal(played + 1, PlayerPrefs.GetInt("AnalyticsLevelsPlayed"));
	}
}
