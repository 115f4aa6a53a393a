/*
 * Keeps a fixed list of achievements and the scene that shows them. Game code reports events
 * through AddProgress with a type and a param. Matches decides which achievements an event counts
 * for, and progress and done flags go straight into PlayerPrefs keyed by each id, with rewards
 * added to Settings.money. The list is built once on first use and is shared by the scene and
 * AddProgress. Building the controller registers its Update with UpdateController, sets up
 * animations, the object pool, the GUI and the camera, then lays out one row per achievement under
 * a slide controller; Back or Escape loads the location map.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements and their scene. The list is made in code; progress and state live in
/// PlayerPrefs "AchievmentProgress"+id and "AchievmentState"+id (1 = done), which BackendController
/// syncs. The scene, loaded from the map, lists every achievement with its progress and reward.
/// </summary>
public class AchievmentController {
	/// <summary>
	/// type "stars" (param null: stars gained), "tiles" (param "standard", "ice" or "legend": tiles
	/// removed), "word" (param the word to find), "length" (param the minimum length of a found
	/// word). descriptionKey, when set, names the translation used instead of description.
	/// </summary>
	public class Achievement {
		/// <summary>
		/// Suffix of both PlayerPrefs keys, so renaming an id starts that achievement's progress
		/// and done state again from zero.
		/// </summary>
		public string id;
		public string type;
		/// <summary>
		/// Its meaning depends on type; for "length" it must parse as an int, or Matches never
		/// counts the achievement.
		/// </summary>
		public string param;
		/// <summary>
		/// AddProgress never stores more than goal as progress.
		/// </summary>
		public int goal;
		public int reward;
		public string description;
		public string descriptionKey;

		public Achievement(string id, string type, string param, int goal, int reward, string description, string descriptionKey = null) {
			this.id = id;
			this.type = type;
			this.param = param;
			this.goal = goal;
			this.reward = reward;
			this.description = description;
			this.descriptionKey = descriptionKey;
		}

		public string GetDescription() {
			if(descriptionKey != null)
				return Settings.GetText(descriptionKey);
			return description;
		}

		/// <summary>
		/// Read from PlayerPrefs on each access, so a row shows the value from the moment the scene
		/// was built.
		/// </summary>
		public int progress {
			get { return PlayerPrefs.GetInt("AchievmentProgress" + id, 0); }
		}

		/// <summary>
		/// Only a stored 1 counts as done here, while AddProgress skips an achievement for any
		/// nonzero state.
		/// </summary>
		public bool isDone {
			get { return PlayerPrefs.GetInt("AchievmentState" + id, 0) == 1; }
		}
	}

	/// <summary>
	/// Set by the constructor, so it holds only the most recently built scene.
	/// </summary>
	public static AchievmentController instance;

	/// <summary>
	/// Null until first requested, then built once and shared. Its order is the row order in the
	/// scene and also the order in which AddProgress picks the first completion.
	/// </summary>
	static List<Achievement> achievements;

	public static List<Achievement> GetAchievementList() {
		if(achievements == null)
			CreateAchievements();
		return achievements;
	}

	/// <summary>
	/// Builds 49 entries: 10 stars, 8 standard tiles, 6 ice, 6 legend, 10 words and 9 length. Only
	/// the first entry of some groups has a translation key; the rest show their English
	/// description.
	/// </summary>
	static void CreateAchievements() {
		achievements = new List<Achievement>();

		achievements.Add(new Achievement("Stars1", "stars", null, 5, 50, "Collect 5\nstars", "Stars1Description"));
		achievements.Add(new Achievement("Stars2", "stars", null, 15, 100, "Collect 15\nstars"));
		achievements.Add(new Achievement("Stars3", "stars", null, 30, 150, "Collect 30\nstars"));
		achievements.Add(new Achievement("Stars4", "stars", null, 50, 200, "Collect 50\nstars"));
		achievements.Add(new Achievement("Stars5", "stars", null, 75, 300, "Collect 75\nstars"));
		achievements.Add(new Achievement("Stars6", "stars", null, 100, 400, "Collect 100\nstars"));
		achievements.Add(new Achievement("Stars7", "stars", null, 150, 500, "Collect 150\nstars"));
		achievements.Add(new Achievement("Stars8", "stars", null, 200, 750, "Collect 200\nstars"));
		achievements.Add(new Achievement("Stars9", "stars", null, 250, 1000, "Collect 250\nstars"));
		achievements.Add(new Achievement("Stars10", "stars", null, 300, 2000, "Collect all 300\nstars"));

		achievements.Add(new Achievement("Standart1", "tiles", "standard", 20, 50, "Collect 20\nletters", "Standart1Description"));
		achievements.Add(new Achievement("Standart2", "tiles", "standard", 100, 100, "Collect 100\nletters"));
		achievements.Add(new Achievement("Standart3", "tiles", "standard", 250, 150, "Collect 250\nletters"));
		achievements.Add(new Achievement("Standart4", "tiles", "standard", 500, 200, "Collect 500\nletters"));
		achievements.Add(new Achievement("Standart5", "tiles", "standard", 1000, 300, "Collect 1000\nletters"));
		achievements.Add(new Achievement("Standart6", "tiles", "standard", 2500, 500, "Collect 2500\nletters"));
		achievements.Add(new Achievement("Standart7", "tiles", "standard", 5000, 750, "Collect 5000\nletters"));
		achievements.Add(new Achievement("Standart8", "tiles", "standard", 10000, 1000, "Collect 10000\nletters"));

		achievements.Add(new Achievement("Ice1", "tiles", "ice", 10, 50, "Collect 10\nice letters"));
		achievements.Add(new Achievement("Ice2", "tiles", "ice", 50, 100, "Collect 50\nice letters"));
		achievements.Add(new Achievement("Ice3", "tiles", "ice", 150, 200, "Collect 150\nice letters"));
		achievements.Add(new Achievement("Ice4", "tiles", "ice", 500, 300, "Collect 500\nice letters"));
		achievements.Add(new Achievement("Ice5", "tiles", "ice", 1000, 500, "Collect 1000\nice letters"));
		achievements.Add(new Achievement("Ice6", "tiles", "ice", 2500, 1000, "Collect 2500\nice letters"));

		achievements.Add(new Achievement("Legend1", "tiles", "legend", 10, 50, "Collect 10\nlegend letters"));
		achievements.Add(new Achievement("Legend2", "tiles", "legend", 50, 100, "Collect 50\nlegend letters"));
		achievements.Add(new Achievement("Legend3", "tiles", "legend", 150, 200, "Collect 150\nlegend letters"));
		achievements.Add(new Achievement("Legend4", "tiles", "legend", 500, 300, "Collect 500\nlegend letters"));
		achievements.Add(new Achievement("Legend5", "tiles", "legend", 1000, 500, "Collect 1000\nlegend letters"));
		achievements.Add(new Achievement("Legend6", "tiles", "legend", 2500, 1000, "Collect 2500\nlegend letters"));

		// Word params are lower case because Matches lowers the found word before comparing.
		achievements.Add(new Achievement("Word1", "word", "cat", 1, 50, "Find word \nCAT", "Word1Description"));
		achievements.Add(new Achievement("Word2", "word", "egg", 1, 50, "Find word\nEGG"));
		achievements.Add(new Achievement("Word3", "word", "fun", 1, 50, "Find word\nFUN"));
		achievements.Add(new Achievement("Word4", "word", "food", 1, 50, "Find word\nFOOD"));
		achievements.Add(new Achievement("Word5", "word", "bunny", 1, 100, "Find word\nBUNNY"));
		achievements.Add(new Achievement("Word6", "word", "easter", 1, 100, "Find word\nEASTER"));
		achievements.Add(new Achievement("Word7", "word", "chick", 1, 100, "Find word\nCHICK"));
		achievements.Add(new Achievement("Word8", "word", "spring", 1, 150, "Find word\nSPRING"));
		achievements.Add(new Achievement("Word9", "word", "flower", 1, 150, "Find word\nFLOWER"));
		achievements.Add(new Achievement("Word10", "word", "basket", 1, 150, "Find word\nBASKET"));

		// Length params are minimums. A 6-letter word matches every entry in this group, while a
		// 4-letter word matches only the entries with 3 or 4.
		achievements.Add(new Achievement("Length1", "length", "4", 1, 50, "Find a word of\n4 letters"));
		achievements.Add(new Achievement("Length2", "length", "5", 1, 100, "Find a word of\n5 letters"));
		achievements.Add(new Achievement("Length3", "length", "6", 1, 150, "Find a word of\n6 letters"));
		achievements.Add(new Achievement("Length4", "length", "3", 100, 100, "Find 100\nwords"));
		achievements.Add(new Achievement("Length5", "length", "4", 50, 150, "Find 50 words of\n4+ letters"));
		achievements.Add(new Achievement("Length6", "length", "5", 25, 200, "Find 25 words of\n5+ letters"));
		achievements.Add(new Achievement("Length7", "length", "6", 10, 300, "Find 10 words of\n6 letters"));
		achievements.Add(new Achievement("Length8", "length", "3", 500, 300, "Find 500\nwords"));
		achievements.Add(new Achievement("Length9", "length", "3", 1000, 500, "Find 1000\nwords"));
	}

	static bool Matches(Achievement achievement, string type, string param) {
		if(achievement.type != type)
			return false;
		// Stars achievements ignore param, so every stars event counts toward all ten.
		if(type == "stars")
			return true;
		if(type == "tiles")
			return achievement.param == param;
		// A null word never matches. Only the found word is lowered, so "CAT" and "cat" both count
		// for Word1.
		if(type == "word")
			return param != null && achievement.param == param.ToLower();
		if(type == "length") {
			int minLength;
			// Here param is the found word itself and the achievement's param is the minimum
			// length; an achievement param that is not a number never matches.
			if(param == null || !int.TryParse(achievement.param, out minLength))
				return false;
			return param.Length >= minLength;
		}
		return false;
	}

	/// <summary>
	/// Adds amount to every unfinished achievement of that type and param. The first, in list
	/// order, that has reached its goal is marked done, pays its reward in coins and is returned;
	/// any other that has reached it is finished by a later call (amount 0 adds nothing). Else null.
	/// </summary>
	public static Achievement AddProgress(string type, string param, int amount) {
		Achievement completed = null;
		foreach(var achievement in GetAchievementList()) {
			if(!Matches(achievement, type, param))
				continue;
			if(PlayerPrefs.GetInt("AchievmentState" + achievement.id, 0) != 0)
				continue;
			// Example: a stars call of 20 with Stars1 and Stars2 both at 0 completes Stars1 at 5
			// and pays 50 coins. Stars2 is stored at 15, its goal, but stays open until the next
			// stars call.
			var progress = PlayerPrefs.GetInt("AchievmentProgress" + achievement.id, 0) + amount;
			if(progress >= achievement.goal) {
				// Capping keeps the stored value at goal even when one call overshoots it.
				progress = achievement.goal;
				if(completed == null) {
					PlayerPrefs.SetInt("AchievmentState" + achievement.id, 1);
					Settings.money += achievement.reward;
					Debug.Log("Achievement done: " + achievement.id + ", reward " + achievement.reward);
					completed = achievement;
				}
			}
			// Written for every matching open achievement, including those that reached their goal
			// without being completed in this call.
			PlayerPrefs.SetInt("AchievmentProgress" + achievement.id, progress);
		}
		return completed;
	}

	/// <summary>
	/// World units per row, and the height of the title band above the first row.
	/// </summary>
	const float rowHeight = 3.2f;
	const float titleHeight = 4f;

	public AchievmentController() {
		instance = this;
		// Replacing toUpdate makes this Update the one driven each frame; clearing toFixedUpdate
		// stops any earlier fixed-step callback.
		UpdateController.toUpdate = Update;
		UpdateController.toFixedUpdate = null;
		Settings.scene = Settings.Scene.Menu;
		AnimationBox.LoadAnimations();
		AnimationController.Create();
		new GamePullController();
		new GUIController();
		// The camera is sized before Create because Create reads heightInMeters to place the title
		// and the rows.
		CameraController.ResizeCamera(21.6f);
		Create();
	}

	/// <summary>
	/// The list starts at the top of the view (the camera starts at 0) and runs down; the slide
	/// limits keep the view between the top of the title and the last row.
	/// </summary>
	void Create() {
		var textColor = new Color(0.19f, 0.21f, 0.21f, 1f);
		// On a 1080x1920 screen with width 21.6, the height is 38.4 and top is 19.2.
		var top = CameraController.heightInMeters / 2f;
		var list = GetAchievementList();

		new GUIImage("Textures/Interface/Gameplay/Background", 540f, 960f, null, null, 1080f, 1920f, -10f, false);

		var title = new GUIText(Settings.GetText("Achievments"), 0f, new Vector2(0f, top - titleHeight / 2f), new Vector2(0.3f, 0.3f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter, false);
		title.textColor = textColor;

		// The first row's centre in that example is 19.2 - 4 - 1.6 = 13.6.
		var y = top - titleHeight - rowHeight / 2f;
		for(int i = 0; i < list.Count; i++) {
			CreateRow(list[i], y, textColor);
			y -= rowHeight;
		}
		// After 49 rows, y is 13.6 - 156.8 = -143.2, so bottom is -143.2 + 1.6 - 1 = -142.6, one
		// metre below the last row.
		var bottom = y + rowHeight / 2f - 1f;
		// The view must stay inside [bottom, top]; a list shorter than the view does not scroll.
		var below = Mathf.Max(-bottom, CameraController.heightInMeters / 2f);
		// In the example, below is 142.6; a list ending above minus half the view height leaves it
		// at 19.2.
		new SlideController(new Vector2(0f, 0f), new Vector2(below, top), SlideController.Mode.Slide, 3);

		// A screen-fixed button placed in reference pixels. A click on it and Escape both go
		// through GoBack.
		var back = new GUIButton("Textures/Interface/Buttons/Back", 100f, 100f, null, null, 140f, 140f, 5f, true, null, null, null, null);
		back.OnClick = GoBack;
		var backText = new GUIText(Settings.GetText("Back"), 100f, 200f, null, null, new Vector2(6f, 6f), GUIText.FontName.Font5, 5f, TextAnchor.MiddleCenter, true, false);
		backText.textColor = textColor;
	}

	/// <summary>
	/// Each row puts the description left-aligned at x -10, a check mark or "progress/goal" at x
	/// 1.5, and the reward right-aligned at x 10, all at the row's y.
	/// </summary>
	void CreateRow(Achievement achievement, float y, Color textColor) {
		var description = new GUIText(achievement.GetDescription(), 0f, new Vector2(-10f, y), new Vector2(0.16f, 0.16f), GUIText.FontName.Font5, true, TextAnchor.MiddleLeft, false);
		description.textColor = textColor;
		if(achievement.isDone) {
			new GUIImage("Textures/Interface/Achievments/Checked", 0f, new Vector2(1.5f, y), new Vector2(1.6f, 1.6f), true);
		} else {
			var progress = new GUIText(achievement.progress + "/" + achievement.goal, 0f, new Vector2(1.5f, y), new Vector2(0.16f, 0.16f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter, false);
			progress.textColor = textColor;
		}
		var reward = new GUIText(Settings.GetText("Reward") + " " + achievement.reward, 0f, new Vector2(10f, y), new Vector2(0.16f, 0.16f), GUIText.FontName.Font5, true, TextAnchor.MiddleRight, false);
		reward.textColor = textColor;
	}

	/// <summary>
	/// The passage hands over the step that builds the map, and the object pool is destroyed before
	/// that step runs.
	/// </summary>
	void GoBack() {
		ScenePassageController.instance.LoadScene<SelectLocationController>(delegate(Actions.VoidVoid a) {
			GamePullController.Destroy();
			a();
		});
	}

	void Update(float deltaTime) {
		if(Input.GetKeyDown(KeyCode.Escape) && BackendController.keyboardAllowed) {
			// Escape closes open menus first and leaves for the map only when none was open.
			if(!UpdateController.RemoveMenus())
				GoBack();
		}
		AnimationController.Update(deltaTime);
		// World units per screen pixel, for example 21.6 / 1080 = 0.02 on a 1080-pixel-wide
		// screen.
		SlideController.frictionDelta = CameraController.widthInMeters / Screen.width;
		// Relies on the SlideController made in Create being the current instance.
		SlideController.instance.Update(deltaTime);
	}
}
