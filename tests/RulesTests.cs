/*
 * Tests gameplay and bookkeeping rules through the running game via a test harness. The rules
 * covered are record and skill storage, ad rotation and cooldowns, remote ad config parsing,
 * analytics session handling, level-target wins, star progress and word-trie search. Private
 * members are read, set or called by reflection. Timestamps are backdated in PlayerPrefs to
 * simulate elapsed time. Results are checked against the harness log and stored prefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Target = GameController.LevelTargets.LevelTarget;

public class RulesTests
{
	/// <summary>
	/// Finds a non-public instance method by name on the object's runtime type, invokes it and
	/// returns its boxed result. Callers that read args afterwards see changes made to passed
	/// objects, and Invoke writes by-ref parameters back into the array.
	/// </summary>
	static object Call(object target, string name, params object[] args)
	{
		return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
	}

	/// <summary>
	/// Current time in the analytics clock's seconds, so that backdated PlayerPrefs timestamps use
	/// the same scale the code under test compares against.
	/// </summary>
	static int Now { get { return AnalyticsController.GetUTCSecondsSinceNotSoLongAgo(); } }

	/// <summary>
	/// Returns every harness log line carrying the named analytics event marker, in log order, so
	/// Last() is the most recent one.
	/// </summary>
	static string[] Events(string name)
	{
		return Harness.log.ToString().Split('\n').Where(l => l.Contains("DDNA event " + name + " {")).ToArray();
	}

	/// <summary>
	/// The returned singleton is the controller of the level just entered.
	/// </summary>
	static GameController StartLevel()
	{
		Harness.Start();
		Harness.SkipTutorials();
		Harness.PlayNextLevel();
		return GameController.instance;
	}

	[Fact]
	public void LevelTargetsParseInEnumOrder()
	{
		// Values are assigned by position in the enum order: Standart gets 7, Ice gets 2 and
		// Legend gets 5.
		var t = new GameController.LevelTargets("7&2&5").targets;
		Assert.Equal(new[] { 7, 2, 5 }, new[] { t[Target.Standart], t[Target.Ice], t[Target.Legend] });
	}

	[Fact]
	public void RecordsAndSkillCounts()
	{
		Harness.Start();
		Settings.location = Settings.Location.Castle2;
		Settings.level = 3;
		// Point records keep the maximum: 50 leaves 100 in place and 150 replaces it.
		Settings.SetRecordPoints(100);
		Settings.SetRecordPoints(50);
		Assert.Equal(100, Settings.GetRecordPoints(Settings.Location.Castle2, 3));
		Settings.SetRecordPoints(150);
		Assert.Equal(150, Settings.GetRecordPoints(Settings.Location.Castle2, 3));
		// Word records keep the minimum: 8 leaves 5 in place and 3 replaces it.
		Settings.SetRecordWords(5);
		Settings.SetRecordWords(8);
		Assert.Equal(5, Settings.GetRecordWords(Settings.Location.Castle2, 3));
		Settings.SetRecordWords(3);
		Assert.Equal(3, Settings.GetRecordWords(Settings.Location.Castle2, 3));
		// A stored 0 under the location_level_words key counts as no record, so 7 is accepted.
		PlayerPrefs.SetInt("Castle2_3_words", 0);
		Settings.SetRecordWords(7);
		Assert.Equal(7, Settings.GetRecordWords(Settings.Location.Castle2, 3));

		// A negative add on an absent skill is refused and creates no key. With a count of 2,
		// adding -2 is refused and leaves 2, while -1 succeeds.
		Assert.False(Settings.AddSkillCount("Skill1", -1));
		Assert.False(PlayerPrefs.HasKey("Skill1Count"));
		Assert.True(Settings.AddSkillCount("Skill1", 2));
		Assert.False(Settings.AddSkillCount("Skill1", -2));
		Assert.Equal(2, Settings.GetSkillCount("Skill1"));
		Assert.True(Settings.AddSkillCount("Skill1", -1));
		Settings.RemoveSkillCount("Skill1");
		Assert.Equal(0, Settings.GetSkillCount("Skill1"));
		// Location and level are static and shared, so they are reset for later tests.
		Settings.location = Settings.Location.Castle1;
		Settings.level = 0;
	}

	[Fact]
	public void InterstitialsAlternateAndVideosAreCapped()
	{
		Harness.Start();
		var ads = AdsControllerNew.instance;
		var results = new List<int>();
		// Interstitials rotate between two providers starting with chartboost, and each callback
		// receives 1.
		foreach (var provider in new[] { "chartboost", "admob", "chartboost", "admob" })
		{
			ads.ShowInterstitial(results.Add);
			Assert.Contains("provider=" + provider, Events("adInterstitial").Last());
		}
		Assert.Equal(new[] { 1, 1, 1, 1 }, results);

		// Four second-chance videos are allowed, then the cap blocks a fifth. Backdating the last
		// one by just over four hours reopens it.
		for (int i = 0; i < 4; i++)
		{
			Assert.True(ads.CanShow2ndChanceVideo());
			ads.Show2ndChanceVideo(results.Add);
		}
		Assert.False(ads.CanShow2ndChanceVideo());
		PlayerPrefs.SetInt("LastSecondChanceVideoTime", Now - 4 * 3600 - 10);
		Assert.True(ads.CanShow2ndChanceVideo());

		Assert.True(ads.CanShowCoinsVideo());
		ads.ShowCoinsVideo(results.Add);
		// The coin video cooldown sits between 3590 and 3610 seconds.
		PlayerPrefs.SetInt("LastCoinsVideoTime", Now - 3590);
		Assert.False(ads.CanShowCoinsVideo());
		PlayerPrefs.SetInt("LastCoinsVideoTime", Now - 3610);
		Assert.True(ads.CanShowCoinsVideo());
		Harness.NoErrors();
	}

	[Fact]
	public void RemoteAdConfigNeedsTwoLines()
	{
		Harness.Start();
		var ads = AdsControllerNew.instance;
		string file = Path.GetTempFileName();
		ads.adConfigURL = "file://" + file;
		// The first config sets interstitials to admob and videos to unity and chartboost. The
		// one-line config then replaces only the interstitial list, keeps the earlier video list
		// and logs the parse message.
		foreach (var config in new[] { "admob\nunity,chartboost\n", "chartboost" })
		{
			File.WriteAllText(file, config);
			ads.StartCoroutine((IEnumerator)Call(ads, "UpdateServices"));
			// The wait lets each coroutine finish reading the file before the next write.
			Harness.Wait(0.1f);
		}
		File.Delete(file);
		Assert.Equal(new[] { "chartboost" }, (string[])Harness.Field(ads, "interstitialServices"));
		Assert.Equal(new[] { "unity", "chartboost" }, (string[])Harness.Field(ads, "videoServices"));
		Assert.Contains("Could not parse Ad services configuration", Harness.log.ToString());
	}

	[Fact]
	public void ResumeAfterFiveMinutesLogsUsage()
	{
		Harness.Start();
		// A resume after a 400-second pause (over 300) logs one usage event with the stored totals
		// and resets session time to 0. A 100-second pause keeps the 120.
		foreach (int gap in new[] { 100, 400 })
		{
			EngineHost.Pause(true);
			PlayerPrefs.SetInt("AnalyticsSessionTime", 120);
			PlayerPrefs.SetInt("AnalyticsLevelsPlayed", 2);
			PlayerPrefs.SetInt("AnalyticsPauseTime", Now - gap);
			EngineHost.Pause(false);
			Assert.Equal(gap > 300 ? 1 : 0, Events("usage").Length);
			Assert.Equal(gap > 300 ? 0 : 120, PlayerPrefs.GetInt("AnalyticsSessionTime"));
		}
		Assert.Contains("totalTime=120, levelsPlayed=2", Events("usage")[0]);
		// Relaunched within five minutes, the next pause adds to the stored time.
		EngineHost.Pause(true);
		PlayerPrefs.SetInt("AnalyticsSessionTime", 120);
		PlayerPrefs.SetInt("AnalyticsPauseTime", Now - 100);
		EngineHost.Pause(false);
		EngineHost.Pause(true);
		Assert.True(PlayerPrefs.GetInt("AnalyticsSessionTime") >= 120);
	}

	[Fact]
	public void WonLevelPlayedRaisesCountAndHighestLevel()
	{
		Harness.Start();
		var a = AnalyticsController.instance;
		// Both logged levels count toward levels played, but only the won one (42) sets the
		// highest level. The lost 50 does not.
		a.BuildEvent("levelPlayed", "levelWon", true);
		a.BuildEvent("levelPlayed", "levelId", 42);
		a.LogEvent("levelPlayed");
		a.BuildEvent("levelPlayed", "levelWon", false);
		a.BuildEvent("levelPlayed", "levelId", 50);
		a.LogEvent("levelPlayed");
		Assert.Equal(2, PlayerPrefs.GetInt("AnalyticsLevelsPlayed"));
		Assert.Equal(42, PlayerPrefs.GetInt("AnalyticsHighestLevel"));
	}

	[Fact]
	public void UnscoredTargetBlocksTheWin()
	{
		var game = StartLevel();
		// With 99 moves left, the only way to end the game is to meet the targets. Five Standart
		// alone is not enough while Ice has no entry, and the zero Legend target needs none.
		Settings.levelTargets = new GameController.LevelTargets("3&2&0");
		Harness.SetField(game, "movesLeft", 99);
		var score = new Dictionary<Target, int> { { Target.Standart, 5 } };
		Harness.SetField(game, "score", score);
		Call(game, "CheckScore", false);
		Assert.False((bool)Harness.Field(game, "isGameOver"));
		score[Target.Ice] = 2;
		Call(game, "CheckScore", false);
		Assert.True((bool)Harness.Field(game, "isGameOver"));
		Harness.NoErrors();
	}

	[Fact]
	public void FewerStarsDoNotLowerStarsProgress()
	{
		Harness.Start();
		Settings.level = 7;
		// Lower stars leave both the record and the achievement progress at 3.
		Settings.SetRecordStars(3);
		Settings.SetRecordStars(1);
		Assert.Equal(3, PlayerPrefs.GetInt("AchievmentProgressStars1"));
		Assert.Equal(3, Settings.GetRecordStars(Settings.location, 7));
		Settings.level = 0;
	}

	[Fact]
	public void WordsWalkTheTrie()
	{
		var game = StartLevel();
		var w = WordsController.instance;
		// State 0 with a space enters word start. A negative result means no transition, and a
		// space after a full word yields a non-negative end state.
		int s = w.NextState(0, ' ');
		foreach (char c in "cat")
			s = w.NextState(s, c);
		Assert.True(w.Contains("cat") && w.NextState(s, ' ') >= 0);
		Assert.True(w.NextState(w.NextState(w.NextState(0, ' '), 'c'), ' ') < 0);
		Assert.False(w.Contains("catx"));

		var pool = "readstonecatlimpgurse".GroupBy(c => c).Select(g => new KeyValuePair<char, int>(g.Key, g.Count())).ToList();
		// Arguments: word length 4, a copy of the pool, an output list, the start state, an empty
		// prefix and true.
		var args = new object[] { 4, pool.ToList(), new List<string>(), w.NextState(0, ' '), "", true };
		Assert.True((bool)Call(game, "FindWordsInList", args));
		var left = (List<KeyValuePair<char, int>>)args[1];
		var words = (List<string>)args[2];
		Assert.NotEmpty(words);
		Assert.All(words, x => Assert.True(x.Length == 4 && w.Contains(x), x));
		// Letters are conserved: each original count equals what is left plus the uses in the
		// found words.
		foreach (var p in pool)
			Assert.Equal(p.Value, left.Single(l => l.Key == p.Key).Value + string.Concat(words).Count(c => c == p.Key));
	}
}
