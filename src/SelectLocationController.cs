/*
 * Builds the level-select map: four world backgrounds stacked bottom to top, one icon per level
 * placed from a fixed offset table, clouds, fog over worlds beyond the first unfinished level, a
 * bouncing arrow over that level, and a top bar with bank, options, achievements, Facebook and
 * reward-video buttons. The constructor registers Update and FixedUpdate, sets up shared
 * controllers and calls Create, which builds everything in order (worlds, levels, decoration,
 * scroll bounds, camera, arrow, interface) and finally queues the ad check and auto-opening of the
 * next level. Level icons feed Settings from per-world text files when the player starts a level.
 * Destroy must run before the scene changes so event subscriptions and shared state are released.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectLocationController{

	/// <summary>
	/// Set by the constructor to the most recently built map.
	/// </summary>
	public static SelectLocationController instance;
	private GUIObject toAnimateSelection;
	private bool isAnimateSelectionUp;

	/// <summary>
	/// Hooks this instance into the update loop before building anything, so the arrow animation
	/// and scrolling run from the first frame after Create.
	/// </summary>
	public SelectLocationController(){


		instance = this;

		UpdateController.toUpdate = Update;
		UpdateController.toFixedUpdate = FixedUpdate;

		Settings.scene = Settings.Scene.Menu;

		AnimationBox.LoadAnimations();
		AnimationController.Create();
		new GamePullController();
		new GUIController();

		Create();
	
	}

	/// <summary>
	/// Per-level icon positions in meters, relative to the bottom edge of each world background and
	/// indexed by level number within the world, so Settings.GetNumLevelsPerWorld must not exceed
	/// these 25 entries.
	/// </summary>
	private Vector2[] levelIconOffsets = new [] {
		new Vector2(3f, 4.14f),
		new Vector2(4.9f, 6.34f),
		new Vector2(4.2f, 9.24f),
		new Vector2(1f, 10.64f),
		new Vector2(-2.8f, 11.04f),
		new Vector2(-6.5f, 11.44f),
		new Vector2(-9f, 13.54f),
		new Vector2(-8.9f, 16.94f),
		new Vector2(-5.9f, 18.44f),
		new Vector2(-2f, 17.94f),
		new Vector2(2f, 17.24f),
		new Vector2(6f, 16.84f),
		new Vector2(8.9f, 18.94f),
		new Vector2(8.8f, 22.64f),
		new Vector2(5.8f, 24.84f),
		new Vector2(2f, 26f),
		new Vector2(-1.7f, 26.84f),
		new Vector2(-5.1f, 27.94f),
		new Vector2(-7.15f, 30.64f),
		new Vector2(-4.8f, 32.94f),
		new Vector2(-0.7f, 32.64f),
		new Vector2(3.5f, 32.24f),
		new Vector2(4.5f, 34.64f),
		new Vector2(1.4f, 36.24f),
		new Vector2(-0.8f, 38.64f)
	};

	/// <summary>
	/// Static so it survives scene reloads: the nextLevel callback sets it before the map is
	/// reloaded, and OpenNextLevel clears it after auto-opening one level.
	/// </summary>
	public static bool openNextLevel = true;
	private GUIObject arrow;
	private Vector2 arrowStartPosition;
	private Vector2 arrowStartSize;
	private GUIButton openNextLevelButton;

	private Vector2 highestLevelPos;
	private GUIObject highestLevelIcon;
	/// <summary>
	/// Index of the world containing the first level without stars; worlds above it are covered by
	/// fog.
	/// </summary>
	private int highestUnlockedWorld;
	private bool foundHighestLevel;
	/// <summary>
	/// Carried across all CreateLevels calls, so once it turns true every later level, including
	/// those in later worlds, gets a locked icon.
	/// </summary>
	private bool locked;

	/// <summary>
	/// Running count of levels over all worlds, used to store a zero-based global index of the
	/// first unfinished level.
	/// </summary>
	private int levelCount;

	private float backgroundSizeX;
	private float mapHeight;



	/// <summary>
	/// Returns null for a locked level, which only draws a static image; for an unlocked level it
	/// returns a button whose click opens the level info menu.
	/// </summary>
	private GUIButton CreateLevelIcon(bool locked, float x, float y, int location, int number, GameController.LevelTargets targets, int record, int stars, Actions.VoidInt onStartLevel){

		float layersDifference = 0f;

		if (locked){

			Vector2 pos = new Vector2(x, y);

			GUIImage image = new GUIImage(true);
			image.layer = -4f - layersDifference;
			image.texture = ResourcesController.Load("Textures/Interface/Map/LevelIconLocked", false) as Texture;
			image.sizeInMeters = new Vector2(2f, 2f);
			image.positionInMeters = pos;

			return null;

		}


		else {

			GUIButton button = new GUIButton(true);
			button.layer = -4f - layersDifference;
			button.texture = ResourcesController.Load("Textures/Interface/Map/LevelIconUnlocked", false) as Texture;
			button.sizeInMeters = new Vector2(2f, 2f);
			button.positionInMeters = new Vector2(x, y);

			// Labels the icon with a one-based global level number; for example location 2, level
			// 4 and 25 levels per world gives 2*25+4+1 = 55.
			GUIText text = new GUIText((location * Settings.GetNumLevelsPerWorld() + number + 1).ToString(), -3f - layersDifference, button.positionInMeters + new Vector2(0f, 0.2f), new Vector2(0.16f, 0.1f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter, false);

			Actions.VoidVoid onClick = delegate(){

				// The info menu receives the zero-based global index; its first callback starts
				// the level, its second restores scrolling when the menu closes.
				new LevelInfoMenu(location * Settings.GetNumLevelsPerWorld() + number, targets, record, stars, delegate(){

					Settings.location = (Settings.Location)location;

					// Fills Settings with this level's parameters before the scene change below
					// reads them.
					onStartLevel(number);

					// Stored so the game scene can restart the same level; this map is destroyed
					// before the new scene continues loading.
					Settings.replayLevel = delegate(){

						ScenePassageController.instance.LoadScene<GameController>(delegate(Actions.VoidVoid a) { Destroy(); a(); });

					};

					Settings.replayLevel();


					// Stored for finishing a level: flags the map to auto-open the next level and
					// reloads this scene unless a menu was open and got removed instead.
					Settings.nextLevel = delegate(){

						openNextLevel = true;

						if (!UpdateController.RemoveMenus()) {
							
							ScenePassageController.instance.LoadScene<SelectLocationController>(delegate(Actions.VoidVoid a) { GamePullController.Destroy(); a(); });
						
						}

					};	


				},
				delegate(){

					RestoreScrollBounds();

				},
				0f);
		
			};
			button.OnClick = onClick;
			button.isStatic = true;
	

			return button;

		}

	}



	/// <summary>
	/// Reads the level file for one world and creates its icons, updating the shared lock,
	/// highest-level and level-count state as it goes.
	/// </summary>
	private void CreateLevels(int location, float baseY){

		// Load levels file for this location
		string rawFile = ((TextAsset)ResourcesController.Load((location + 1) + string.Empty, false)).text;
		// Each line describes one level as '|'-separated fields: [0] words added on start, [1]
		// empty chance, [2] three '&'-separated star thresholds, [3] level targets, [4]
		// '&'-separated "x_y" blocker cells, [5] '&'-separated hint cooldowns and an optional [6]
		// "moveLimit&cost&award".
		string[] rawLines = rawFile.Split('\n');

		// Create a list of levels for each line
		List<List<string>> levelParams = new List<List<string>>();
		for (int i = 0; i < rawLines.Length; i++) {
			levelParams.Add(new List<string>(rawLines[i].Split('|')));
		}

		// Run through levels
		for (int i = 0; i < Settings.GetNumLevelsPerWorld(); i++){

			levelCount++;

			int record = Settings.GetRecordPoints((Settings.Location)location, i);

			float iconX = levelIconOffsets[i].x;
			float iconY = baseY + levelIconOffsets[i].y;
			// The icon uses the lock state from before this level's check, so the first level
			// without stars is still created unlocked and only levels after it are locked.
			GUIButton button = CreateLevelIcon(locked, iconX, iconY, location, i, new GameController.LevelTargets(levelParams[i][3]), record, Settings.GetRecordStars((Settings.Location)location, i), delegate(int chosenLevel){
			
				Settings.level = chosenLevel;
				Settings.levelTargets = new GameController.LevelTargets(levelParams[chosenLevel][3]);
				Settings.wordsToAddOnStart = float.Parse(levelParams[chosenLevel][0]);
				Settings.emptyChance = float.Parse(levelParams[chosenLevel][1]);

				string[] boardBarPoints = levelParams[chosenLevel][2].Split('&');
				Settings.pointsToStars = new Vector3(float.Parse(boardBarPoints[0]), float.Parse(boardBarPoints[1]), float.Parse(boardBarPoints[2]));

				// Parse blockers
				Settings.blockers = new List<Vector2>();
				string[] rawBlockers = levelParams[chosenLevel][4].Split('&');
				for (int j = 0; j < rawBlockers.Length; j++){
					// Entries without exactly one '_' are skipped, so an empty blocker field
					// yields no blockers.
					if (rawBlockers[j].Split('_').Length != 2) continue;
					Settings.blockers.Add(new Vector2(int.Parse(rawBlockers[j].Split('_')[0]), int.Parse(rawBlockers[j].Split('_')[1])));
				}

				// Parse hint cooldowns
				Settings.hintCooldowns = new List<float>();
				string[] rawHintCooldowns = levelParams[chosenLevel][5].Split('&');
				for (int j = 0; j < rawHintCooldowns.Length; j++) {
					// Empty entries are skipped so a blank hint field does not reach float.Parse.
					if (rawHintCooldowns[j] == string.Empty) continue;
					Settings.hintCooldowns.Add(float.Parse(rawHintCooldowns[j]));
				}
				Settings.emptyChance = float.Parse(levelParams[chosenLevel][1]);

				// Parse move limit extra params
				if (levelParams[chosenLevel].Count >= 7){
					string[] rawExtraParams = levelParams[chosenLevel][6].Split('&');
					Settings.moveLimit = int.Parse(rawExtraParams[0]);
					Settings.buyMovesCost = int.Parse(rawExtraParams[1]);
					Settings.buyMovesAward = int.Parse(rawExtraParams[2]);
				}
				else {
					// Levels without the seventh field fall back to a two-move limit and a
					// purchase of two moves for 2000.
					Settings.moveLimit = 2;
					Settings.buyMovesCost = 2000;
					Settings.buyMovesAward = 2;
				}


			});

			int stars = Settings.GetRecordStars((Settings.Location)location, i);
			// With the unlock-all cheat this never runs, so every icon stays unlocked and
			// highestLevelPos keeps its default of (0, 0).
			if (stars == 0 && !locked && !CheatController.unlockAllLevels) {
				highestLevelPos = new Vector2(iconX, iconY);
				locked = true;
			}

			// Mark the highest level
			if (stars == 0 && !foundHighestLevel) {
				foundHighestLevel = true;
			
				// Stores levelCount - 1, the zero-based global index; for example, if the first
				// world has N levels all starred and the second world's level 2 has none, N + 2 is
				// stored.
				PlayerPrefs.SetInt("AnalyticsHighestLevel", (levelCount - 1));
				PlayerPrefs.Save();

				openNextLevel = true;
				// Kept so OpenNextLevel can simulate a click on this icon and open its info menu
				// without player input.
				openNextLevelButton = button;
				highestUnlockedWorld = location;

			}
			
		}
	}





	/// <summary>
	/// Resets the slide limits to half the map height and the camera width to the stored background
	/// width; called at creation and whenever a menu closes.
	/// </summary>
	private void RestoreScrollBounds(){

		float halfMapHeight = mapHeight / 2f;

		new SlideController(new Vector2(0f, 0f), new Vector2(halfMapHeight, halfMapHeight), SlideController.Mode.Slide, 3);

		CameraController.ResizeCamera(backgroundSizeX);

	}

	/// <summary>
	/// A profile update reloads the whole map so locks and stars are rebuilt from the new data.
	/// </summary>
	private void OnProfileUpdated(){

		ScenePassageController.instance.LoadScene<SelectLocationController>(delegate(Actions.VoidVoid a) { Destroy(); a(); });

	}

	/// <summary>
	/// Order matters: the level pass must finish before fog, arrow and camera use
	/// highestUnlockedWorld, foundHighestLevel and highestLevelPos.
	/// </summary>
	private void Create(){

		BackendController.instance.ProfileUpdatedEvent += OnProfileUpdated;

		if (AudioController.instance != null) {
			AudioController.instance.UnPauseAudio(MainMenuController.instance.themeMusic);
		}
		toAnimateSelection = null;
		isAnimateSelectionUp = true;

		float layersDifference = 3.5f;

		// Init levels
		string[] worldFileNames = new string[]{"EggWorld", "BunnyWorld", "ButterflyWorld", "FlowerWorld" };
		List<GUIButton> worlds = new List<GUIButton>();
		mapHeight = 0f;
		
		for (int i = 0; i < 4; i++) {

			GUIButton world = new GUIButton(true);
			world.layer = -2f - layersDifference;
			world.texture =  ResourcesController.Load("Textures/Interface/Map/" + worldFileNames[i], false) as Texture;
			// The size is read back right after this assignment, so the widths and heights used
			// below come from the GUIButton, not from these values.
			world.sizeInMeters = new Vector2(-1f, -1f);
			world.isStatic = true;
			// The camera width is set to three quarters of the first world's width.
			if (i == 0) backgroundSizeX = world.sizeInMeters.x * 0.75f;

			mapHeight += world.sizeInMeters.y;
			worlds.Add(world);
		}
		// Ten extra meters on top leave room for the clouds and "Coming Soon" text above the last
		// world.
		mapHeight += 10f;

		float summedWorldHeights = 0f;

		for (int i = 0; i < 4; i++){
			// Stacks worlds upward from the map's bottom edge at -mapHeight/2; for example with
			// four 40 m worlds mapHeight is 170, world 0 is centered at -65 and its levels start
			// at -85, world 1 is centered at -25.
			worlds[i].positionInMeters = new Vector2(0f, mapHeight / -2f + worlds[i].sizeInMeters.y/ 2f + summedWorldHeights);
			CreateLevels(i, worlds[i].positionInMeters.y - worlds[i].sizeInMeters.y / 2f);
			summedWorldHeights += worlds[i].sizeInMeters.y;
		}


		// Create clouds
		GUIImage cloud1 = new GUIImage("Textures/Interface/Map/Cloud1", -4.1f, new Vector2(1.4f, mapHeight / 2f - 7.3f), new Vector2(10f, 10f), true);
		GUIImage cloud2 = new GUIImage("Textures/Interface/Map/Cloud2", -4.1f, new Vector2(-6.1f, mapHeight / 2f - 7.3f), new Vector2(11f, 10f), true);
		GUIImage cloud3 = new GUIImage("Textures/Interface/Map/Cloud3", -4.1f, new Vector2(6.5f, mapHeight / 2f - 7.4f), new Vector2(11f, 10f), true);

		GUIImage cloud4 = new GUIImage("Textures/Interface/Map/Cloud1", -4.1f, new Vector2(-9.4f, mapHeight / 2f - 3.5f), new Vector2(13f, 13f), true);
		GUIImage cloud5 = new GUIImage("Textures/Interface/Map/Cloud2", -4.1f, new Vector2(7f, mapHeight / 2f - 3f), new Vector2(11f, 10f), true);
		GUIImage cloud6 = new GUIImage("Textures/Interface/Map/Cloud3", -4.1f, new Vector2(0f, mapHeight / 2f - 4f), new Vector2(11f, 10f), true);

		// Create blocking foam
		for (int i = 0; i < 4; i++) {

			// Skip for this world if level is unlocked, and for every world when all levels have stars
			if (i <= highestUnlockedWorld || !foundHighestLevel) continue;

			int numberOfFoamlingsPerWorld = 30;
			Vector2 worldSize = worlds[i].sizeInMeters;
			float worldHeight = worldSize.y;

			for (int j = 0; j < numberOfFoamlingsPerWorld; j++) {

				float xPos = UnityEngine.Random.Range(worldSize.x / -2f, worlds[i].sizeInMeters.x / 2f);
				// Spreads the 30 fog clouds evenly up the world's height, raised 6 meters, with a
				// random horizontal position.
				float yPos = j * (worldHeight / numberOfFoamlingsPerWorld) + worlds[i].positionInMeters.y - (worlds[i].sizeInMeters.y / 2f);
				yPos += 6f;
				// The integer Random.Range excludes its upper bound, so only Cloud1 or Cloud2 is
				// chosen.
				int index = UnityEngine.Random.Range(1, 3);

				GUIImage image = new GUIImage("Textures/Interface/Map/Cloud" + index.ToString(), -3f, new Vector2(xPos, yPos), new Vector2(15f, 15f), true);
	
			}
		}


		// Create Coming Soon text
		GUIText comingSoonText = new GUIText("Coming Soon", -4f, new Vector2(0f, mapHeight / 2f - 6f), new Vector2(0.2f, 0.2f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter, false);
		comingSoonText.rotation = -10f;
		comingSoonText.textColor = new Color(0.19f, 0.21f, 0.21f, 1f);


		// Set scroll view limits
		RestoreScrollBounds();

		// Init arrow
		arrowStartPosition = highestLevelPos + new Vector2(0f, 4f);
		// Camera limits keep the view inside the map; for a 170 m map and a 20 m view the camera
		// center ranges from -75 to 75.
		float minCameraY = -(mapHeight - CameraController.heightInMeters) / 2f;
		float maxCameraY = (mapHeight - CameraController.heightInMeters) / 2f;
		// Deferred by a zero-delay timer, then jumps to the bottom before clamping onto the first
		// unfinished level.
		UpdateController.Timer(0.0f, delegate() {
			CameraController.cameraPosition = new Vector2(0f, minCameraY);
			CameraController.cameraPosition = new Vector2(0f, Mathf.Clamp(highestLevelPos.y, minCameraY, maxCameraY));

		});
		// Created after arrowStartPosition and arrowStartSize are known, since FixedUpdate
		// positions and scales it from those values.
		arrow = new GUIImage(true);
		arrow.layer = 2.5f - layersDifference;
		arrow.texture = ResourcesController.Load("Textures/Interface/Map/Arrow", false) as Texture;
		arrow.sizeInMeters = new Vector2(4f, 4f);
		arrowStartSize = arrow.sizeInMeters;

		// Interface
		CreateInterface();

		// After a short delay, shows a banner from global level 5 and an interstitial from level
		// 3, auto-opening the next level only after the interstitial returns.
		UpdateController.Timer(0.1f, delegate(){

			if (AdsControllerNew.instance.AdsEnabled()) {
				int highestLevel = PlayerPrefs.GetInt("AnalyticsHighestLevel", 0);
				if (highestLevel >= 5) {
					AdsControllerNew.instance.ShowBanner();
				}
				if (highestLevel >= 3) {
					AdsControllerNew.instance.ShowInterstitial(delegate(int result) {
						OpenNextLevel();
					});
				} else {
					OpenNextLevel();
				}
			} else {
				OpenNextLevel();
			}
			
		});
		
	}

	/// <summary>
	/// Refreshes the coin label; does nothing after Destroy has cleared the reference.
	/// </summary>
	public void UpdateBank(){
		if (moneyText != null) {
			moneyText.text = Settings.money.ToString();
		}
	}

	/// <summary>
	/// Shows the rating menu once per multiple of five of the stored highest level, for example at
	/// 10 it writes "RateCountFor10", and never after the game has been rated.
	/// </summary>
	private bool RatePrompt(){
		int highestLevel = PlayerPrefs.GetInt("AnalyticsHighestLevel", 0);
		if (highestLevel > 0 && highestLevel % 5 == 0 && PlayerPrefs.GetInt("RateCountFor" + highestLevel.ToString(), 0) <= 0 && PlayerPrefs.GetInt("DidRateGame", 0) <= 0) {
			PlayerPrefs.SetInt("RateCountFor" + highestLevel.ToString(), 1);
			// Closing the menu calls OpenNextLevel again; the key written above makes RatePrompt
			// return false that time, so the level opens.
			new RateMenu(delegate() {
				UpdateBank();
				OpenNextLevel();
			}, -5f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Auto-opens the info menu of the first unfinished level at most once per true value of
	/// openNextLevel; nothing opens when every level has stars because the button stays null.
	/// </summary>
	private void OpenNextLevel(){

		//Give a chance to show the rate prompt when changing locations
		if (RatePrompt()) {
			return;
		}

		if (!openNextLevel) {
			return;
		}

		openNextLevel = false;

		if (openNextLevelButton != null) {
			openNextLevelButton.OnClick();
			openNextLevelButton = null;
		}
		

	}

	private GUIText moneyText;
	private GUIText inviteText;
	private GUIButton facebookButton;

	/// <summary>
	/// Builds the top-bar interface; each button swaps to a "Pushed" texture on press and back on
	/// release.
	/// </summary>
	private void CreateInterface(){

		float layersDifference = 1.5f;

		// Create background
		new GUIImage("Textures/Interface/Map/TopBar", 540f, 72.5f, null, null, 1080f, 149f, -1f - layersDifference, true);

		// Create money at top left
		moneyText = new GUIText(Settings.money.ToString(), 140f, 60f, null, null, new Vector2(12f, 12f), GUIText.FontName.Font5, 0f - layersDifference, TextAnchor.MiddleLeft, true, false);
		moneyText.textColor = new Color(0.19f, 0.21f, 0.21f, 1f);
		// Create bank button at top left
		GUIButton bank = new GUIButton("Textures/Interface/Buttons/Bank", 400f, 60f, null, null, 90f, 90f, 0f - layersDifference, true, null, null, null, null);
		bank.OnClick = delegate{

			// The bank menu updates the coin label on purchase and restores scrolling when closed.
			new BankMenu(delegate{

				moneyText.text = Settings.money.ToString();

			},
			delegate{

				RestoreScrollBounds();

			}, 0f);

		};

		bank.OnButtonDown = delegate{

			bank.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/BankPushed") as Texture;

		};
		bank.OnButtonUp = delegate{

			bank.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/Bank") as Texture;

		};

		// Create options icon
		GUIButton options = new GUIButton("Textures/Interface/Buttons/Options", 1000f, null, null, 230f, 125f, 125f, 0f - layersDifference, true, null, null, null, null);

		options.OnClick = delegate(){

			new OptionsMenu("About", "Back",
			delegate(){

				new AboutMenu(delegate{


				}, -4f);

			},
			delegate(){

				RestoreScrollBounds();

			}, -2f, false, true);
			};
		
		options.OnButtonDown = delegate{

			options.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/OptionsPushed") as Texture;

		};
		options.OnButtonUp = delegate{

			options.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/Options") as Texture;

		};

		// Create achievments icon
		float achYOffset = 220f;


		GUIText achievmentsText = new GUIText("Achievements", null, 55f, 30f + achYOffset, null, new Vector2(7f, 7f), GUIText.FontName.Font5, 0.1f - layersDifference, TextAnchor.MiddleRight, true, false);
		achievmentsText.textColor = new Color(0.19f, 0.21f, 0.21f, 1f);


		GUIImage trophy = new GUIImage("Textures/Interface/Achievments/Trophy", null, 55f, 330f + achYOffset, null, 80f, 80f, 0.1f - layersDifference, true);

		GUIButton achievmentsButton = new GUIButton("Textures/Interface/Buttons/GoldButton", null, 60f, 195f + achYOffset, null, 370f, 120f, 0f - layersDifference, true, null, null, null, null);
		achievmentsButton.OnClick = delegate{

			// Leaving for the achievements scene destroys this map first, as every scene change
			// here does.
			ScenePassageController.instance.LoadScene<AchievmentController>(delegate(Actions.VoidVoid a) { Destroy(); a(); });

		};

		achievmentsButton.OnButtonDown = delegate{

			achievmentsButton.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/GoldButtonPushed") as Texture;

		};
		achievmentsButton.OnButtonUp = delegate{

			achievmentsButton.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/GoldButton") as Texture;

		};

		// Create Facebook Invite Button
		if (inviteText == null && facebookButton == null) {
			inviteText = new GUIText(!FacebookController.instance.IsLoggedIn() ? "Login" : "Invite", null, 55f, 95f, null, new Vector2(7f, 7f), GUIText.FontName.Font5, 1f - layersDifference, TextAnchor.MiddleCenter, true, false);
			inviteText.textColor = new Color(1.00f, 1.00f, 1.00f);

			facebookButton = new GUIButton("Textures/Interface/Buttons/FBButton", null, 60f, 110f, null, 200f, 120f, 0f - layersDifference, true, null, null, null, null);
			// Without an internet connection only an error popup appears; otherwise it invites
			// when logged in and starts login when not.
			facebookButton.OnClick = () => {
				if (!BackendController.HasInternet()) {
					new MessagePopupMenu("Error", "Internet connection\nunavailable.", null, 10f);
					return;
				}
				if (FacebookController.instance.IsLoggedIn()) {
					FacebookController.instance.Invite((bool success) => {});
				} else {
					FacebookController.instance.CallFBLogin();
				}
			};
			facebookButton.OnButtonDown = delegate{

				facebookButton.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/FBButtonPushed") as Texture;

			};
			facebookButton.OnButtonUp = delegate{

				facebookButton.texture = ResourcesController.LoadIgnore("Textures/Interface/Buttons/FBButton") as Texture;

			};
		}

		// Removed again in Destroy.
		FacebookController.instance.LoginEvent += this.OnFacebookLogin;

		// Create Coin Video Button
		if (AdsControllerNew.instance.CanShowCoinsVideo()) {

			float xOffset = 90f;
			float yOffset = 235f;

			GUIText videoText = new GUIText("Free Coins", xOffset, 280f, null, null, new Vector2(4.75f, 4.75f), GUIText.FontName.Font5, 1 - layersDifference, TextAnchor.MiddleCenter, true, false);
			videoText.textColor = new Color(0.19f, 0.21f, 0.21f, 1f);

			GUIButton videoButton = new GUIButton("Textures/Interface/Buttons/AdButton", xOffset, yOffset, null, null, 150f, 150f, 0f - layersDifference, true, null, null, null, null);

			videoButton.OnButtonDown = () => {
				videoButton.textureName = "Textures/Interface/Buttons/AdButtonPushed";
			};
			videoButton.OnButtonUp = () => {
				videoButton.textureName = "Textures/Interface/Buttons/AdButton";
			};

			videoButton.OnClick = delegate() {
				Debug.Log("Showing Coins video");

				// A positive reward adds coins and removes the video button and its label from
				// this map.
				AdsControllerNew.instance.ShowCoinsVideo((int result) => {
					Debug.Log("Coins video callback: " + result);
					if (result > 0) {
						Settings.money += result;
						if (moneyText != null) moneyText.text = Settings.money.ToString();
						videoButton.Destroy();
						videoText.Destroy();
					}
				});
			};
		}

	}

	/// <summary>
	/// Relabels the Facebook button from the current login state, ignoring the callback's
	/// arguments.
	/// </summary>
	private void OnFacebookLogin(bool success, string token) {
		if (inviteText != null) {
			inviteText.text = !FacebookController.instance.IsLoggedIn() ? "Login" : "Invite";
			inviteText.text = !FacebookController.instance.IsLoggedIn() ? "Login" : "Invite";
		}
	}

	/// <summary>
	/// Bounces the arrow with a sine wave, holding it at the bottom while squashing it vertically.
	/// </summary>
	private void FixedUpdate(float deltaTime){

		float arrowSpeed = 4f;
		float timeWhenDown = 0.4f * arrowSpeed;
		// Phase repeats every 2π + 1.6, the extra 1.6 being the pause at the bottom.
		float x = (UpdateController.timeSinceLevelLoad * arrowSpeed) % ((Mathf.PI * 2f) + timeWhenDown);
		float shape = Mathf.Sin(x);
		float expandFactorBack = 0.5f;
		float expandFactorFront = 0.5f;


		// The window spans 1.5π - 0.5 to 1.5π + 2.1, 2.6 units wide; across it the sine term rises
		// 0 to 1 and back, so the height shrinks at most to 1 - 1/3.5 ≈ 71% of its start.
		if (x >= Mathf.PI * 1.5f - expandFactorBack && x <= Mathf.PI * 1.5f + timeWhenDown + expandFactorFront) {
			shape = -1f;
			arrow.sizeInMeters = new Vector2(arrowStartSize.x, arrowStartSize.y * (1f - Mathf.Sin((x - (Mathf.PI * 1.5f - expandFactorBack)) * Mathf.PI / (timeWhenDown + expandFactorBack + expandFactorFront)) / 3.5f));
		}
		if (x > Mathf.PI * 1.5f + timeWhenDown + expandFactorFront) {
			// Shifting by the pause length resumes the wave where it stopped at the bottom.
			shape = Mathf.Sin(x - timeWhenDown);
		}
		// Lowers the arrow by half the height it lost, so the squash pulls toward its lower side.
		arrow.positionInMeters = arrowStartPosition + new Vector2(0f, shape - (arrowStartSize.y - arrow.sizeInMeters.y) / 2f);

	}


	/// <summary>
	/// Releases subscriptions and shared state; scene-change callbacks call it before continuing,
	/// and the cleared fields make later coin updates skip the label.
	/// </summary>
	public void Destroy(){

		FacebookController.instance.LoginEvent -= this.OnFacebookLogin;

		BackendController.instance.ProfileUpdatedEvent -= this.OnProfileUpdated;

		UpdateController.instance.starsParticles.SetActive(false);

		GamePullController.Destroy();

		inviteText = null;
		facebookButton = null;
		moneyText = null;

	}

	private void Update(float deltaTime){

		// Escape closes the top menu if one is open, otherwise returns to the main menu.
		if (Input.GetKeyDown(KeyCode.Escape) && BackendController.keyboardAllowed) {

			if (!UpdateController.RemoveMenus()) {
			
				ScenePassageController.instance.LoadScene<MainMenuController>(delegate(Actions.VoidVoid a) { Destroy(); a(); });
			
			}

		}

		AnimationController.Update(deltaTime);

		// Update Scroll
		SlideController.frictionDelta = (CameraController.widthInMeters / Screen.width);
		SlideController.instance.Update(deltaTime);

	}




}
