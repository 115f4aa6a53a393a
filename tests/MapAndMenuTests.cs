/*
 * Drives the game from the main menu and the world map through Harness, covering unlocking, map
 * scrolling, menus, purchases, ads, the rate prompt, Facebook profile saving and the cheat menu.
 * Every test starts a new save and a new error log with Harness.Start, directly or through Map or
 * SaveProfile, and tests run one at a time because they share static game state. Each step has to
 * follow the one before it: a screen exists only after the previous tap and its wait have run
 * frames, so Find and TapOn see nothing earlier.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapAndMenuTests
{
	/// <summary>A new save with stars on the levels before `next`, on the map.</summary>
	static void Map(int next, string datastore = null, bool adsOff = false)
	{
		Harness.Start(datastore: datastore);
		if (adsOff)
			PlayerPrefs.SetInt("AdsDisabled", 1);
		Harness.SkipTutorials();
		// Stars are written before the Play tap so the map it opens sees levels 0 to next-1 as
		// cleared; Start sets openNextLevel, so the map then opens the next level's panel, e.g.
		// Map(3) shows "Level 4".
		Harness.Unlock(next);
		Harness.TapOn("\"Play\"");
		Harness.Wait(1f);
		Assert.Equal("SelectLocationController", Harness.Scene);
	}

	static int Count(string fragment)
	{
		// Counts screen lines, not distinct objects: each line holding the fragment adds one.
		return Harness.ScreenLines().Count(l => l.Contains(fragment));
	}

	[Fact]
	public void PlayOnTheMainMenuOpensTheMap()
	{
		Harness.Start();
		Assert.Equal("MainMenuController", Harness.Scene);
		Assert.NotNull(Harness.Find("\"Login\""));
		Harness.TapOn("\"Play\"");
		Harness.Wait(0.5f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		Harness.NoErrors();
	}

	[Fact]
	public void StarsUnlockTheNextLevelWhichOpensAndADragScrolls()
	{
		Map(3);
		Assert.NotNull(Harness.Find("\"Level 4\""));
		// The level panel covers the map, so it is closed before icons are counted: Map(3) gives
		// three starred levels plus the next one, 4 unlocked icons.
		Harness.TapOn("\"Back\"");
		Assert.Equal(4, Count("LevelIconUnlocked"));
		Assert.NotNull(Harness.Find("text \"4\""));
		Assert.Null(Harness.Find("text \"5\""));
		Vector2 before = Harness.CentreOf("text \"4\"");
		// The finger moves 400 pixels down; the icon must follow by more than 300, so the check
		// tolerates a shorter scroll than the drag.
		Harness.Drag(new Vector2(540, 600), new Vector2(540, 1000));
		Assert.True(Harness.CentreOf("text \"4\"").y > before.y + 300);
		// Each 1600-pixel drag pushes the map further the same way; no unlocked icon may reappear
		// after any of them, and the last screen reaches the "Coming Soon" end.
		for (int i = 0; i < 5; i++) {
			Harness.Drag(new Vector2(540, 200), new Vector2(540, 1800));
			Assert.Equal(0, Count("LevelIconUnlocked"));
		}
		Assert.NotNull(Harness.Find("Coming Soon"));
		Harness.NoErrors();
	}

	[Fact]
	public void PlayStartsTheLevelOfItsLine()
	{
		string[] f = ((TextAsset)Resources.Load("1")).text.Split('\n')[16].Split('|');
		Map(16);
		Assert.NotNull(Harness.Find("\"Level 17\""));
		Harness.TapOn("\"Play\"");
		Harness.Wait(4f);
		Assert.Equal("GameController", Harness.Scene);
		string moves = f[6].Split('&')[0];
		Assert.Equal(int.Parse(moves), Settings.moveLimit);
		string[] targets = f[3].Split('&');
		for (int i = 0; i < 3; i++)
			Assert.Equal(int.Parse(targets[i]), Settings.levelTargets.targets[(GameController.LevelTargets.LevelTarget)i]);
		Assert.NotNull(Harness.Find("text \"" + moves + "\""));
		foreach (string b in f[4].Split('&'))
			Assert.Equal("-", Harness.Tile(int.Parse(b.Split('_')[0]), int.Parse(b.Split('_')[1])).letter);
		Assert.Equal(f[4].Split('&').Length, Settings.blockers.Count);
		Harness.NoErrors();
	}

	[Fact]
	public void EscapeClosesTheMenuThenLeavesTheMapThenQuits()
	{
		Map(3);
		// Each Escape unwinds one layer: the level panel, then the map, then the main menu, where
		// it asks to quit.
		Harness.Escape();
		Assert.Null(Harness.Find("\"Level 4\""));
		Assert.Equal("SelectLocationController", Harness.Scene);
		Harness.Escape();
		Assert.Equal("MainMenuController", Harness.Scene);
		Assert.False(EngineHost.quitRequested);
		Harness.Escape();
		Assert.True(EngineHost.quitRequested);
		Harness.NoErrors();
	}

	[Fact]
	public void OptionsOnTheMapToggleAudioAndOpenAbout()
	{
		Map(0);
		Harness.TapOn("\"Back\"");
		AudioSource theme = MainMenuController.instance.themeMusic.GetComponent<AudioSource>();
		Assert.True(theme.isPlaying);
		Assert.False(theme.mute);
		Harness.TapOn("Buttons/Options");
		// Labels show the current state, so once music is off the same button is found as "Music:
		// off".
		Harness.TapOn("\"Music: on\"");
		Assert.False(Settings.music);
		Assert.True(theme.mute);
		Harness.TapOn("\"Sounds: on\"");
		Assert.False(Settings.sounds);
		Harness.TapOn("\"Music: off\"");
		Assert.True(Settings.music);
		Assert.False(theme.mute);
		Harness.TapOn("\"About\"");
		Assert.NotNull(Harness.Find("Version"));
		Harness.NoErrors();
	}

	[Fact]
	public void QuitInTheLevelOptionsReturnsToTheMapAndLogsTheQuit()
	{
		Harness.Start();
		Harness.SkipTutorials();
		Harness.PlayNextLevel();
		Harness.TapOn("Buttons/Options");
		Harness.TapOn("\"Quit\"");
		Harness.Wait(1f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		string line = Harness.log.ToString().Split('\n').FirstOrDefault(l => l.Contains("DDNA event levelPlayed"));
		Assert.NotNull(line);
		Assert.Contains("levelQuit=true", line);
		Harness.NoErrors();
	}

	[Fact]
	public void RefusedPurchaseShowsTheFailureAndKeepsTheMoney()
	{
		Map(0);
		Harness.TapOn("\"Back\"");
		int money = Settings.money;
		Harness.TapOn("Buttons/Bank");
		Harness.TapOn("\"Buy\"");
		Assert.NotNull(Harness.Find("Purchase failed"));
		Assert.Equal(money, Settings.money);
		Assert.NotNull(Harness.Find("\"Coins: " + money + "\""));
		Harness.NoErrors();
	}

	[Fact]
	public void PaidPurchaseAddsTheCoinsAndLogsIt()
	{
		Map(0);
		Harness.TapOn("\"Back\"");
		int money = Settings.money;
		Harness.TapOn("Buttons/Bank");
		// Start does not reset this static flag, so the finally block restores failing payments
		// even if the tap throws; otherwise later purchases in other tests would succeed.
		GoogleIAB.testPaymentsSucceed = true;
		try { Harness.TapOn("\"Buy\""); }
		finally { GoogleIAB.testPaymentsSucceed = false; }
		Assert.Equal(money + 500, Settings.money);
		Assert.NotNull(Harness.Find("\"Coins: " + (money + 500) + "\""));
		Assert.Contains("DDNA event transaction {transactionName=wordgame.coins500", Harness.log.ToString());
		Harness.NoErrors();
	}

	[Fact]
	public void FreeCoinsVideoPaysOnceAnHour()
	{
		Map(0);
		Harness.TapOn("\"Back\"");
		int money = Settings.money;
		// The video reward is paid at once and the offer disappears; going to the main menu and
		// back to the map must not bring the button back.
		Harness.TapOn("Buttons/AdButton");
		Assert.Equal(money + 10, Settings.money);
		Assert.NotNull(Harness.Find("text \"" + (money + 10) + "\""));
		Assert.Null(Harness.Find("Free Coins"));
		Harness.Escape();
		Harness.TapOn("\"Play\"");
		Harness.Wait(1f);
		Harness.TapOn("\"Back\"");
		Assert.Null(Harness.Find("Free Coins"));
		Assert.Null(Harness.Find("AdButton"));
		Harness.NoErrors();
	}

	[Fact]
	public void MapShowsAdsByHighestLevel()
	{
		// Returns whether a banner and an interstitial were logged; the next level's info opens after them.
		Func<int, bool, (bool, bool)> run = (next, adsOff) => {
			Map(next, adsOff: adsOff);
			Assert.NotNull(Harness.Find("\"Level " + (next + 1) + "\""));
			string log = Harness.log.ToString();
			// IndexOf gives -1 when no interstitial was logged, which still passes the order check
			// against the panel's log line.
			int ad = log.IndexOf("DDNA event adInterstitial");
			Assert.True(ad < log.IndexOf("LevelInfoMenu: level " + (next + 1)));
			return (log.Contains("DDNA event adBanner"), ad >= 0);
		};
		// Next level 7 logs a banner and an interstitial, next 4 only the interstitial, next 3
		// neither, and AdsDisabled turns both off even at next 7.
		Assert.Equal((true, true), run(6, false));
		Assert.Equal((false, true), run(3, false));
		Assert.Equal((false, false), run(2, false));
		Assert.Equal((false, false), run(6, true));
		Harness.NoErrors();
	}

	[Fact]
	public void RatePromptAtLevelFivePaysOnceAndIsNotOfferedAgain()
	{
		Map(5);
		Assert.NotNull(Harness.Find("Rate the game"));
		int money = Settings.money;
		Harness.TapOn("\"Rate\"");
		// The reward is paid once, and DidRateGame is stored as 1.
		Assert.Equal(money + RateMenu.RateReward, Settings.money);
		Assert.Equal(1, PlayerPrefs.GetInt("DidRateGame"));
		Assert.NotNull(Harness.Find("\"Level 6\""));
		Harness.Escape();
		Harness.Escape();
		// Stars for levels 0 to 9 are written while on the main menu, so the map opened next has
		// "Level 11" as its next level, where the prompt must not come back.
		Harness.Unlock(10);
		Harness.TapOn("\"Play\"");
		Harness.Wait(1f);
		Assert.Null(Harness.Find("Rate the game"));
		Assert.NotNull(Harness.Find("\"Level 11\""));
		Assert.Equal(money + RateMenu.RateReward, Settings.money);
		Harness.NoErrors();
	}

	/// <summary>Logs in on the main menu of a new save and saves 4321 coins to the datastore by pausing.</summary>
	static void SaveProfile(string store)
	{
		Harness.Start(datastore: store);
		Harness.TapOn("\"Login\"");
		Harness.Wait(1f);
		// Login must succeed with no network check failing; the Login button then disappears.
		Assert.True(FacebookController.instance.IsLoggedIn());
		Assert.Null(Harness.Find("\"Login\""));
		Settings.money = 4321;
		// Pausing writes the profile to the datastore file, which must then hold the new coin
		// count.
		EngineHost.Pause(true);
		Assert.Contains("4321", File.ReadAllText(store));
	}

	[Fact]
	public void FacebookLoginSavesTheProfileOnPauseAndLoadsItOnANewSave()
	{
		string store = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid() + ".json");
		try {
			SaveProfile(store);
			// Start logs the SDK out and clears IsInitialized; the second build below runs with
			// the SDK already initialized by the first.
			Harness.Start(datastore: store);
			// The scene built again finds the SDK initialized.
			EngineHost.Reset();
			PlayerScene.Build();
			EngineHost.Run(0.5f);
			// A new save starts with 100 coins; logging in replaces them with the 4321 saved in
			// the datastore.
			Assert.Equal(100, Settings.money);
			Harness.TapOn("\"Login\"");
			Harness.Wait(1f);
			Assert.True(FacebookController.instance.IsLoggedIn());
			Assert.Equal(4321, Settings.money);
			Harness.NoErrors();
		} finally {
			File.Delete(store);
		}
	}

	static void QuickTaps()
	{
		for (int i = 0; i < 5; i++)
			Harness.Tap(540, 300);
	}

	[Fact]
	public void QuickTapsOpenTheCheatMenuOnlyInADevBuild()
	{
		Harness.Start(live: false);
		QuickTaps();
		Assert.Contains("Unlock all levels", EngineHost.guiLabels);
		int money = Settings.money;
		// PressGUI queues the button; the extra frame lets its action run before the coins are
		// checked.
		EngineHost.PressGUI("Inject capital (999)");
		EngineHost.Frame();
		Assert.Equal(money + 999, Settings.money);
		// Start defaults to a live build, where the same five taps open nothing.
		Harness.Start();
		QuickTaps();
		Assert.Empty(EngineHost.guiLabels);
		Harness.NoErrors();
	}

	[Fact]
	public void NotImplementedSceneShowsInDevelopmentAndReturnsToTheMap()
	{
		Map(0);
		// The callback destroys the map and then calls the action it is given, so no level icon
		// remains while the placeholder scene shows.
		ScenePassageController.instance.LoadScene<NotImplementedController>(a => { SelectLocationController.instance.Destroy(); a(); });
		Harness.Wait(0.5f);
		Assert.NotNull(Harness.Find("\"In development\""));
		Assert.Null(Harness.Find("LevelIcon"));
		// After its delay the placeholder returns to a newly built map.
		Harness.Wait(2f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		Assert.NotNull(Harness.Find("LevelIconUnlocked"));
		Harness.NoErrors();
	}

	[Fact]
	public void LoginOnTheMapShowsInviteAndRebuildsTheMapWithTheLoadedProfile()
	{
		string store = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid() + ".json");
		try {
			SaveProfile(store);
			Map(0, datastore: store);
			// A level started from the map and left: the map it started from is gone.
			Harness.TapOn("\"Play\"");
			Harness.Wait(4f);
			Harness.Escape();
			Harness.Wait(1f);
			Harness.TapOn("\"Back\"");
			Harness.TapOn("\"Login\"");
			Harness.Wait(1f);
			// Login must rebuild the current map rather than the destroyed one, without a second
			// scene load overlapping the first.
			Assert.DoesNotContain("already loading a scene", Harness.log.ToString());
			Assert.Equal("SelectLocationController", Harness.Scene);
			Assert.NotNull(Harness.Find("\"Invite\""));
			Assert.NotNull(Harness.Find("text \"4321\""));
			Harness.NoErrors();
		} finally {
			File.Delete(store);
		}
	}

	[Fact]
	public void OfflineTheMapsFacebookButtonShowsAnErrorAndDoesNotLogIn()
	{
		Map(0);
		// Set after Map so only the login runs offline; Harness.Start clears the variable for
		// later tests.
		Environment.SetEnvironmentVariable("WORDGAME_OFFLINE", "1");
		Harness.TapOn("\"Back\"");
		Harness.TapOn("\"Login\"");
		Harness.Wait(1f);
		Assert.NotNull(Harness.Find("Internet connection"));
		Assert.False(FacebookController.instance.IsLoggedIn());
		Harness.NoErrors();
	}

	/// <summary>How far a downward drag moved the map on screen.</summary>
	static float Scrolled()
	{
		// EggWorld is read before and after the same 400-pixel downward drag, so the difference is
		// the map's own movement.
		float y = Harness.CentreOf("EggWorld").y;
		Harness.Drag(new Vector2(540, 600), new Vector2(540, 1000));
		return Harness.CentreOf("EggWorld").y - y;
	}

	[Fact]
	public void MenusHoldTheMapScrollingUntilTheyClose()
	{
		Map(0);
		// Map(0) leaves the Level 1 panel open, and it must block scrolling.
		Assert.Equal(0f, Scrolled());
		Harness.TapOn("\"Back\"");
		Harness.TapOn("Buttons/Options");
		Harness.TapOn("\"About\"");
		Assert.Equal(0f, Scrolled());
		Harness.TapOn("\"Back\"");
		Assert.True(Scrolled() > 300f);
		Harness.TapOn("Buttons/Bank");
		// Buying fails by default; OK closes only the failure message, so the bank stays open and
		// still blocks scrolling.
		Harness.TapOn("\"Buy\"");
		Harness.TapOn("\"OK\"");
		Assert.Equal(0f, Scrolled());
		Harness.TapOn("\"Back\"");
		Assert.True(Scrolled() > 300f);
		Harness.NoErrors();
	}

	[Fact]
	public void EscapeInALevelClosesTheOpenMenuBeforeLeaving()
	{
		Harness.Start();
		Harness.SkipTutorials();
		Harness.PlayNextLevel();
		Harness.TapOn("Buttons/Options");
		// The first Escape only closes the options menu; the level keeps running until the second.
		Harness.Escape();
		Assert.Null(Harness.Find("\"Continue\""));
		Harness.Wait(0.5f);
		Assert.Equal("GameController", Harness.Scene);
		Harness.Escape();
		Harness.Wait(0.5f);
		Assert.Equal("SelectLocationController", Harness.Scene);
		Harness.NoErrors();
	}

	[Fact]
	public void RatePromptDismissedByEscapeOpensTheNextLevelAndIsNotOfferedAgain()
	{
		Map(5);
		int money = Settings.money;
		// Escape dismisses the prompt without a reward and leaves DidRateGame at 0, but the level
		// panel still opens.
		Harness.Escape();
		Assert.Null(Harness.Find("Rate the game"));
		Assert.NotNull(Harness.Find("\"Level 6\""));
		Assert.Equal(0, PlayerPrefs.GetInt("DidRateGame", 0));
		Harness.Escape();
		Harness.Escape();
		Harness.TapOn("\"Play\"");
		Harness.Wait(1f);
		// The prompt must not return even though DidRateGame was never set.
		Assert.Null(Harness.Find("Rate the game"));
		Assert.Equal(money, Settings.money);
		Harness.NoErrors();
	}
}
