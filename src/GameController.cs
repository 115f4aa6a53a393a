/*
 * Runs one level of a 7 by 7 letter-tile word game. Create builds the HUD, the target counters,
 * three booster buttons, the tile grid with planted words and an intro panel, and the constructor
 * registers Update and FixedUpdate with UpdateController. A drag calls Select on each tile it
 * passes, which builds the path in selected and selectedString; OnButtonUp hands the path to
 * DestroySelection, and DestroySelection calls RemoveWord when the path spells a word. RemoveWord
 * shrinks the tiles with MoveObject tweens that FixedUpdate advances, then chains achievement
 * popups, move counting, MoveDownLetters refilling, CheckScore and a new hint search. Much state
 * is static or reached through the static instance, so the static input handlers act on the last
 * controller built, and Forbid/Allow flags hold off slide input while tweens or hints run.
 */
using System.Collections.Generic;
using UnityEngine;
using Actions;
using System.Linq;

public class GameController {
/// <summary>
/// Goal counts per tile kind for the level, parsed from a string such as "5&amp;3&amp;0".
/// </summary>
public class LevelTargets {
	public Dictionary<LevelTarget, int> targets;
	public enum LevelTarget {
		Standart,
		Ice,
		Legend
	}
	/// <summary>
	/// Parts map to kinds by position, starting at Standart and stepping the enum once per part, so
	/// "5&amp;3&amp;0" gives Standart 5, Ice 3 and Legend 0. A part that is not an integer makes
	/// int.Parse throw. CreateTargets and LetterTypeByChance look up all three kinds, so the string
	/// needs three parts.
	/// </summary>
	public LevelTargets(string str) {
		LevelTarget type = LevelTarget.Standart;
		var strs = str.Split(new char[] { '&' });
		targets = new Dictionary<LevelTarget, int>();
		for(int i = 0; i < strs.Length; i++) {
			targets.Add(type, int.Parse(strs[i]));
			type++;
		}
	}
}
/// <summary>
/// Tween for one GUIObject that either moves it between two positions or resizes it between two
/// sizes. FixedUpdate calls Update on it each tick, and a false return tells the caller to drop it.
/// </summary>
public class MoveObject {
	GUIObject target;
	readonly Vector2 startPosition;
	readonly Vector2 endPosition;
	readonly Vector2 startSize;
	readonly Vector2 endSize;
	readonly float maxTime;
	readonly bool isMoving;
	readonly FloatFloat interpolator;
	readonly VoidVoid onEnd;
	readonly VoidFloat onUpdate;
	float delay;
	float time;
	/// <summary>
	/// Position tween: the position is blended linearly by the elapsed fraction.
	/// </summary>
	public MoveObject(Vector2 _startPosition, Vector2 _endPosition, GUIObject _target, float _maxTime, float _delay = 0f, VoidVoid _onEnd = null, VoidFloat _onUpdate = null, FloatFloat _interpolator = null) {
		startPosition = _startPosition;
		endPosition = _endPosition;
		target = _target;
		maxTime = _maxTime;
		time = 0f;
		onEnd = _onEnd;
		onUpdate = _onUpdate;
		delay = _delay;
		isMoving = true;
	}
	/// <summary>
	/// Size tween: the interpolator maps the elapsed fraction in 0..1 to the weight given to
	/// endSize, so t =&gt; t * t starts slowly and speeds up.
	/// </summary>
	public MoveObject(Vector2 _startSize, Vector2 _endSize, GUIObject _target, float _maxTime, FloatFloat _interpolator, float _delay = 0f, VoidVoid _onEnd = null, VoidFloat _onUpdate = null) {
		startSize = _startSize;
		endSize = _endSize;
		target = _target;
		maxTime = _maxTime;
		time = 0f;
		onEnd = _onEnd;
		onUpdate = _onUpdate;
		interpolator = _interpolator;
		delay = _delay;
		isMoving = false;
	}
	/// <summary>
	/// Returns true while the tween still has work, and also while it is waiting out its delay.
	/// </summary>
	public bool Update(float deltaTime) {
		// A tick that brings the delay to zero or below does not also advance the tween, and the
		// leftover time is not carried over.
		if(delay > 0f) {
			delay -= deltaTime;
			return true;
		}
		// time is set to -1 once the tween has finished, so later calls return false without
		// running onEnd again.
		if(time == -1f)
			return false;
		// On the first tick at or past maxTime the target is snapped exactly to its end value
		// before onEnd runs, so callbacks see the final position or size.
		if(time >= maxTime) {
			if(isMoving) {
				if(target is GUILetter) {
					(target as GUILetter).positionInMeters = endPosition;
				} else {
					target.positionInMeters = endPosition;
				}
			} else {
				target.sizeInMeters = endSize;
			}
			if(onEnd != null)
				onEnd.Invoke();
			time = -1f;
			return false;
		}
		// time advances before the blend, so the first animated tick already shows a fraction of
		// deltaTime / maxTime. For example, a maxTime of 0.15 with ticks of 0.02 gives fractions
		// of about 0.133, then 0.267, and so on.
		time += deltaTime;
		if(isMoving) {
			if(target is GUILetter) {
				(target as GUILetter).positionInMeters = (1f - time / maxTime) * startPosition + time / maxTime * endPosition;
			} else {
				target.positionInMeters = (1f - time / maxTime) * startPosition + time / maxTime * endPosition;
			}
		} else {
			// Both weights come from the same interpolator value. At fraction 0.5 with t * t, the
			// size is 75 percent startSize and 25 percent endSize.
			target.sizeInMeters = (1f - interpolator(time / maxTime)) * startSize + interpolator(time / maxTime) * endSize;
		}
		// onUpdate gets the same elapsed fraction used for the blend. Create uses it to fade the
		// black overlay in step with the intro panel.
		if(onUpdate != null)
			onUpdate.Invoke(time / maxTime);
		return true;
	}
}
/// <summary>
/// Board size. objects is indexed [column][row], and many loops use the literal 7 for the same
/// bounds.
/// </summary>
const int width = 7;
const int height = 7;
public enum Platform {
	PC,
	Phone
}
public static Platform platform;
public static GameController instance;
/// <summary>
/// Sets instance, hooks Update and FixedUpdate into UpdateController, keeps the screen awake and
/// creates the shared controllers and the slide area. It creates updatables before Create runs,
/// then calls Create to build the level.
/// </summary>
public GameController() {
	GameController.instance = this;
	UpdateController.toUpdate = Update;
	UpdateController.toFixedUpdate = FixedUpdate;
	Screen.sleepTimeout = SleepTimeout.NeverSleep;
	Settings.scene = Settings.Scene.Game;
	updatables = new List<IUpdatable>();
	AnimationBox.LoadAnimations();
	AnimationController.Create();
	new GamePullController();
	new GUIController();
	new SlideController(21.6f, 38.4f, SlideController.Mode.ReadOnly, 3);
	CameraController.ResizeCamera(21.6f);
	Create();
}
/// <summary>
/// forbidLevel counts the anonymous Forbid calls not yet matched by Allow. forbids holds named
/// flags, which are set or cleared rather than counted.
/// </summary>
int forbidLevel;
Dictionary<string, bool> forbids;
public void Forbid() {
	forbidLevel++;
}
/// <summary>
/// Named forbids do not stack: two Forbid("Bomb") calls are both undone by one Allow("Bomb").
/// </summary>
public void Forbid(string type) {
	if(forbids.ContainsKey(type)) {
		forbids[type] = true;
	} else {
		forbids.Add(type, true);
	}
}
public void Allow() {
	forbidLevel--;
}
public void Allow(string type) {
	if(forbids.ContainsKey(type)) {
		forbids[type] = false;
	} else {
		forbids.Add(type, false);
	}
}
/// <summary>
/// True when any anonymous forbid is outstanding or any named flag is set, and Update skips the
/// slide controller while it holds. Example: with forbidLevel 0 and only "moveObjects" set, counter
/// is 1, so input is forbidden.
/// </summary>
bool IsForbidden() {
	int counter = forbidLevel;
	foreach(var pair in forbids) {
		if(pair.Value) {
			counter++;
		}
	}
	return counter > 0;
}
List<Vector2> wordToFind3;
List<Vector2> wordToFind4;
int wordsCount;
public GameObject gameMusic;
/// <summary>
/// Casts a ray of up to 100 units from the main camera through the screen point. The hit object
/// goes to GUIController only when its name contains "GUIButton".
/// </summary>
public static void OnClick(Vector2 position) {
	var ray = Camera.main.ScreenPointToRay(position);
	var hit = new RaycastHit();
	if(Physics.Raycast(ray, out hit, 100f)) {
		if(hit.transform.gameObject.name.Contains("GUIButton")) {
			GUIController.OnClick(hit.transform.gameObject);
		}
	}
}
public static void OnButtonDown(Vector2 position) {
	var ray = Camera.main.ScreenPointToRay(position);
	var hit = new RaycastHit();
	if(Physics.Raycast(ray, out hit, 100f)) {
		if(hit.transform.gameObject.name.Contains("GUIButton")) {
			// A press counts only within 0.7 times the button's x scale from its center. A button
			// with x scale 2 takes presses within 1.4 units of its center.
			if(Vector3.Distance(hit.point, hit.transform.position) < hit.transform.localScale.x * 0.7f)
				GUIController.OnButtonDown(hit.transform.gameObject);
		}
	}
}
public static void OnOver(Vector2 position) {
	var ray = Camera.main.ScreenPointToRay(position);
	var hit = new RaycastHit();
	if(Physics.Raycast(ray, out hit, 100f)) {
		if(hit.transform.gameObject.name.Contains("GUIButton")) {
			// Hover uses a tighter radius than a press, 0.3 times the x scale.
			if(Vector3.Distance(hit.point, hit.transform.position) < hit.transform.localScale.x * 0.3f)
				GUIController.OnOver(hit.transform.gameObject);
		}
	}
}
bool isSelectingCell;
Actions.VoidVector2 selectedCellFunction;
public List<IUpdatable> updatables;
List<MoveObject> moveObjects;
/// <summary>
/// Overlays for the player's current path: one white highlight per selected tile, plus one arrow
/// and one line per step between tiles. The False lists hold the same for the automatic hint path,
/// which is kept in selectedFalse instead of selected.
/// </summary>
static List<GUIObject> selectedArrows;
static List<GUIObject> selectedLines;
static List<GUIObject> selectedWhite;
List<GUILetter> selected;
List<GUILetter> selectedFalse;
static List<GUIObject> selectedArrowsFalse;
static List<GUIObject> selectedLinesFalse;
static List<GUIObject> selectedWhiteFalse;
/// <summary>
/// Clears the player's path overlays, then either removes the spelled word or just resets the path.
/// isReal false, passed when the hint booster replays a word through Select, shows a valid word
/// without removing it.
/// </summary>
static void DestroySelection(bool isReal = true) {
	Debug.Log("--- DESTROY SELECTION ---");
	foreach(var t in selectedArrows) {
		t.Destroy();
	}
	foreach(var t in selectedLines) {
		t.Destroy();
	}
	foreach(var t in selectedWhite) {
		t.Destroy();
	}
	selectedArrows.Clear();
	selectedLines.Clear();
	selectedWhite.Clear();
	// RemoveWord resets selected and selectedString itself, so only the other branch resets them
	// here.
	if(instance.IsWord(instance.selectedString) && isReal) {
		instance.RemoveWord();
	} else {
		foreach(GUILetter l in instance.selected) {
			instance.DeSelect(l);
		}
		instance.selectedString = string.Empty;
		instance.selected = new List<GUILetter>();
	}
}
/// <summary>
/// Clears the automatic hint's path. It also empties selectedString, which the hint path shares
/// with the player's path.
/// </summary>
static void DestroySelectionFalse() {
	foreach(var t in selectedArrowsFalse) {
		t.Destroy();
	}
	foreach(var t in selectedLinesFalse) {
		t.Destroy();
	}
	foreach(var t in selectedWhiteFalse) {
		t.Destroy();
	}
	selectedArrowsFalse.Clear();
	selectedLinesFalse.Clear();
	selectedWhiteFalse.Clear();
	foreach(GUILetter l in instance.selectedFalse) {
		instance.DeSelect(l);
	}
	instance.selectedString = string.Empty;
	instance.selectedFalse = new List<GUILetter>();
}
/// <summary>
/// Static release handler. It leaves the board alone outside the game scene or when no tile is
/// selected.
/// </summary>
public static void OnButtonUp(Vector2 position) {
	GUIController.OnButtonUp();
	if(Settings.scene == Settings.Scene.Game) {
		if(instance.selected.Count == 0)
			return;
		// In bomb-target mode Select keeps only the last tapped tile, so that tile's grid position
		// goes to selectedCellFunction, which clears its row.
		if(instance.isSelectingCell && instance.selected.Count == 1) {
			instance.DeSelect(instance.selected[0]);
			// The tile is restored before the callback runs, and the selection is reset after it.
			instance.selectedCellFunction(instance.GetMatrixPosition(instance.selected[0]));
			instance.isSelectingCell = false;
			instance.selectedString = string.Empty;
			instance.selected = new List<GUILetter>();
		} else {
			DestroySelection();
		}
	}
}
/// <summary>
/// Check marks per target kind. CreateTargets creates them hidden at size zero, and AddScore shows
/// one once its target is met.
/// </summary>
private Dictionary<LevelTargets.LevelTarget, GUIImage> targetChecks = new Dictionary<LevelTargets.LevelTarget, GUIImage>();
/// <summary>
/// Objects a TutorialMenu highlights: tutorial4 holds the top bar, move counter and target
/// counters. Each of the other lists holds its booster button with its counter, bank icon and
/// holder.
/// </summary>
List<GUIObject> tutorial4 = new List<GUIObject>();
List<GUIObject> tutorialHint = new List<GUIObject>();
List<GUIObject> tutorialShuffle = new List<GUIObject>();
List<GUIObject> tutorialBomb = new List<GUIObject>();
/// <summary>
/// Builds the top-bar counters for each kind with a nonzero target, left to right from
/// startPosition. Kinds with no target leave no gap.
/// </summary>
void CreateTargets(Vector2 startPosition) {
	var layerOffset = 2.4f;
	int column = -1;
	for(int i = 0; i < 3; i++) {
		if(Settings.levelTargets.targets[(LevelTargets.LevelTarget) i] == 0)
			continue;
		// column counts only the kinds that are shown, spaced 2.5 apart: targets 5, 0 and 12 put
		// Standart at column 0 and Legend at column 1.
		column++;
		var target = new GUIImage(true);
		target.layer = -3f - layerOffset;
		target.texture = ResourcesController.Load("Textures/Interface/" + (LevelTargets.LevelTarget) i) as Texture;
		target.sizeInMeters = new Vector2(2f, 2f);
		target.positionInMeters = startPosition - new Vector2(4.8f, -1.9f) + new Vector2(column * 2.5f, 0f);
		target.isStatic = true;
		tutorial4.Add(target);
		var value = Settings.levelTargets.targets[(LevelTargets.LevelTarget) i];
		// The counter text starts at zero and pads targets under 10 with a leading zero, so 5
		// shows "0/05" and 12 shows "0/12".
		var valueText = new GUIText("0/" + (value >= 10 ? string.Empty : "0") + value, -3f - layerOffset, target.positionInMeters - new Vector2(0f, 1.4f), new Vector2(0.13f, 0.13f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter);
		valueText.textColor = new Color(0.19f, 0.21f, 0.21f);
		targetTexts.Add((LevelTargets.LevelTarget) i, valueText);
		tutorial4.Add(valueText);
		// The check sits at the counter's position, and AddScore swaps the text out for it when
		// the target is met.
		targetChecks[(LevelTargets.LevelTarget) i] = new GUIImage("Textures/Interface/Achievments/Checked", valueText.layer, valueText.positionInMeters, new Vector2(1f, 1f), true);
		targetChecks[(LevelTargets.LevelTarget) i].sizeInMeters = new Vector2(0f, 0f);
	}
}
/// <summary>
/// Counter texts per shown kind, filled by CreateTargets and updated by AddScore.
/// </summary>
Dictionary<LevelTargets.LevelTarget, GUIText> targetTexts;
/// <summary>
/// Intro Goal panel: index 0 is the background and 1 the title, followed by three entries per shown
/// kind: icon, holder and count.
/// </summary>
List<GUIObject> beforeLevelTargets;
/// <summary>
/// Ends the intro panel by destroying it and showing the first unseen tutorial for this level.
/// </summary>
void DestroyBeforeLevelTargetsPosition() {
	foreach(GUIObject g in beforeLevelTargets) {
		g.Destroy();
	}
	ShowTutorial();
}
/// <summary>
/// Shows at most one tutorial per call, and only in location 0: the first step for the current
/// level whose PlayerPrefs key is still 0. It runs when the intro panel goes away and 0.1 seconds
/// after each word is cleared, so level 0's three steps appear one per word. Each step is marked
/// seen as soon as it is shown.
/// </summary>
void ShowTutorial() {
	if(Settings.location > 0)
		return;
	if(Settings.level == 0) {
		if(PlayerPrefs.GetInt("Tutorial01", 0) <= 0) {
			// The highlighted cells match the letters SetWords plants for this step.
			new TutorialMenu("Tutorial01", new GUIObject[] {
				objects[2][3],
					objects[3][3],
					objects[4][3]
			}, "Slide your finger over\nthe tiles to create words", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial01", 1);
			return;
		}
		if(PlayerPrefs.GetInt("Tutorial02", 0) <= 0) {
			new TutorialMenu("Tutorial02", new GUIObject[] {
				objects[4][2],
					objects[4][3],
					objects[3][4]
			}, "Tiles can be linked in\nany direction", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial02", 1);
			return;
		}
		if(PlayerPrefs.GetInt("Tutorial03", 0) <= 0) {
			var obj = new List<GUIObject>();
			for(int i = 0; i < 7; i++) {
				for(int j = 0; j < 7; j++) {
					obj.Add(objects[i][j]);
				}
			}
			new TutorialMenu("Tutorial03", obj.ToArray(), "Keep finding words at\nleast 3 letters long to\ncomplete the level", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial03", 1);
			return;
		}
	} else if(Settings.level == 1) {
		// Level 1's step waits until at least one word has been found.
		if(wordsCount >= 1) {
			if(PlayerPrefs.GetInt("Tutorial04", 0) <= 0) {
				var obj = new List<GUIObject>();
				for(int i = 0; i < 7; i++) {
					for(int j = 0; j < 7; j++) {
						obj.Add(objects[i][j]);
					}
				}
				obj.AddRange(tutorial4);
				new TutorialMenu("Tutorial04", obj.ToArray(), "Collect all of the\nPink Egg Tiles before you\nrun out of moves", null, 0f, -10f);
				PlayerPrefs.SetInt("Tutorial04", 1);
				return;
			}
		}
	} else if(Settings.level == 2) {
		if(PlayerPrefs.GetInt("Tutorial05", 0) <= 0) {
			new TutorialMenu("Tutorial05", new GUIObject[] {
				objects[2][1],objects[2][2],objects[2][3],objects[3][3],objects[4][3],objects[5][3]
			}, "Longer words create\nspecial tiles", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial05", 1);
			return;
		}
		if(PlayerPrefs.GetInt("Tutorial06", 0) <= 0) {
			new TutorialMenu("Tutorial06", new GUIObject[] {
				objects[3][1],objects[3][2],objects[3][3],objects[3][4],objects[3][5]
			}, "Special tiles clear\nrows in the direction\nof the arrows", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial06", 1);
			return;
		}
	} else if(Settings.level == 4) {
		if(PlayerPrefs.GetInt("Tutorial07", 0) <= 0) {
			var obj = new List<GUIObject>();
			obj.Add(objects[1][1]);
			obj.Add(objects[2][2]);
			obj.Add(objects[3][3]);
			obj.Add(objects[4][4]);
			obj.AddRange(tutorial4);
			new TutorialMenu("Tutorial07", obj.ToArray(), "Collect all of the\nPink and Yellow\nEgg Tiles", null, 0f, 12f);
			PlayerPrefs.SetInt("Tutorial07", 1);
			return;
		}
	} else if(Settings.level == 5) {
		// Levels 5 to 7 grant one charge of the booster they introduce before pointing at it.
		if(PlayerPrefs.GetInt("TutorialHint", 0) <= 0) {
			Settings.AddSkillCount("Skill1", 1);
			UpdateSkillCounters();
			new TutorialMenu("TutorialHint", tutorialHint.ToArray(), "Use Hints to find a word", null, 0f, 12f);
			PlayerPrefs.SetInt("TutorialHint", 1);
			return;
		}
	} else if(Settings.level == 6) {
		if(PlayerPrefs.GetInt("TutorialShuffle", 0) <= 0) {
			Settings.AddSkillCount("Skill2", 1);
			UpdateSkillCounters();
			new TutorialMenu("TutorialShuffle", tutorialShuffle.ToArray(), "Try the Shuffle Booster", null, 0f, 12f);
			PlayerPrefs.SetInt("TutorialShuffle", 1);
			return;
		}
	} else if(Settings.level == 7) {
		if(PlayerPrefs.GetInt("TutorialBomb", 0) <= 0) {
			Settings.AddSkillCount("Skill3", 1);
			UpdateSkillCounters();
			new TutorialMenu("TutorialBomb", tutorialBomb.ToArray(), "Try the Clear Row Booster", null, 0f, 12f);
			PlayerPrefs.SetInt("TutorialBomb", 1);
			return;
		}
	}
}
/// <summary>
/// Shown while a bomb row is being picked. It reuses an open tutorial panel when there is one
/// instead of opening a second.
/// </summary>
void ShowBombBoosterTutorial() {
	var obj = new List<GUIObject>();
	for(int i = 0; i < 7; i++) {
		for(int j = 0; j < 7; j++) {
			obj.Add(objects[i][j]);
		}
	}
	if(TutorialMenu.instance == null) {
		new TutorialMenu("TutorialBombPermanent", obj.ToArray(), "Select any row to clear it", null, 0f, 15f);
	} else {
		TutorialMenu.instance.UpdateTutorial("Select any row to clear it", 15f, obj.ToArray());
	}
}
/// <summary>
/// Lays out the intro panel around zero, which is the background's current position. It is called
/// on every tick of the panel's slide.
/// </summary>
void SetBeforeLevelTargetsPosition(Vector2 zero) {
	beforeLevelTargets[0].positionInMeters = new Vector2(0f, 0f) + zero;
	beforeLevelTargets[1].positionInMeters = new Vector2(0f, 6.5f) + zero;
	// offset centres the row of shown kinds: it starts at 1.5 and drops 0.5 per shown kind. One
	// kind gives 1.0, so x = -5.5 + 6 = 0.5 from zero; three kinds give 0, so the x offsets are
	// -5.5, 0.5 and 6.5.
	var offset = 1.5f;
	for(int i = 0; i < 3; i++) {
		if(Settings.levelTargets.targets[(LevelTargets.LevelTarget) i] == 0)
			continue;
		offset -= 0.5f;
	}
	int column = -1;
	for(int i = 0; i < 3; i++) {
		if(Settings.levelTargets.targets[(LevelTargets.LevelTarget) i] == 0)
			continue;
		column++;
		beforeLevelTargets[2 + (column) * 3].positionInMeters = zero - new Vector2(5.5f, -2f) + new Vector2((column + offset) * 6f, 0f);
		// The holder and the count text share one spot, down and to the right of the icon.
		beforeLevelTargets[2 + (column) * 3 + 1].positionInMeters = beforeLevelTargets[2 + (column) * 3].positionInMeters + new Vector2(1.96f, -1.8f);
		beforeLevelTargets[2 + (column) * 3 + 2].positionInMeters = beforeLevelTargets[2 + (column) * 3].positionInMeters + new Vector2(1.96f, -1.8f);
	}
}
/// <summary>
/// Builds the intro panel parked at -1000, -1000 until SetBeforeLevelTargetsPosition places it. The
/// order of entries must match the indices used there.
/// </summary>
void CreateBeforeLevelTargets() {
	beforeLevelTargets = new List<GUIObject>();
	var back = new GUIImage(true);
	back.layer = -1;
	back.texture = ResourcesController.Load("Textures/Interface/Targets/Background") as Texture;
	back.sizeInMeters = new Vector2(28.8f, 28.8f);
	beforeLevelTargets.Add(back);
	var goal = new GUIText("Goal", -0.5f, new Vector2(-1000, -1000), new Vector2(0.36f, 0.36f), GUIText.FontName.Font5, false, TextAnchor.MiddleCenter);
	beforeLevelTargets.Add(goal);
	goal.textColor = new Color(0.19f, 0.21f, 0.21f);
	// With layerOffset -2.5, the icon, holder and count sit at layers -0.5, -0.4 and -0.3, the
	// same range as the title.
	var layerOffset = -2.5f;
	for(int i = 0; i < 3; i++) {
		if(Settings.levelTargets.targets[(LevelTargets.LevelTarget) i] == 0)
			continue;
		var target = new GUIImage(true);
		target.layer = -3f - layerOffset;
		target.texture = ResourcesController.Load("Textures/Interface/" + (LevelTargets.LevelTarget) i) as Texture;
		target.sizeInMeters = new Vector2(2.5f, 2.5f) * 2f;
		beforeLevelTargets.Add(target);
		var holder = new GUIImage(true);
		holder.layer = -2.9f - layerOffset;
		holder.texture = ResourcesController.Load("Textures/Interface/Map/BlankHolder") as Texture;
		holder.sizeInMeters = new Vector2(2.5f, 2.5f);
		beforeLevelTargets.Add(holder);
		var value = Settings.levelTargets.targets[(LevelTargets.LevelTarget) i];
		// The count is padded to two digits like the top-bar counters.
		var valueText = new GUIText((value >= 10 ? string.Empty : "0") + value, -2.8f - layerOffset, new Vector2(-1000, -1000), new Vector2(1f, 1f) / 4, GUIText.FontName.Font5, false, TextAnchor.MiddleCenter);
		beforeLevelTargets.Add(valueText);
		valueText.textColor = new Color(0.19f, 0.21f, 0.21f);
	}
}
public GUIText scoreText;
public GUIText movesText;
int points = 0;
public GUIText selectedStringText;
/// <summary>
/// Tiles removed per target kind this level. A kind with none removed yet has no entry.
/// </summary>
Dictionary<LevelTargets.LevelTarget, int> score;

/// <summary>
/// movesLeft starts at Settings.moveLimit and drops by one per word. Reaching zero ends the level
/// unless more moves are bought.
/// </summary>
int movesMade = 0;
int movesLeft = 0;
/// <summary>
/// Once set, CheckScore does nothing until buying moves clears it.
/// </summary>
bool isGameOver = false;

/// <summary>
/// Tile grid, [column][row]. A tile whose gameObject is null is a hole waiting for MoveDownLetters,
/// and the letter "-" marks a blocker.
/// </summary>
List<List<GUILetter>> objects;
List<List<bool>> moveDownLettersMap;
/// <summary>
/// Scratch letter grid for SetWords and Swap. " " marks a free cell; any other value is a fixed
/// letter or a blocker.
/// </summary>
List<List<string>> map;
/// <summary>
/// Shared pulsing colour for the player's path highlights, stepped by FixedUpdate.
/// </summary>
static Color selectedWhiteColor;
static bool isSelectedWhiteColorUp = false;
List<GUIImage> specialTileArrows = new List<GUIImage>();
/// <summary>
/// Tile size and spacing in meters. GetPosition, IsNear and the selected-tile size all depend on
/// these.
/// </summary>
float letterWidth = 3f;
float letterHeight = 3f;
/// <summary>
/// Keys of cells already used as sources or targets during the current MoveDownLetters settle, each
/// built as the column digit followed by the row digit.
/// </summary>
List<string> moving = new List<string>();
/// <summary>
/// Longest word removed this level, upper-cased with the wildcard shown as "?", for the after-win
/// screen.
/// </summary>
string bestWord = string.Empty;
GUIText skill1Text;
GUIText skill2Text;
GUIText skill3Text;
GUIImage skill1Plus;
GUIImage skill2Plus;
GUIImage skill3Plus;
GUIImage skill1Holder;
GUIImage skill2Holder;
GUIImage skill3Holder;
string _selectedString;
string selectedString {
	get {
		return _selectedString;
	}
	// Setting the path string also refreshes the on-screen label, where the wildcard letter ё
	// appears as "?".
	set {
		_selectedString = value;
		var str = _selectedString;
		str = str.Replace('ё', '?');
		selectedStringText.text = str.ToUpper();
	}
}
string lastSelectedString = string.Empty;
/// <summary>
/// Called once per removed tile: adds 10 points and counts the tile toward its kind's target. It
/// relies on targetChecks and targetTexts having that kind, and CreateTargets makes those only for
/// kinds with a nonzero target.
/// </summary>
void AddScore(GUILetter.Type type) {
	points += 10;
	scoreText.text = points + string.Empty;
	var target = LevelTargets.LevelTarget.Standart;
	switch(type) {
		case GUILetter.Type.Standart:
		target = LevelTargets.LevelTarget.Standart;
		break;
		case GUILetter.Type.Ice:
		target = LevelTargets.LevelTarget.Ice;
		break;
		case GUILetter.Type.Legend:
		target = LevelTargets.LevelTarget.Legend;
		break;
	}
	if(score.ContainsKey(target)) {
		score[target]++;
	} else {
		score.Add(target, 1);
	}
	var maxScore = Settings.levelTargets.targets[target];
	// Once the target is met, the counter text is cleared and the check shown. Further tiles still
	// count, but the display stays on the check.
	if(score[target] >= maxScore) {
		targetChecks[target].sizeInMeters = new Vector2(1f, 1f);
		targetTexts[target].text = string.Empty;
	} else if(score[target] < maxScore) {
		targetChecks[target].sizeInMeters = new Vector2(0f, 0f);
		targetTexts[target].text = score[target] + "/" + (maxScore >= 10 ? string.Empty : "0") + maxScore;
	}
}
void UpdateTargetCounters() {
}
/// <summary>
/// Adds achievement progress for one tile per call, taking types from the front of the list and so
/// emptying it. When a tile unlocks an achievement, the popup's close callback continues with the
/// rest, so popups come one at a time; onEnd runs once the list is empty.
/// </summary>
void CheckTileAchievements(List<GUILetter.Type> types, VoidVoid onEnd = null) {
	if(types.Count <= 0) {
		if(onEnd != null)
			onEnd.Invoke();
		return;
	}
	var type = types[0];
	types.RemoveAt(0);
	var typeName = "unknown";
	if(type == GUILetter.Type.Standart) {
		typeName = "standard";
	} else if(type == GUILetter.Type.Ice) {
		typeName = "ice";
	} else if(type == GUILetter.Type.Legend) {
		typeName = "legend";
	}
	var gotAchievement = AchievmentController.AddProgress("tiles", typeName, 1);
	if(gotAchievement != null) {
		new AchievmentGotMenu(gotAchievement, () => {
			CheckTileAchievements(types, onEnd);
		}, 10f);
	} else {
		CheckTileAchievements(types, onEnd);
	}
}
/// <summary>
/// Calls itself after every unlocked achievement, so several can be shown one after another for one
/// word. Word achievements are checked before length achievements; the word counts once for each
/// kind, so the calls after a popup add 0 to what was already counted.
/// </summary>
void CheckWordFoundAchievements(string word, VoidVoid onEnd = null, int wordAmount = 1, int lengthAmount = 1) {
	// onEnd is reached only on a pass where neither check unlocks anything, so it runs once, after
	// the last popup closes.
	var gotAchievement = AchievmentController.AddProgress("word", word, wordAmount);
	if(gotAchievement != null) {
		new AchievmentGotMenu(gotAchievement, () => {
			CheckWordFoundAchievements(word, onEnd, 0, lengthAmount);
		}, 10f);
	} else {
		var gotAchievement2 = AchievmentController.AddProgress("length", word, lengthAmount);
		if(gotAchievement2 != null) {
			new AchievmentGotMenu(gotAchievement2, () => {
				CheckWordFoundAchievements(word, onEnd, 0, 0);
			}, 10f);
		} else {
			if(onEnd != null)
				onEnd.Invoke();
		}
	}
}
/// <summary>
/// The level is won when every target is met. A target with no scored tile yet counts 0. fakeWin
/// forces a win.
/// </summary>
void CheckScore(bool fakeWin = false) {
	if(isGameOver)
		return;
	var win = true;
	foreach(var pair in Settings.levelTargets.targets) {
		if((score.ContainsKey(pair.Key) ? score[pair.Key] : 0) < pair.Value)
			win = false;
	}
	if(win || fakeWin) {
		isGameOver = true;
		int stars = 0;
		// Stars need points at or above each threshold in Settings.pointsToStars, checked from the
		// highest down. With thresholds 100, 200 and 300, 250 points give 2 stars and 90 give 0.
		if(points >= Settings.pointsToStars[2]) {
			stars = 3;
		} else if(points >= Settings.pointsToStars[1]) {
			stars = 2;
		} else if(points >= Settings.pointsToStars[0]) {
			stars = 1;
		}
		Settings.SetRecordPoints(points);
		Settings.SetRecordWords(wordsCount);
		// The win screens run only after SetRecordStars calls back. WinMenu stays for 2.8 seconds
		// before the summary menu, and both of the summary menu's callbacks stop the game music.
		Settings.SetRecordStars(stars, () => {
			AnalyticsController.instance.BuildEvent("levelPlayed", "levelWon", true);
			AnalyticsController.instance.BuildEvent("levelPlayed", "levelQuit", false);
			AnalyticsController.instance.BuildEvent("levelPlayed", "wordsFound", wordsCount);
			AnalyticsController.instance.LogEvent("levelPlayed");
			var winMenu = new WinMenu(null, 7f);
			AudioController.instance.CreateAudio("sfx/WinLevel");
			UpdateController.Timer(2.8f, () => {
				winMenu.Destroy();
				new AfterWinMenu(Settings.level, stars, points, wordsCount, bestWord.Length <= 0 ? Settings.GetText("WithoutWords") : bestWord, () => {
					if(gameMusic != null) {
						AudioController.instance.RemoveAudio(gameMusic);
						gameMusic = null;
					}
				}, () => {
					if(gameMusic != null) {
						AudioController.instance.RemoveAudio(gameMusic);
						gameMusic = null;
					}
				}, 8f);
			});
		});
	} else if(movesLeft <= 0) {
		// A win is checked first, so clearing the last target with the last move still wins.
		isGameOver = true;
		var cost = Settings.buyMovesCost;
		UpdateController.Timer(1f, delegate () {
			// Buying sets movesLeft to Settings.buyMovesAward rather than adding to it, and clears
			// isGameOver so play resumes. Declining logs the level and loads location select,
			// destroying this level before the next scene starts.
			new OutOfMovesMenu(cost, () => {
				AnalyticsController.instance.IncEventAttrib("levelPlayed", "moreMovesBought", 1);
				isGameOver = false;
				movesLeft = Settings.buyMovesAward;
				movesText.text = string.Empty + movesLeft;
				AnalyticsController.instance.LogTransaction(cost, "Moves", "Moves", Settings.buyMovesAward);
			}, () => {
				AnalyticsController.instance.BuildEvent("levelPlayed", "levelWon", false);
				AnalyticsController.instance.BuildEvent("levelPlayed", "levelQuit", false);
				AnalyticsController.instance.BuildEvent("levelPlayed", "wordsFound", wordsCount);
				AnalyticsController.instance.LogEvent("levelPlayed");
				UpdateController.RemoveMenus();
				ScenePassageController.instance.LoadScene<SelectLocationController>((next) => {
					Destroy();
					next();
				});
			});
		});
	}
}
/// <summary>
/// Cheat hook: forces a win through CheckScore.
/// </summary>
void Instance_FinishLevelEvent() {
	CheckScore(true);
}
/// <summary>
/// Cheat hook: shows the popup for a fixed entry of the achievement list without adding progress.
/// </summary>
void Instance_AchievementEvent() {
	var ach = AchievmentController.GetAchievementList()[39];
	new AchievmentGotMenu(ach, () => {
	}, 10f);
}
/// <summary>
/// Resets all per-level state and builds the level. The lists and handlers it creates must exist
/// before any input or tick reaches Update, FixedUpdate or the static click handlers. It subscribes
/// to the cheat events that Destroy unsubscribes.
/// </summary>
public void Create() {
	CheatController.instance.FinishLevelEvent += Instance_FinishLevelEvent;
	CheatController.instance.AchievementEvent += Instance_AchievementEvent;
	#region AnalyticsController.instance.BuildEvent
	// The level's analytics event is reset and every attribute gets a starting value, so later
	// IncEventAttrib and BuildEvent calls update a complete record.
	AnalyticsController.instance.ResetEvent("levelPlayed");
	AnalyticsController.instance.BuildEvent("levelPlayed", "levelId", Settings.GetCurrentLevelId() + 1);
	AnalyticsController.instance.BuildEvent("levelPlayed", "levelWon", false);
	AnalyticsController.instance.BuildEvent("levelPlayed", "levelQuit", false);
	AnalyticsController.instance.BuildEvent("levelPlayed", "wordsFound", 0);
	AnalyticsController.instance.BuildEvent("levelPlayed", "autoHintsSeen", 0);
	AnalyticsController.instance.BuildEvent("levelPlayed", "hintsUsed", 0);
	AnalyticsController.instance.BuildEvent("levelPlayed", "shufflesUsed", 0);
	AnalyticsController.instance.BuildEvent("levelPlayed", "bombsUsed", 0);
	AnalyticsController.instance.BuildEvent("levelPlayed", "moreMovesBought", 0);
	#endregion
	isGameOver = false;
	timeIdle = 0f;
	idlesCount = 0;
	points = 0;
	forbidLevel = 0;
	movesLeft = Settings.moveLimit;
	movesMade = 0;
	forbids = new Dictionary<string, bool>();
	targetTexts = new Dictionary<LevelTargets.LevelTarget, GUIText>();
	isSelectingCell = false;
	wordsCount = 0;
	// The selection overlay lists are static, so they are replaced here for each new level.
	selectedArrows = new List<GUIObject>();
	selectedLines = new List<GUIObject>();
	selectedWhite = new List<GUIObject>();
	selectedArrowsFalse = new List<GUIObject>();
	selectedLinesFalse = new List<GUIObject>();
	selectedWhiteFalse = new List<GUIObject>();
	selectedFalse = new List<GUILetter>();
	isSelectedWhiteColorUp = false;
	selectedWhiteColor = new Color(1f, 1f, 1f);
	// The theme music is paused rather than removed, and the game music loops at 30 percent
	// volume.
	if(AudioController.instance) {
		AudioController.instance.PauseAudio(MainMenuController.instance.themeMusic);
		gameMusic = AudioController.instance.CreateAudio("gameplay", true, true);
		gameMusic.GetComponent<AudioSource>().volume = 0.3f;
	}
	var back = new GUIImage(true);
	back.layer = -8;
	back.texture = ResourcesController.Load("Textures/Interface/Gameplay/Background") as Texture;
	back.positionInMeters = new Vector2(0f, 0f);
	back.sizeInMeters = new Vector2(-1, -1);
	back.isStatic = true;
	var topBar = new GUIImage(true);
	topBar.layer = -7;
	topBar.texture = ResourcesController.Load("Textures/Interface/Gameplay/TopBar") as Texture;
	topBar.sizeInMeters = new Vector2(-1, -1);
	// The top bar sits against the top of the camera view, 0.4 above flush. The score, move count,
	// path label and target counters are placed from its position.
	topBar.positionInMeters = new Vector2(0f, CameraController.heightInMeters / 2f - topBar.sizeInMeters.y / 2f + 0.4f);
	topBar.isStatic = true;
	tutorial4.Add(topBar);
	selectedStringText = new GUIText(string.Empty, -3.5f, new Vector2(0f, topBar.positionInMeters.y - 3.7f), new Vector2(0.16f, 0.16f), GUIText.FontName.Font5, true, TextAnchor.MiddleCenter);
	selectedStringText.textColor = new Color(0.19f, 0.21f, 0.21f);
	scoreText = new GUIText(points + string.Empty, -3.5f, new Vector2(7f, topBar.positionInMeters.y), new Vector2(0.4f, 0.4f), GUIText.FontName.Font2, true, TextAnchor.MiddleCenter);
	scoreText.textColor = new Color(0.19f, 0.21f, 0.21f);
	movesText = new GUIText(movesLeft + string.Empty, -3.5f, new Vector2(0f, topBar.positionInMeters.y), new Vector2(0.4f, 0.4f), GUIText.FontName.Font2, true, TextAnchor.MiddleCenter);
	tutorial4.Add(movesText);
	movesText.textColor = new Color(0.19f, 0.21f, 0.21f);
	CreateTargets(new Vector2(-4.6f, topBar.positionInMeters.y - 1.55f));
	GUIButton skill1 = null;
	GUIButton skill2 = null;
	GUIButton skill3 = null;
	skill1 = new GUIButton(true);
	skill1.layer = -7;
	skill1.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill1") as Texture;
	skill1.sizeInMeters = new Vector2(6f, 3f);
	skill1.positionInMeters = new Vector2(-7.2f, -12f);
	skill1.isStatic = true;
	// The counter text is blank at zero charges, and UpdateSkillCounters then shows the bank icon
	// instead of the holder.
	var skill1Count = Settings.GetSkillCount("Skill1");
	skill1Text = new GUIText(skill1Count <= 0 ? string.Empty : skill1Count.ToString(), skill1.layer + 0.5f, skill1.positionInMeters + new Vector2(1.6f, -0.7f), new Vector2(0.2f, 0.2f), GUIText.FontName.Font2, true, TextAnchor.MiddleCenter);
	skill1Text.textColor = new Color(0.19f, 0.21f, 0.21f);
	skill1Plus = new GUIImage("Textures/Interface/Buttons/Bank", skill1.layer + 0.5f, skill1Text.positionInMeters, new Vector2(-1, -1), true);
	skill1Holder = new GUIImage("Textures/Interface/Map/BlankHolder", skill1.layer + 0.4f, skill1Text.positionInMeters, new Vector2(-1, -1), true);
	// The pressed texture is swapped in on button down and back on button up.
	skill1.OnButtonDown = () => {
		skill1.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill1Pushed") as Texture;
	};
	skill1.OnButtonUp = () => {
		skill1.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill1") as Texture;
	};
	tutorialHint.Add(skill1);
	tutorialHint.Add(skill1Text);
	tutorialHint.Add(skill1Plus);
	tutorialHint.Add(skill1Holder);
	skill2 = new GUIButton(true);
	skill2.layer = -7;
	skill2.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill2") as Texture;
	skill2.sizeInMeters = new Vector2(6f, 3f);
	skill2.positionInMeters = new Vector2(-1.2f, -12f);
	skill2.isStatic = true;
	var skill2Count = Settings.GetSkillCount("Skill2");
	skill2Text = new GUIText(skill2Count <= 0 ? string.Empty + string.Empty : skill2Count.ToString(), skill2.layer + 0.5f, skill2.positionInMeters + new Vector2(1.6f, -0.7f), new Vector2(0.2f, 0.2f), GUIText.FontName.Font2, true, TextAnchor.MiddleCenter);
	skill2Text.textColor = new Color(0.19f, 0.21f, 0.21f);
	skill2Plus = new GUIImage("Textures/Interface/Buttons/Bank", skill2.layer + 0.5f, skill2Text.positionInMeters, new Vector2(-1, -1), true);
	skill2Holder = new GUIImage("Textures/Interface/Map/BlankHolder", skill2.layer + 0.4f, skill2Text.positionInMeters, new Vector2(-1, -1), true);
	skill2.OnButtonDown = () => {
		skill2.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill2Pushed") as Texture;
	};
	skill2.OnButtonUp = () => {
		skill2.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill2") as Texture;
	};
	tutorialShuffle.Add(skill2);
	tutorialShuffle.Add(skill2Text);
	tutorialShuffle.Add(skill2Plus);
	tutorialShuffle.Add(skill2Holder);
	skill3 = new GUIButton(true);
	skill3.layer = -7;
	skill3.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill3") as Texture;
	skill3.sizeInMeters = new Vector2(6f, 3f);
	skill3.positionInMeters = new Vector2(4.9f, -12f);
	skill3.isStatic = true;
	var skill3Count = Settings.GetSkillCount("Skill3");
	skill3Text = new GUIText(skill3Count <= 0 ? string.Empty + string.Empty : skill3Count.ToString(), skill3.layer + 0.5f, skill3.positionInMeters + new Vector2(1.6f, -0.7f), new Vector2(0.2f, 0.2f), GUIText.FontName.Font2, true, TextAnchor.MiddleCenter);
	skill3Text.textColor = new Color(0.19f, 0.21f, 0.21f);
	skill3Plus = new GUIImage("Textures/Interface/Buttons/Bank", skill3.layer + 0.5f, skill3Text.positionInMeters, new Vector2(-1, -1), true);
	skill3Holder = new GUIImage("Textures/Interface/Map/BlankHolder", skill3.layer + 0.4f, skill3Text.positionInMeters, new Vector2(-1, -1), true);
	UpdateSkillCounters();
	skill3.OnButtonDown = () => {
		skill3.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill3Pushed") as Texture;
	};
	skill3.OnButtonUp = () => {
		skill3.texture = ResourcesController.Load("Textures/Interface/Gameplay/Skill3") as Texture;
	};
	tutorialBomb.Add(skill3);
	tutorialBomb.Add(skill3Text);
	tutorialBomb.Add(skill3Plus);
	tutorialBomb.Add(skill3Holder);
	// Hint booster: refreshes the hint search, replays the longest word found through Select and
	// spends one charge. The replay ends with DestroySelection(false), so the word stays on the
	// board. With no charges it opens the inventory and refreshes the counters when that closes.
	skill1.OnClick = () => {
		TutorialMenu.Dismiss();
		var isCountPlus = Settings.GetSkillCount("Skill1") > 0;
		if(isCountPlus) {
			SetHintWords();
			if(newWordToFind4 != null) {
				SelectWordFound(newWordToFind4);
			} else if(newWordToFind3 != null) {
				SelectWordFound(newWordToFind3);
			}
			AnalyticsController.instance.IncEventAttrib("levelPlayed", "hintsUsed", 1);
			Settings.RemoveSkillCount("Skill1");
			UpdateSkillCounters();
		} else {
			new InventoryMenu(() => {
				UpdateSkillCounters();
			});
		}
	};
	// Shuffle booster: rearranges the tiles through Swap and spends one charge; with no charges it
	// opens the inventory.
	skill2.OnClick = () => {
		TutorialMenu.Dismiss();
		var isCountPlus = Settings.GetSkillCount("Skill2") > 0;
		if(isCountPlus) {
			AudioController.instance.CreateAudio("sfx/ShuffleTiles");
			Swap();
			AnalyticsController.instance.IncEventAttrib("levelPlayed", "shufflesUsed", 1);
			Settings.RemoveSkillCount("Skill2");
			UpdateSkillCounters();
		} else {
			new InventoryMenu(() => {
				UpdateSkillCounters();
			});
		}
	};
	// Bomb booster: the charge is used when the button is pressed, before a row is picked; a press
	// while a row is being picked does nothing. The clear happens in OnButtonUp through
	// selectedCellFunction.
	skill3.OnClick = () => {
		if(isSelectingCell)
			return;
		var isCountPlus = Settings.GetSkillCount("Skill3") > 0;
		if(isCountPlus) {
			ShowBombBoosterTutorial();
			isSelectingCell = true;
			// Runs from OnButtonUp with the tapped tile's [column, row], and only the row is used
			// for clearing.
			selectedCellFunction = (v) => {
				AudioController.instance.CreateAudio("sfx/MatchSpecialTile");
				TutorialMenu.Dismiss();
				Bomb((int) v.x, (int) v.y);
			};
			AnalyticsController.instance.IncEventAttrib("levelPlayed", "bombsUsed", 1);
			Settings.RemoveSkillCount("Skill3");
			UpdateSkillCounters();
		} else {
			new InventoryMenu(() => {
				UpdateSkillCounters();
			});
		}
	};
	// Build order matters: tiles with random letters come first, then blockers, then SetWords,
	// which plants words only in non-blocker cells.
	score = new Dictionary<LevelTargets.LevelTarget, int>();
	selected = new List<GUILetter>();
	selectedString = string.Empty;
	objects = new List<List<GUILetter>>();
	moveObjects = new List<MoveObject>();
	for(int i = 0; i < width; i++) {
		objects.Add(new List<GUILetter>());
		for(int j = 0; j < height; j++) {
			objects[i].Add(CreateLetter(i, j, RandomLetter()));
		}
	}
	// A blocker becomes a "-" tile of the Standart kind, and SetTexture re-applies its texture for
	// the new letter.
	for(int i = 0; i < Settings.blockers.Count; i++) {
		objects[(int) Settings.blockers[i].x][(int) Settings.blockers[i].y].letter = "-";
		objects[(int) Settings.blockers[i].x][(int) Settings.blockers[i].y].type = GUILetter.Type.Standart;
		objects[(int) Settings.blockers[i].x][(int) Settings.blockers[i].y].SetTexture();
	}
	SetWords();
	// With chance Settings.emptyChance, one random non-blocker tile becomes the wildcard ё, which
	// IsWord lets stand for any letter.
	if(UnityEngine.Random.value < Settings.emptyChance) {
		var randomX = UnityEngine.Random.Range(0, 7);
		var randomY = UnityEngine.Random.Range(0, 7);
		var grid = new List<Vector2>();
		for(int i = 0; i < 7; i++) {
			for(int j = 0; j < 7; j++) {
				if(objects[i][j].letter != "-") {
					grid.Add(new Vector2(i, j));
				}
			}
		}
		if(grid.Count > 0) {
			var pos = grid[UnityEngine.Random.Range(0, grid.Count)];
			objects[(int) pos.x][(int) pos.y].letter = "ё";
		}
	}
	// Full-screen black layer behind the intro panel, faded in and out as the panel slides.
	var black = new GUIImageAlpha(false);
	black.layer = -1.5f;
	black.texture = ResourcesController.Load("Textures/Black") as Texture;
	black.sizeInMeters = back.sizeInMeters;
	black.positionInMeters = new Vector2(0f, 0f);
	black.isStatic = true;
	black.isClickable = false;
	black.color = new Color(1f, 1f, 1f, 0f);
	CreateBeforeLevelTargets();
	// Both intro tweens are added at once and their delays count down together. The panel slides
	// in from y 26 between 0.7 and 1.7 seconds, rests, then slides out to y -26 between 2.7 and
	// 3.7 seconds. It is then destroyed, which calls ShowTutorial.
	UpdateController.Timer(0f, () => {
		moveObjects.Add(new MoveObject(new Vector2(0f, 26f), new Vector2(0f, 0f), beforeLevelTargets[0], 1f, 0.7f, () => {
		}, (progress) => {
			SetBeforeLevelTargetsPosition(beforeLevelTargets[0].positionInMeters);
			black.color = new Color(1f, 1f, 1f, progress);
		}));
		moveObjects.Add(new MoveObject(new Vector2(0f, 0f), new Vector2(0f, -26f), beforeLevelTargets[0], 1f, 2.7f, () => {
			DestroyBeforeLevelTargetsPosition();
		}, (progress) => {
			SetBeforeLevelTargetsPosition(beforeLevelTargets[0].positionInMeters);
			black.color = new Color(1f, 1f, 1f, 1f - progress);
		}));
	});

	// Options menu: Quit logs the level as quit and loads location select, destroying this level
	// first.
	var options = new GUIButton("Textures/Interface/Buttons/Options", -4f, new Vector2(9f, -11.7f), new Vector2(2.5f, 2.5f), true);
	options.OnButtonDown = () => {
		options.texture = ResourcesController.Load("Textures/Interface/Buttons/OptionsPushed") as Texture;
	};
	options.OnButtonUp = () => {
		options.texture = ResourcesController.Load("Textures/Interface/Buttons/Options") as Texture;
	};
	options.OnClick = () => {
		new OptionsMenu("Quit", "Continue", () => {
			AnalyticsController.instance.BuildEvent("levelPlayed", "levelWon", false);
			AnalyticsController.instance.BuildEvent("levelPlayed", "levelQuit", true);
			AnalyticsController.instance.BuildEvent("levelPlayed", "wordsFound", wordsCount);
			AnalyticsController.instance.LogEvent("levelPlayed");
			UpdateController.RemoveMenus();
			ScenePassageController.instance.LoadScene<SelectLocationController>((next) => {
				Destroy();
				next();
			});
		}, null, 0f, true, true);
	};
	// Pool of 80 hidden arrow images, where a size of zero marks an image as free for
	// GetSpecialTileArrow.
	for(int i = 0; i < 80; i++) {
		var t = new GUIImage(true);
		t.texture = ResourcesController.Load("Textures/ClearDirection") as Texture;
		t.sizeInMeters = new Vector2(0f, 0f);
		specialTileArrows.Add(t);
	}
}
/// <summary>
/// Returns the first pooled arrow whose size is zero on both axes, or null when none is. Giving an
/// arrow a size takes it out of the free set.
/// </summary>
public GUIImage GetSpecialTileArrow() {
	foreach(var i in specialTileArrows) {
		if(i.sizeInMeters.x == 0) {
			if(i.sizeInMeters.y == 0) {
				return i;
			}
		}
	}
	return null;
}
/// <summary>
/// With zero charges a booster shows the bank icon and hides the holder; with any charges it shows
/// the count on the holder and hides the icon.
/// </summary>
void UpdateSkillCounters() {
	var skill1Count = Settings.GetSkillCount("Skill1");
	skill1Text.text = skill1Count <= 0 ? string.Empty : skill1Count.ToString();
	skill1Plus.sizeInMeters = skill1Count <= 0 ? new Vector2(1.5f, 1.5f) : new Vector2(0, 0);
	skill1Holder.sizeInMeters = skill1Count <= 0 ? new Vector2(0, 0) : new Vector2(1.5f, 1.5f);
	var skill2Count = Settings.GetSkillCount("Skill2");
	skill2Text.text = skill2Count <= 0 ? string.Empty : skill2Count.ToString();
	skill2Plus.sizeInMeters = skill2Count <= 0 ? new Vector2(1.5f, 1.5f) : new Vector2(0, 0);
	skill2Holder.sizeInMeters = skill2Count <= 0 ? new Vector2(0, 0) : new Vector2(1.5f, 1.5f);
	var skill3Count = Settings.GetSkillCount("Skill3");
	skill3Text.text = skill3Count <= 0 ? string.Empty : skill3Count.ToString();
	skill3Plus.sizeInMeters = skill3Count <= 0 ? new Vector2(1.5f, 1.5f) : new Vector2(0, 0);
	skill3Holder.sizeInMeters = skill3Count <= 0 ? new Vector2(0, 0) : new Vector2(1.5f, 1.5f);
}
/// <summary>
/// Converts a grid cell to a world position. Column 0 sits at x -9 and column 6 at 9. Row 0 is at y
/// 10.35 and each row is 3 lower, so row 6 is -7.65 and row -1, where new tiles spawn, is 13.35.
/// </summary>
Vector2 GetPosition(int x, int y) {
	return new Vector2(7f * letterWidth / -2f + letterWidth / 2f, 10.35f) + new Vector2(x * letterWidth, -y * letterHeight);
}
/// <summary>
/// Linear search of the grid; a tile not on the board yields (-100, -100).
/// </summary>
Vector2 GetMatrixPosition(GUILetter l) {
	for(int i = 0; i < 7; i++) {
		for(int j = 0; j < 7; j++) {
			if(objects[i][j] == l) {
				return new Vector2(i, j);
			}
		}
	}
	return new Vector2(-100, -100);
}
/// <summary>
/// Coolness 4: adds the tile's whole row to the removal and draws lightning across the screen at
/// the row's height. Tiles already selected are skipped, so none is added twice.
/// </summary>
void AddCoolAffectedToSelected4(GUILetter cool) {
	var cell = GetMatrixPosition(cool);
	var y = (int) cell.y;
	var start = new Vector2(-CameraController.widthInMeters / 2f - 1f, cool.positionInMeters.y);
	var end = new Vector2(CameraController.widthInMeters / 2f + 1f, cool.positionInMeters.y);
	LightningController.Attack(start, end, -1.5f, 0.5f);
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[i][y]))
			selected.Add(objects[i][y]);
	}
}
/// <summary>
/// Coolness 5: adds the whole row and the whole column.
/// </summary>
void AddCoolAffectedToSelected5(GUILetter cool) {
	var cell = GetMatrixPosition(cool);
	var y = (int) cell.y;
	var x = (int) cell.x;
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[i][y]))
			selected.Add(objects[i][y]);
	}
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[x][i]))
			selected.Add(objects[x][i]);
	}
}
/// <summary>
/// Coolness 6 or more: adds the row, the column and both diagonals, each diagonal walked outward
/// from the tile to the board edge.
/// </summary>
void AddCoolAffectedToSelected6(GUILetter cool) {
	var cell = GetMatrixPosition(cool);
	var y = (int) cell.y;
	var x = (int) cell.x;
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[i][y]))
			selected.Add(objects[i][y]);
	}
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[x][i]))
			selected.Add(objects[x][i]);
	}
	int d1x = x - 1, d1y = y - 1, d2x = x - 1, d2y = y + 1, d3x = x + 1, d3y = y + 1, d4x = x + 1, d4y = y - 1;
	for(; d1x >= 0 && d1y >= 0; d1x--, d1y--)
		if(!selected.Contains(objects[d1x][d1y])) {
			selected.Add(objects[d1x][d1y]);
		}
	for(; d2x >= 0 && d2y < 7; d2x--, d2y++)
		if(!selected.Contains(objects[d2x][d2y])) {
			selected.Add(objects[d2x][d2y]);
		}
	for(; d3x < 7 && d3y < 7; d3x++, d3y++)
		if(!selected.Contains(objects[d3x][d3y])) {
			selected.Add(objects[d3x][d3y]);
		}
	for(; d4x < 7 && d4y >= 0; d4x++, d4y--)
		if(!selected.Contains(objects[d4x][d4y])) {
			selected.Add(objects[d4x][d4y]);
		}
}
/// <summary>
/// Adds the row, the column and the diagonal running down-right through the tile, then turns a
/// random plain tile into a coolness 4 special.
/// </summary>
void AddCoolAffectedToSelected7(GUILetter cool) {
	var cell = GetMatrixPosition(cool);
	var y = (int) cell.y;
	var x = (int) cell.x;
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[i][y]))
			selected.Add(objects[i][y]);
	}
	for(int i = 0; i < 7; i++) {
		if(!selected.Contains(objects[x][i]))
			selected.Add(objects[x][i]);
	}
	// i runs from -7 to 7, and offsets that leave the board are skipped.
	for(int i = -Mathf.Max(width, height); i <= Mathf.Max(width, height); i++) {
		if(x + i < 0 || x + i >= width || y + i < 0 || y + i >= height)
			continue;
		if(!selected.Contains(objects[i + x][i + y]))
			selected.Add(objects[i + x][i + y]);
	}
	// Candidates are tiles still on the board that are neither special nor blockers.
	var candidates = new List<Vector2>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			if(objects[i][j].coolness > 0)
				continue;
			if(objects[i][j].gameObject == null)
				continue;
			if(!IsNormalLetter(objects[i][j].letter))
				continue;
			candidates.Add(new Vector2(i, j));
		}
	}
	if(candidates.Count > 0) {
		var newCool = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		x = (int) newCool.x;
		y = (int) newCool.y;
		objects[x][y].coolness = 4;
	}
}
/// <summary>
/// Settles the board after tiles are removed. Each pass moves every hole upward by swapping it with
/// a tile above and animating that tile down. Only a pass that moves nothing fills the remaining
/// holes with new tiles from row -1. Passes repeat every 0.125 seconds while holes are found, and
/// onEnd runs on the first pass that finds none.
/// </summary>
void MoveDownLetters(VoidVoid onEnd, bool recursive = false) {
	float speed = 0.25f;
	var counter = 0;
	List<Vector2> s = new List<Vector2>();
	// Here x is the row and y the column, so objects[y][x] is the cell at column y, row x. s
	// collects holes as (column, row).
	for(int x = 0; x < 7; x++) {
		var isAnyMove = true;
		for(int y = 0; y < 7; y++) {
			if(objects[y][x].gameObject == null) {
				s.Add(new Vector2(y, x));
				isAnyMove = false;
			} else if(objects[y][x].letter != "-") {
				isAnyMove = false;
			}
		}
		// counter ends as the row just below the lowest row made only of blockers, or 0 when there
		// is no such row. Holes on that row take nothing from above.
		if(isAnyMove) {
			counter = x + 1;
		}
	}
	// Holes are handled from the bottom row up, so lower holes claim tiles first.
	s.Sort((a, b) => {
		return (int) b.y - (int) a.y;
	});
	// moving is kept across the recursive passes of one settle, so a cell already used in this
	// settle is not used as a source again.
	if(!recursive)
		moving.Clear();
	var emptyCells = new List<Vector2>();
	var isAnyChangesNoRecurse = false;
	foreach(var p in s) {
		var can = new List<Vector2>();
		var selfX = (int) p.x;
		var selfY = (int) p.y;
		moving.Add(selfX.ToString() + selfY.ToString());
		// Sources are searched in every row above the hole, in columns selfX - 1 through selfX,
		// since maxX is exclusive.
		for(int j = selfY - 1; j >= 0; j--) {
			var minX = selfX - 1;
			var maxX = selfX + 1;
			if(minX < 0) {
				minX = 0;
			}
			if(maxX > width) {
				maxX = width;
			}
			for(int i = minX; i < maxX; i++) {
				if(objects[i][j].gameObject == null)
					continue;
				if(objects[i][j].letter == "-")
					continue;
				if(moving.Contains(i.ToString() + j.ToString()))
					continue;
				if(selfY == counter)
					continue;
				can.Add(new Vector2(i, j));
			}
		}
		if(can.Count > 0) {
			int x, y;
			// The closest source by Manhattan distance wins, and the tile directly above is forced
			// to distance 0. For hole (3, 5), source (3, 4) beats (2, 4), which is at distance 2.
			can.Sort((a, b) => {
				var distanceA = Mathf.Abs((int) a.x - selfX) + Mathf.Abs((int) a.y - selfY);
				if((int) a.y == selfY - 1 && (int) a.x == selfX)
					distanceA = 0;
				var distanceB = Mathf.Abs((int) b.x - selfX) + Mathf.Abs((int) b.y - selfY);
				if((int) b.y == selfY - 1 && (int) b.x == selfX)
					distanceB = 0;
				return distanceA - distanceB;
			});
			var to = can[0];
			x = selfX;
			y = selfY;
			// The swap puts the hole where the source was, so the next pass fills it from further
			// up.
			var temp = objects[x][y];
			objects[x][y] = objects[(int) to.x][(int) to.y];
			objects[(int) to.x][(int) to.y] = temp;
			// The tween moves the real tile from its old cell to the hole over 0.125 seconds.
			var m = new MoveObject(GetPosition((int) to.x, (int) to.y), GetPosition(x, y), objects[x][y], speed * 0.5f);
			moveObjects.Add(m);
			moving.Add(((int) to.x).ToString() + ((int) to.y).ToString());
			isAnyChangesNoRecurse = true;
		} else {
			emptyCells.Add(p);
		}
	}
	// New tiles are created only on passes with no swaps, so existing tiles fall first. Each new
	// tile spawns at row -1 above its column and slides straight to its hole.
	if(!isAnyChangesNoRecurse) {
		foreach(var p in emptyCells) {
			var x = (int) p.x;
			var y = (int) p.y;
			objects[x][y] = CreateLetter(x, -1, RandomLetter());
			var m = new MoveObject(GetPosition(x, -1), GetPosition(x, y), objects[x][y], speed * 0.5f);
			moveObjects.Add(m);
		}
	}
	// s was collected before this pass's changes, so one more pass runs after the last fill, finds
	// no holes and calls onEnd.
	if(s.Count > 0) {
		UpdateController.Timer(speed * 0.5f, () => {
			MoveDownLetters(onEnd, true);
		});
	} else {
		onEnd();
	}
}
/// <summary>
/// Removes every selected tile, then runs the follow-up chain once the last shrink ends. Selected
/// special tiles add their blast cells first, and blockers among the cells are left in place.
/// </summary>
void RemoveWord() {
	Debug.Log("--- REMOVE WORD ---");
	if(instance.selected.Count <= 0) {
		return;
	}
	var speed = 0.3f;
	TutorialMenu.Dismiss();
	// Replacing the list drops any tweens still running.
	moveObjects = new List<MoveObject>();
	// The loop rereads selected.Count, so special tiles pulled in by another's blast also fire,
	// and blasts chain.
	for(int i = 0; i < selected.Count; i++) {
		if(selected[i].coolness == 0)
			continue;
		if(selected[i].coolness == 4)
			AddCoolAffectedToSelected4(selected[i]);
		if(selected[i].coolness == 5)
			AddCoolAffectedToSelected5(selected[i]);
		if(selected[i].coolness >= 6)
			AddCoolAffectedToSelected6(selected[i]);
		if(selected[i].coolness >= 4)
			AudioController.instance.CreateAudio("sfx/MatchSpecialTile");
	}
	bool movedDown = false;
	int counter = 0;
	// The path string and tile list are copied because the fields are reset at the end of this
	// call, before the tweens finish.
	var selectedStringCopy = instance.selectedString;
	var c = new List<GUILetter>(instance.selected);
	var types = new List<GUILetter.Type>();
	AudioController.instance.CreateAudio("sfx/MatchWord");
	foreach(GUILetter e in c) {
		if(!IsNormalLetter(e.letter))
			continue;
		e.RemoveCoolEffect();
		// A throwaway GUILetter shares the tile's gameObject, so it can shrink while the tile in
		// the cell is already marked empty.
		var tmp = new GUILetter(false);
		tmp.gameObject = e.gameObject;
		tmp.type = e.type;
		tmp.layer = e.layer;
		tmp.positionInMeters = e.positionInMeters;
		counter++;
		types.Add(tmp.type);
		// Each tile shrinks to 0.2 over 0.3 seconds with t * t easing. Then its object goes to
		// GamePullController.DestroyLetter and the tile scores.
		var m = new MoveObject(tmp.sizeInMeters, new Vector2(0.2f, 0.2f), tmp, speed, (t) => {
			return t * t;
		}, 0f, () => {
			GamePullController.DestroyLetter(tmp.gameObject);
			AddScore(tmp.type);
			counter--;
			// counter reaches zero in the last tile's end callback, and movedDown keeps the chain
			// from starting twice.
			if(counter <= 0 && !movedDown) {
				movedDown = true;
				// Follow-up chain: tile achievements, word achievements, move counting, a 0.36
				// second pause, refilling, then the win check and board upkeep. Each step runs as
				// the callback of the one before, so popups close before tiles fall.
				void onTilesChecked() {
					void onWordChecked() {
						// A bomb clears with an empty path string, so it counts no word and uses
						// no move.
						if(selectedStringCopy.Length > 0) {
							wordsCount++;
							movesMade++;
							movesLeft--;
							movesText.text = string.Empty + movesLeft;
						}
						void moveDown() {
							void afterMoveDown() {
								CheckScore();
								if(!isGameOver) {
									var isTutorSpec = false;
									// Level 2 tutorial in location 0: after the first word, with
									// Tutorial06 unseen, column 3 rows 1 to 5 are set to spell
									// "bunny" and the middle tile becomes a coolness 6 special.
									// These are the cells Tutorial06 highlights.
									if(Settings.level == 2 && wordsCount >= 1 && PlayerPrefs.GetInt("Tutorial06", 0) <= 0 && Settings.location == 0) {
										isTutorSpec = true;
										objects[3][1].letter = "b";
										objects[3][2].letter = "u";
										objects[3][3].letter = "n";
										objects[3][4].letter = "n";
										objects[3][5].letter = "y";
									}
									// A word of 4 or more letters creates one special on a random
									// plain tile, with coolness equal to the word length. Coolness
									// 4 clears a row, 5 a row and column, and 6 or more both
									// diagonals as well.
									if(selectedStringCopy.Length >= 4 && !isTutorSpec) {
										var candidates = new List<Vector2>();
										for(int i = 0; i < width; i++) {
											for(int j = 0; j < height; j++) {
												if(objects[i][j].coolness > 0)
													continue;
												if(objects[i][j].gameObject == null)
													continue;
												if(!IsNormalLetter(objects[i][j].letter))
													continue;
												candidates.Add(new Vector2(i, j));
											}
										}
										if(candidates.Count > 0) {
											var newCool = candidates[UnityEngine.Random.Range(0, candidates.Count)];
											int x = (int) newCool.x;
											int y = (int) newCool.y;
											objects[x][y].coolness = selectedStringCopy.Length;
										}
									} else if(isTutorSpec) {
										objects[3][3].coolness = 6;
									}
									if(selectedStringCopy.Length > bestWord.Length) {
										var str = selectedStringCopy.Replace('ё', '?');
										bestWord = str.ToUpper();
									}
									FindWord();
									// When no word can be traced on the refilled board, the board
									// is shuffled, except for the tutorial board just set.
									if(SetHintWords() == false && isTutorSpec == false) {
										Swap();
									}
									void showTutorial() {
										ShowTutorial();
									}
									UpdateController.Timer(0.1f, showTutorial);
								}
							}
							MoveDownLetters(afterMoveDown);
						}
						UpdateController.Timer(speed * 1.2f, moveDown);
					}
					CheckWordFoundAchievements(selectedStringCopy, onWordChecked);
				}
				CheckTileAchievements(types, onTilesChecked);
			}
		});
		moveObjects.Add(m);
		// Nulling gameObject marks the cell as a hole for MoveDownLetters.
		GUIController.Remove(e.gameObject, e);
		e.gameObject = null;
	}
	instance.selectedString = string.Empty;
	instance.selected = new List<GUILetter>();
}
List<Vector2> newWordToFind3;
List<Vector2> newWordToFind4;
/// <summary>
/// Plays a word path one tile every 0.2 seconds, then clears it 1 second after the last tile: 3
/// tiles are added at 0, 0.2 and 0.4 seconds and cleared at 1.6. The hint form uses the separate
/// False path; the other form, used by the hint booster, goes through Select and
/// DestroySelection(false).
/// </summary>
void SelectWordFound(List<Vector2> wordToSelect, bool isHint = false) {
	if(isHint) {
		Debug.Log(isHint + " " + UpdateController.timeSinceLevelLoad);
		// An automatic hint is skipped while the player has a path, another hint is showing or a
		// bomb row is being picked.
		if(selected.Count > 0 || selectedFalse.Count > 0 || isSelectingCell)
			return;
	}
	float speed = 0.2f;
	// Slide input stays blocked until the clearing timer runs Allow.
	Forbid("SelectWordFound");
	if(isHint) {
		for(int i = 0; i < wordToSelect.Count; i++) {
			var toSelect = objects[(int) wordToSelect[i].x][(int) wordToSelect[i].y];
			// toSelect is declared inside the loop, so each timer captures its own tile.
			UpdateController.Timer(speed * i, () => {
				AudioController.instance.CreateAudio("sfx/SelectTile");
				SelectFalse(toSelect);
			});
		}
		UpdateController.Timer(speed * wordToSelect.Count + 1f, () => {
			AudioController.instance.CreateAudio("sfx/FindWord");
			DestroySelectionFalse();
			Allow("SelectWordFound");
		});
	} else {
		for(int i = 0; i < wordToSelect.Count; i++) {
			var toSelect = objects[(int) wordToSelect[i].x][(int) wordToSelect[i].y];
			UpdateController.Timer(speed * i, () => {
				Select(toSelect);
			});
		}
		UpdateController.Timer(speed * wordToSelect.Count + 1f, () => {
			DestroySelection(false);
			Allow("SelectWordFound");
		});
	}
}
/// <summary>
/// Clears row y: draws lightning along it, then on a zero-delay timer adds the row's 7 tiles to
/// selected and runs RemoveWord on them.
/// </summary>
void Bomb(int x, int y) {
	selected = new List<GUILetter>();
	Forbid("Bomb");
	var start = new Vector2(-CameraController.widthInMeters / 2f - 1f, objects[x][y].positionInMeters.y);
	var end = new Vector2(CameraController.widthInMeters / 2f + 1f, objects[x][y].positionInMeters.y);
	LightningController.Attack(start, end, -1.5f, 0.5f);
	// Because this runs on a timer, the resets OnButtonUp makes after its callback happen first,
	// and the row goes into the fresh list.
	UpdateController.Timer(0f, () => {
		Allow("Bomb");
		for(int i = 0; i < 7; i++) {
			selected.Add(objects[i][y]);
		}
		RemoveWord();
	});
}
private class IsHereAWordSearchStackElement {
}
/// <summary>
/// Collects words of exactly length letters from a letter pool, using WordsController's state
/// machine from state. Each word found is appended to words, and the result says whether any was
/// found.
/// </summary>
bool FindWordsInList(int length, ref List<KeyValuePair<char, int>> lettersList, ref List<string> words, int state, string found = "", bool isFirst = true) {
	// The first call repeats the search until no more word can be spelled from what is left of the
	// pool. Each search takes the letters of the word it finds out of the pool.
	if(isFirst) {
		var foundAny = false;
		while(FindWordsInList(length, ref lettersList, ref words, state, found, false)) {
			foundAny = true;
		}
		return foundAny;
	}
	if(found.Length >= length) {
		// A space transition from the current state marks the letters so far as a complete word.
		if(found.Length == length && WordsController.instance.NextState(state, ' ') >= 0) {
			words.Add(found);
			return true;
		}
		return false;
	}
	// Depth-first over the letters still in the pool, tried in a random order so every shuffle
	// plants different words.
	var order = new List<int>();
	for(int i = 0; i < lettersList.Count; i++) {
		order.Add(i);
	}
	order = RandomShuffle(order);
	for(int i = 0; i < order.Count; i++) {
		var pair = lettersList[order[i]];
		if(pair.Value <= 0)
			continue;
		var nextState = WordsController.instance.NextState(state, pair.Key);
		if(nextState < 0)
			continue;
		// The letter is taken from the pool before recursing and given back only if that branch
		// fails, so a found word's letters stay taken.
		lettersList[order[i]] = new KeyValuePair<char, int>(pair.Key, pair.Value - 1);
		if(FindWordsInList(length, ref lettersList, ref words, nextState, found + pair.Key, false))
			return true;
		lettersList[order[i]] = new KeyValuePair<char, int>(pair.Key, lettersList[order[i]].Value + 1);
	}
	return false;
}
/// <summary>
/// "-" is a blocker and " " a free cell in map; any other value is a playable letter.
/// </summary>
bool IsNormalLetter(string letter) {
	if(letter == "-")
		return false;
	if(letter == " ")
		return false;
	return true;
}
/// <summary>
/// Shuffle: keeps blockers in place and keeps the same multiset of letters. It plants as many
/// 4-letter words from that multiset as fit and scatters the rest. Tile objects are reused: each
/// cell takes a tile whose letter matches its new letter, and the tile jumps there without a tween.
/// </summary>
void Swap() {
	map = new List<List<string>>();
	for(int i = 0; i < width; i++) {
		map.Add(new List<string>());
		for(int j = 0; j < height; j++) {
			map[i].Add(" ");
		}
	}
	// dictionary counts each playable letter. dictionaryStart groups every tile, blockers
	// included, by its first character so the tiles can be handed back out.
	var dictionary = new Dictionary<char, int>();
	var dictionaryStart = new Dictionary<char, List<GUILetter>>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			if(IsNormalLetter(objects[i][j].letter))
				dictionary[objects[i][j].letter[0]] = dictionary.ContainsKey(objects[i][j].letter[0]) ? dictionary[objects[i][j].letter[0]] + 1 : 1;
			else
				map[i][j] = objects[i][j].letter;
			if(dictionaryStart.ContainsKey(objects[i][j].letter[0])) {
				dictionaryStart[objects[i][j].letter[0]].Add(objects[i][j]);
			} else {
				dictionaryStart.Add(objects[i][j].letter[0], new List<GUILetter>());
				dictionaryStart[objects[i][j].letter[0]].Add(objects[i][j]);
			}
		}
	}
	var chars = new List<KeyValuePair<char, int>>();
	var words = new List<string>();
	foreach(var pair in dictionary) {
		chars.Add(new KeyValuePair<char, int>(pair.Key, pair.Value));
	}

	// FindWordsInList mutates chars, leaving only the letters not used by the words it found.
	FindWordsInList(4, ref chars, ref words, WordsController.instance.NextState(0, ' '));
	var grid = new List<Vector2>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			grid.Add(new Vector2(i, j));
		}
	}
	grid = RandomShuffle(grid);
	wordToFind4 = null;
	wordToFind3 = null;
	// Each word is tried from cells in random order, and SetWord undoes its own changes on
	// failure.
	foreach(var str in words) {
		var isSet = false;
		List<Vector2> temp;
		for(int i = 0; i < grid.Count && !isSet; i++) {
			temp = SetWord((int) grid[i].x, (int) grid[i].y, str);
			if(temp != null) {
				if(wordToFind4 == null || temp.Count > wordToFind4.Count)
					wordToFind4 = temp;
				if(wordToFind3 == null || temp.Count < wordToFind3.Count)
					wordToFind3 = temp;
				isSet = true;
			}
		}
		// A word that fits nowhere gives its letters back to the pool, so they are still placed as
		// filler.
		if(!isSet) {
			foreach(var s in str) {
				for(int i = 0; i < chars.Count; i++) {
					if(chars[i].Key == s) {
						chars[i] = new KeyValuePair<char, int>(s, chars[i].Value + 1);
					}
				}
			}
		}
	}
	var charListFromDict = new List<string>();
	foreach(var pair in chars) {
		for(int i = 0; i < pair.Value; i++) {
			charListFromDict.Add(pair.Key + string.Empty);
		}
	}
	charListFromDict = RandomShuffle(charListFromDict);
	var ii = 0;
	// The free cells equal the letters left in the pool, so every leftover letter is placed once.
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			if(map[i][j] == " ") {
				map[i][j] = charListFromDict[ii];
				ii++;
			}
		}
	}

	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			// Takes the last tile in the group for this letter, so each tile object is used once.
			objects[i][j] = dictionaryStart[map[i][j][0]][dictionaryStart[map[i][j][0]].Count - 1];
			dictionaryStart[map[i][j][0]].RemoveAt(dictionaryStart[map[i][j][0]].Count - 1);
			objects[i][j].positionInMeters = GetPosition(i, j);
		}
	}
	SetHintWords();
}
void FindWord() {}
/// <summary>
/// Up to 200 times, gives the cells random letters and stops as soon as any of them starts a
/// traceable word. It logs when every try fails.
/// </summary>
void SetLettersToBeAWord(List<Vector2> toSet) {
	for(int i = 0; i < 200; i++) {
		for(int j = 0; j < toSet.Count; j++) {
			objects[(int) toSet[j].x][(int) toSet[j].y].letter = RandomLetter();
		}
		var wordCells = new List<Vector2>();
		for(int j = 0; j < toSet.Count; j++) {
			wordCells = IsHereAWord((int) toSet[j].x, (int) toSet[j].y);
			if(wordCells != null) {
				return;
			}

		}
	}
	Debug.Log("OMG NO WORDS CALL A POLICE!!");
}
/// <summary>
/// Depth-first search from (x, y) through neighbouring playable tiles for a path of 3 to 5 letters
/// that is a dictionary word. Returns the first such path's cells in order, or null.
/// </summary>
List<Vector2> IsHereAWord(int x, int y) {
	if(!IsNormalLetter(objects[x][y].letter))
		return null;
	// words and path are parallel stacks pairing each prefix with its route, a string with one
	// digit per coordinate, so "2333" means cells (2, 3) then (3, 3). Single digits hold because
	// the board is 7 wide.
	var visited = new HashSet<string>();
	var words = new Stack<string>();
	var path = new Stack<string>();
	words.Push(objects[x][y].letter);
	path.Push(x.ToString() + y.ToString());
	while(path.Count > 0) {
		var prefix = words.Pop();
		var route = path.Pop();
		if(visited.Contains(route))
			continue;
		visited.Add(route);
		// A prefix is checked before it is extended, so a 3-letter word ends the search even when
		// longer ones exist.
		if(prefix.Length >= 3 && WordsController.instance.Contains(prefix)) {
			var ret = new List<Vector2>();
			for(int i = 0; i < route.Length; i += 2) {
				int _x = int.Parse(string.Empty + route[i]);
				int _y = int.Parse(string.Empty + route[i + 1]);
				ret.Add(new Vector2(_x, _y));
			}
			return ret;
		}
		// Prefixes of 5 letters are not extended.
		if(prefix.Length >= 5)
			continue;
		var lastX = int.Parse(string.Empty + route[route.Length - 2]);
		var lastY = int.Parse(string.Empty + route[route.Length - 1]);
		for(int dx = -1; dx <= 1; dx++) {
			for(int dy = -1; dy <= 1; dy++) {
				if(dx == 0 && dy == 0) {
					continue;
				}
				int newx = lastX + dx;
				if(newx < 0 || newx >= 7)
					continue;
				int newy = lastY + dy;
				if(newy < 0 || newy >= 7)
					continue;
				if(!IsNormalLetter(objects[newx][newy].letter))
					continue;
				// A cell already on the route is not reused.
				var isInPath = false;
				for(int i = 0; i < route.Length; i += 2) {
					int onX = int.Parse(string.Empty + route[i]);
					int onY = int.Parse(string.Empty + route[i + 1]);
					if(onX == newx && onY == newy) {
						isInPath = true;
						break;
					}
				}
				if(isInPath)
					continue;
				words.Push(prefix + objects[newx][newy].letter);
				path.Push(route + newx.ToString() + newy.ToString());
			}
		}
	}
	return null;
}
string RandomLetter() {
	return WordsController.instance.LetterByChance();
}
/// <summary>
/// Tells whether the path string is a dictionary word of 3 or more letters. Each wildcard ё is
/// replaced in turn by every letter in WordsController.lettersByChance before recursing past it,
/// and any match makes the result true.
/// </summary>
bool IsWord(string word, int checkedCount = 0) {
	if(checkedCount >= word.Length) {
		return word.Length > 2 && WordsController.instance.Contains(word);
	}
	// checkedCount walks the string, and letters before it are already fixed.
	if(word[checkedCount] != 'ё') {
		return IsWord(word, checkedCount + 1);
	}
	var part1 = checkedCount != 0 ? word.Substring(0, checkedCount) : string.Empty;
	var part2 = checkedCount != word.Length - 1 ? word.Substring(checkedCount + 1, word.Length - checkedCount - 1) : string.Empty;
	for(int i = 0; i < WordsController.instance.lettersByChance.Count; i++) {
		if(IsWord(part1 + WordsController.instance.lettersByChance[i] + part2, checkedCount + 1)) {
			return true;
		}
	}
	return false;
}
/// <summary>
/// Two tiles are adjacent when their centres are closer than 1.8 times the tile size, 5.4 meters.
/// Side neighbours at 3 and diagonal ones at about 4.24 pass, while tiles two cells apart, at 6, do
/// not. A missing or removed tile is never near.
/// </summary>
bool IsNear(GUILetter a, GUILetter b) {
	if(a == null || b == null)
		return false;
	if(a.gameObject == null || b.gameObject == null)
		return false;
	return Vector2.Distance(a.positionInMeters, b.positionInMeters) < (letterWidth + letterHeight) / 2f * 1.8f;
}
/// <summary>
/// Adds a tile to the player's path, or trims the path back to a tile already on it, then
/// retextures the path according to whether it spells a word. Any touch resets the idle timer for
/// automatic hints.
/// </summary>
void Select(GUILetter obj) {
	timeIdle = 0;
	// In bomb-target mode the path holds just the last tapped tile, with no overlays.
	if(isSelectingCell) {
		if(selected.Count > 0)
			selected.Clear();
		selectedString = string.Empty;
		lastSelectedString = string.Empty;
		selected.Add(obj);
		return;
	}
	// Going back over a tile already on the path removes everything after it: one letter and one
	// set of overlays per tile removed.
	if(selected.Contains(obj)) {
		if(selected.Count >= 2) {
			if(obj != selected[selected.Count - 1]) {
				for(int i = selected.Count - 1; obj != selected[i]; i--) {
					DeSelect(selected[i]);
					selected.RemoveAt(i);
					selectedString = selectedString.Remove(selectedString.Length - 1);
					selectedArrows[selectedArrows.Count - 1].Destroy();
					selectedArrows.RemoveAt(selectedArrows.Count - 1);
					selectedLines[selectedLines.Count - 1].Destroy();
					selectedLines.RemoveAt(selectedLines.Count - 1);
					selectedWhite[selectedWhite.Count - 1].Destroy();
					selectedWhite.RemoveAt(selectedWhite.Count - 1);
				}
			}
		}
	} else if(selected.Count < 1 || IsNear(selected[selected.Count - 1], obj)) {
		// A new tile must be next to the last one; the first tile of a path can be any tile.
		AudioController.instance.CreateAudio("sfx/SelectTile");
		selectedString += obj.letter;
		obj.sizeInMeters = new Vector2(letterWidth * 0.9f, letterHeight * 0.9f);
		selected.Add(obj);
		selectedWhite.Add(CreateSelectedWhite(selected[selected.Count - 1]));
		if(selected.Count > 1) {
			// The arrow and line are drawn at the earlier tile, pointing toward the new one. The
			// difference passed is the earlier cell minus the new one, in grid cells.
			selectedArrows.Add(CreateSelectedArrow(selected[selected.Count - 2], -GetMatrixPosition(selected[selected.Count - 1]) + GetMatrixPosition(selected[selected.Count - 2])));
			selectedLines.Add(CreateSelectedLine(selected[selected.Count - 2], -GetMatrixPosition(selected[selected.Count - 1]) + GetMatrixPosition(selected[selected.Count - 2])));
		}
	}
	// The word sound plays only when the path becomes a word it was not on the previous call.
	if(IsWord(selectedString)) {
		if(!selectedString.Equals(lastSelectedString)) {
			AudioController.instance.CreateAudio("sfx/FindWord");
		}
		foreach(GUILetter l in selected) {
			l.texture = GUILetter.selectedTexture;
		}
	} else {
		foreach(GUILetter l in selected) {
			l.SetTexture();
		}
	}
	lastSelectedString = selectedString;
}
/// <summary>
/// Same path rules as Select, for the automatic hint, without sounds or bomb mode.
/// </summary>
void SelectFalse(GUILetter obj) {
	if(isSelectingCell)
		return;
	if(selectedFalse.Contains(obj)) {
		if(selectedFalse.Count >= 2) {
			if(obj != selectedFalse[selectedFalse.Count - 1]) {
				for(int i = selectedFalse.Count - 1; obj != selectedFalse[i]; i--) {
					DeSelect(selectedFalse[i]);
					selectedFalse.RemoveAt(i);
					selectedString = selectedString.Remove(selectedString.Length - 1);
					selectedArrowsFalse[selectedArrowsFalse.Count - 1].Destroy();
					selectedArrowsFalse.RemoveAt(selectedArrowsFalse.Count - 1);
					selectedLinesFalse[selectedLinesFalse.Count - 1].Destroy();
					selectedLinesFalse.RemoveAt(selectedLinesFalse.Count - 1);
					selectedWhiteFalse[selectedWhiteFalse.Count - 1].Destroy();
					selectedWhiteFalse.RemoveAt(selectedWhiteFalse.Count - 1);
				}
			}
		}
	} else if(selectedFalse.Count < 1 || IsNear(selectedFalse[selectedFalse.Count - 1], obj)) {
		selectedString += obj.letter;
		obj.sizeInMeters = new Vector2(letterWidth * 0.9f, letterHeight * 0.9f);
		selectedFalse.Add(obj);
		selectedWhiteFalse.Add(CreateSelectedWhite(selectedFalse[selectedFalse.Count - 1]));
		if(selectedFalse.Count > 1) {
			selectedArrowsFalse.Add(CreateSelectedArrow(selectedFalse[selectedFalse.Count - 2], -GetMatrixPosition(selectedFalse[selectedFalse.Count - 1]) + GetMatrixPosition(selectedFalse[selectedFalse.Count - 2])));
			selectedLinesFalse.Add(CreateSelectedLine(selectedFalse[selectedFalse.Count - 2], -GetMatrixPosition(selectedFalse[selectedFalse.Count - 1]) + GetMatrixPosition(selectedFalse[selectedFalse.Count - 2])));
		}
	}
	if(IsWord(selectedString)) {
		foreach(GUILetter l in selectedFalse) {
			l.texture = GUILetter.selectedTexture;
		}
	} else {
		foreach(GUILetter l in selectedFalse) {
			l.SetTexture();
		}
	}
}
/// <summary>
/// Returns a tile to full size and its normal texture.
/// </summary>
void DeSelect(GUILetter obj) {
	obj.sizeInMeters = new Vector2(letterWidth, letterHeight);
	obj.SetTexture();
}
/// <summary>
/// Picks a tile kind at random, weighted by the level's target counts, so a kind with a zero target
/// does not appear unless every weight is zero. Targets 10, 5 and 0 give Standart for draws 0 to 9
/// and Ice for 10 to 14. With every weight zero, Range(0, 0) gives 0 and the final return yields
/// Standart.
/// </summary>
GUILetter.Type LetterTypeByChance() {
	int sum = 0;
	for(int i = 0; i < 3; i++) {
		sum += Settings.levelTargets.targets[(LevelTargets.LevelTarget) i];
	}
	int random = UnityEngine.Random.Range(0, sum);
	if(random < Settings.levelTargets.targets[LevelTargets.LevelTarget.Standart]) {
		return GUILetter.Type.Standart;
	}
	random -= Settings.levelTargets.targets[LevelTargets.LevelTarget.Standart];
	if(random < Settings.levelTargets.targets[LevelTargets.LevelTarget.Ice]) {
		return GUILetter.Type.Ice;
	}
	random -= Settings.levelTargets.targets[LevelTargets.LevelTarget.Ice];
	if(random < Settings.levelTargets.targets[LevelTargets.LevelTarget.Legend]) {
		return GUILetter.Type.Legend;
	}
	random -= Settings.levelTargets.targets[LevelTargets.LevelTarget.Legend];
	return GUILetter.Type.Standart;
}
/// <summary>
/// Makes a tile at grid cell (x, y) with a random kind. Dragging over a playable tile adds it to
/// the path.
/// </summary>
GUILetter CreateLetter(int x, int y, string letterValue) {
	var letter = new GUILetter(LetterTypeByChance());
	letter.layer = -3f;
	letter.OnButtonDownOver = () => {
		if(!IsNormalLetter(letter.letter))
			return;
		Select(letter);
	};
	letter.sizeInMeters = new Vector2(letterWidth, letterHeight);
	letter.positionInMeters = GetPosition(x, y);
	letter.letter = letterValue;
	return letter;
}
/// <summary>
/// Shuffles the list in place and returns the same list.
/// </summary>
static List<T> RandomShuffle<T>(List<T> array) {
	var currentIndex = array.Count;
	while(currentIndex != 0) {
		// randomIndex is in [0, currentIndex) before the decrement, so each element can swap with
		// itself. Random.value can be 1, which would give currentIndex, so it is capped below it.
		var randomIndex = Mathf.Min((int) Mathf.Floor(UnityEngine.Random.value * currentIndex), currentIndex - 1);
		currentIndex--;
		var temp = array[currentIndex];
		array[currentIndex] = array[randomIndex];
		array[randomIndex] = temp;
	}
	return array;
}
/// <summary>
/// First-time word planting: visits every cell in random order and tries to plant a random
/// dictionary word of 3 to 5 letters starting there. Cells no word reaches keep the random letter
/// CreateLetter gave them.
/// </summary>
void SetWords() {
	map = new List<List<string>>();
	for(int i = 0; i < width; i++) {
		map.Add(new List<string>());
		for(int j = 0; j < height; j++) {
			map[i].Add(IsNormalLetter(objects[i][j].letter) ? " " : objects[i][j].letter);
		}
	}
	var grid = new List<Vector2>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			grid.Add(new Vector2(i, j));
		}
	}
	grid = RandomShuffle(grid);
	wordToFind4 = null;
	wordToFind3 = null;
	for(int i = 0; i < grid.Count; i++) {
		var word = string.Empty;
		// Draws again until a word has 3 to 5 letters, so the loop ends only when the dictionary
		// supplies one.
		do {
			word = WordsController.instance.RandomWord();
		} while(word.Length > 5 || word.Length < 3);
		var temp = SetWord((int) grid[i].x, (int) grid[i].y, word);
		if(temp != null) {
			if(wordToFind4 == null || temp.Count > wordToFind4.Count)
				wordToFind4 = temp;
			if(wordToFind3 == null || temp.Count < wordToFind3.Count)
				wordToFind3 = temp;
		}
	}
	// Only planted cells are copied. Blockers stay as they are, and " " cells keep their old
	// letter.
	for(int x = 0; x < width; x++) {
		for(int y = 0; y < height; y++) {
			if(map[x][y] != " ") {
				objects[x][y].letter = map[x][y];
			}
		}
	}
	// For unseen tutorial steps in location 0, fixed letters are written over the planted ones so
	// the highlighted cells spell the taught word.
	if(Settings.location == 0) {
		if(Settings.level == 0 && PlayerPrefs.GetInt("Tutorial01", 0) <= 0) {
			objects[2][3].letter = "e";
			objects[3][3].letter = "g";
			objects[4][3].letter = "g";
			objects[4][1].letter = "f";
			objects[4][2].letter = "u";
			objects[3][4].letter = "n";
		} else if(Settings.level == 0 && PlayerPrefs.GetInt("Tutorial02", 0) <= 0) {
			objects[4][2].letter = "f";
			objects[4][3].letter = "u";
			objects[3][4].letter = "n";
		} else if(Settings.level == 2 && PlayerPrefs.GetInt("Tutorial05", 0) <= 0) {
			objects[2][1].letter = "e";
			objects[2][2].letter = "a";
			objects[2][3].letter = "s";
			objects[3][3].letter = "t";
			objects[4][3].letter = "e";
			objects[5][3].letter = "r";
		} else if(Settings.level == 4 && PlayerPrefs.GetInt("Tutorial07", 0) <= 0) {
			objects[1][1].letter = "f";
			objects[2][2].letter = "o";
			objects[3][3].letter = "o";
			objects[4][4].letter = "d";
		}
	}
	SetHintWords();
}
/// <summary>
/// Plants word into map, starting at (x, y) and walking through free neighbouring cells in any of 8
/// directions, in random order. It returns the cells used in order, or null with map restored when
/// the word cannot fit. For example, "cat" from (0, 0) puts c there and tries the rest from (0, 1),
/// (1, 0) or (1, 1).
/// </summary>
List<Vector2> SetWord(int x, int y, string word) {
	var tempLetter = map[x][y];
	if(tempLetter != " ")
		return null;
	var letters = new List<Vector2>();
	map[x][y] = word[0] + string.Empty;
	if(word.Length == 1) {
		letters.Add(new Vector2(x, y));
		return letters;
	}
	var cands = new List<KeyValuePair<int, int>>();
	for(int dx = -1; dx <= 1; dx++) {
		if(x + dx < 0 || x + dx >= width)
			continue;
		for(int dy = -1; dy <= 1; dy++) {
			if(dx == dy && dx == 0)
				continue;
			if(y + dy < 0 || y + dy >= height)
				continue;
			if(map[x + dx][y + dy] == " ") {
				cands.Add(new KeyValuePair<int, int>(x + dx, y + dy));
			}
		}
	}
	cands = RandomShuffle(cands);
	for(int i = 0; i < cands.Count; i++) {
		letters = SetWord(cands[i].Key, cands[i].Value, word.Substring(1));
		if(letters != null) {
			letters.Insert(0, new Vector2(x, y));
			return letters;
		}
	}
	// Undoing this cell on failure gives callers a clean map for the next start or branch.
	map[x][y] = tempLetter;
	return null;
}
/// <summary>
/// Draws the arrow on the edge of target that faces the next tile.
/// </summary>
GUIObject CreateSelectedArrow(GUILetter target, Vector2 direction) {
	var cell = new GUIImage(true);
	cell.layer = -2f;
	cell.texture = ResourcesController.Load("Textures/Interface/Gameplay/SelectionArrow") as Texture;
	cell.sizeInMeters = new Vector2(-1, -1);
	// Negating x turns the passed grid difference into a screen direction, because grid rows grow
	// downward while screen y grows up. A step right passes (-1, 0), which becomes (1, 0) and
	// places the arrow 1.5 to the right. A step down passes (0, -1), which is unchanged and gives
	// rotation -90 below the tile.
	direction = new Vector2(-direction.x, direction.y);
	if(direction == new Vector2(1, 0)) {
		cell.positionInMeters = target.positionInMeters + new Vector2(1.5f, 0f);
	} else if(direction == new Vector2(-1, 0)) {
		cell.Mirror(true, false);
		cell.positionInMeters = target.positionInMeters - new Vector2(1.5f, 0f);
	} else if(direction == new Vector2(1, 1)) {
		cell.rotation = 45;
		cell.positionInMeters = target.positionInMeters + new Vector2(1.07f, 1.07f);
	} else if(direction == new Vector2(-1, -1)) {
		cell.rotation = 225;
		cell.positionInMeters = target.positionInMeters - new Vector2(1.07f, 1.07f);
	} else if(direction == new Vector2(1, -1)) {
		cell.rotation = -45;
		cell.positionInMeters = target.positionInMeters + new Vector2(1.07f, -1.07f);
	} else if(direction == new Vector2(-1, 1)) {
		cell.rotation = -225;
		cell.positionInMeters = target.positionInMeters - new Vector2(1.07f, -1.07f);
	} else if(direction == new Vector2(0, 1)) {
		cell.rotation = 90;
		cell.positionInMeters = target.positionInMeters + new Vector2(0f, 1.5f);
	} else if(direction == new Vector2(0, -1)) {
		cell.rotation = -90;
		cell.positionInMeters = target.positionInMeters - new Vector2(0f, 1.5f);
	}
	return cell;
}
/// <summary>
/// Line from target toward the next tile, with the same direction handling as CreateSelectedArrow.
/// It is 3 long for side steps and 4 for diagonal ones, and is shifted by half its length.
/// </summary>
GUIObject CreateSelectedLine(GUILetter target, Vector2 direction) {
	var cell = new GUIImage(true);
	cell.layer = -3.5f;
	cell.texture = ResourcesController.Load("Textures/Interface/Gameplay/SelectionLine") as Texture;
	cell.sizeInMeters = new Vector2(3f, -1f);
	direction = new Vector2(-direction.x, direction.y);
	if(direction == new Vector2(1, 0)) {
		cell.positionInMeters = target.positionInMeters + new Vector2(cell.sizeInMeters.x, 0f) / 2f;
	} else if(direction == new Vector2(-1, 0)) {
		cell.positionInMeters = target.positionInMeters - new Vector2(cell.sizeInMeters.x, 0f) / 2f;
	} else if(direction == new Vector2(1, 1)) {
		cell.rotation = 45;
		cell.sizeInMeters = new Vector2(4f, -1f);
		cell.positionInMeters = target.positionInMeters + new Vector2(cell.sizeInMeters.x, cell.sizeInMeters.x) / 2f;
	} else if(direction == new Vector2(-1, -1)) {
		cell.rotation = 225;
		cell.sizeInMeters = new Vector2(4f, -1f);
		cell.positionInMeters = target.positionInMeters - new Vector2(cell.sizeInMeters.x, cell.sizeInMeters.x) / 2f;
	} else if(direction == new Vector2(1, -1)) {
		cell.rotation = -45;
		cell.sizeInMeters = new Vector2(4f, -1f);
		cell.positionInMeters = target.positionInMeters + new Vector2(cell.sizeInMeters.x, -cell.sizeInMeters.x) / 2f;
	} else if(direction == new Vector2(-1, 1)) {
		cell.rotation = -225;
		cell.sizeInMeters = new Vector2(4f, -1f);
		cell.positionInMeters = target.positionInMeters - new Vector2(cell.sizeInMeters.x, -cell.sizeInMeters.x) / 2f;
	} else if(direction == new Vector2(0, 1)) {
		cell.rotation = 90;
		cell.positionInMeters = target.positionInMeters + new Vector2(0f, cell.sizeInMeters.x) / 2f;
	} else if(direction == new Vector2(0, -1)) {
		cell.rotation = -90;
		cell.positionInMeters = target.positionInMeters - new Vector2(0f, cell.sizeInMeters.x) / 2f;
	}
	return cell;
}
/// <summary>
/// Non-clickable highlight over target, started at the current pulse colour.
/// </summary>
GUIObject CreateSelectedWhite(GUILetter target) {
	var cell = new GUIButtonAlpha();
	cell.layer = -2.5f;
	cell.texture = ResourcesController.Load("Textures/Interface/Gameplay/WhiteSelection") as Texture;
	cell.sizeInMeters = new Vector2(-1, -1);
	cell.positionInMeters = target.positionInMeters;
	cell.isClickable = false;
	cell.color = selectedWhiteColor;
	return cell;
}
/// <summary>
/// Fixed tick: advances the updatables and all tweens, blocks slide input while any tween remains
/// and steps the highlight pulse.
/// </summary>
void FixedUpdate(float deltaTime) {
	for(int i = updatables.Count - 1; i >= 0; i--) {
		updatables[i].Update(deltaTime);
	}
	// The named flag is set every tick and cleared only on a tick that ends with no tweens left.
	Forbid("moveObjects");
	// The reverse loop lets RemoveAt drop a finished tween without skipping the next one.
	for(int i = moveObjects.Count - 1; i >= 0; i--) {
		if(!moveObjects[i].Update(deltaTime)) {
			moveObjects.RemoveAt(i);
		}
	}
	if(moveObjects.Count <= 0) {
		Allow("moveObjects");
	}
	// Alpha moves 0.015 per tick and turns around at 1 and 0, so one full fade takes about 67
	// ticks.
	if(isSelectedWhiteColorUp && selectedWhiteColor.a <= 1f) {
		selectedWhiteColor += new Color(0f, 0f, 0f, 0.015f);
		if(selectedWhiteColor.a >= 1.0f) {
			isSelectedWhiteColorUp = !isSelectedWhiteColorUp;
		}
	}
	if(!isSelectedWhiteColorUp && selectedWhiteColor.a >= 0) {
		selectedWhiteColor -= new Color(0f, 0f, 0f, 0.015f);
		if(selectedWhiteColor.a <= 0) {
			isSelectedWhiteColorUp = !isSelectedWhiteColorUp;
		}
	}
	foreach(GUIObject o in selectedWhite) {
		o.color = selectedWhiteColor;
	}
}
/// <summary>
/// Searches for a traceable word from every cell in random order, keeping the longest and shortest
/// paths found. It stops early once it has one of 4 or more cells and one of 3 or fewer. It returns
/// false only when no cell starts a word, and RemoveWord uses that result to trigger a shuffle.
/// </summary>
bool SetHintWords() {
	var grid = new List<Vector2>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			grid.Add(new Vector2(i, j));
		}
	}
	grid = RandomShuffle(grid);
	newWordToFind4 = null;
	newWordToFind3 = null;
	List<Vector2> temp;
	foreach(var c in grid) {
		temp = IsHereAWord((int) c.x, (int) c.y);
		if(temp != null) {
			if(newWordToFind4 == null || newWordToFind4.Count < temp.Count) {
				newWordToFind4 = temp;
			}
			if(newWordToFind3 == null || temp.Count < newWordToFind3.Count) {
				newWordToFind3 = temp;
			}
		}
		if(newWordToFind3 != null && newWordToFind4 != null) {
			if(newWordToFind4.Count >= 4 && newWordToFind3.Count <= 3) {
				return true;
			}
		}
	}
	return newWordToFind3 != null || newWordToFind4 != null;
}
List<Vector2> cheatWordToFind;
/// <summary>
/// Finds any traceable word of exactly len cells, searching cells in random order, and stores it in
/// cheatWordToFind.
/// </summary>
bool SetCheatHintWords(int len) {
	var grid = new List<Vector2>();
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			grid.Add(new Vector2(i, j));
		}
	}
	grid = RandomShuffle(grid);
	cheatWordToFind = null;
	List<Vector2> temp;
	foreach(var c in grid) {
		temp = IsHereAWord((int) c.x, (int) c.y);
		if(temp != null && temp.Count == len) {
			cheatWordToFind = temp;
			return true;
		}
	}
	return false;
}
float timeIdle;
int idlesCount;
/// <summary>
/// Per-frame tick: handles automatic hints, the Escape key, animations and slide input.
/// </summary>
void Update(float deltaTime) {
	timeIdle += deltaTime;
	// The idle time before the next automatic hint comes from Settings.hintCooldowns, indexed by
	// how many hints have fired, with the last value repeating. Cooldowns of 10 and 20 give a hint
	// after 10 idle seconds, then every 20.
	if(timeIdle >= (idlesCount < Settings.hintCooldowns.Count ? Settings.hintCooldowns[idlesCount] : Settings.hintCooldowns[Settings.hintCooldowns.Count - 1])) {
		if(newWordToFind3 != null) {
			SelectWordFound(newWordToFind3, true);
			AnalyticsController.instance.IncEventAttrib("levelPlayed", "autoHintsSeen", 1);
		}
		// The idle timer resets even when no hint word is known.
		timeIdle = 0;
		idlesCount++;
	}
	// Escape first closes an open menu; with no menu open, it leaves for location select.
	if(Input.GetKeyDown(KeyCode.Escape) && BackendController.keyboardAllowed) {
		if(!UpdateController.RemoveMenus()) {
			ScenePassageController.instance.LoadScene<SelectLocationController>((next) => {
				Destroy();
				next();
			});
		}
	}
	AnimationController.Update(deltaTime);
	// Slide input is updated only while nothing is forbidden.
	if(!IsForbidden()) {
		SlideController.frictionDelta = CameraController.widthInMeters / Screen.width;
		SlideController.instance.Update(deltaTime);
	}
}
/// <summary>
/// Tears down the level: unsubscribes the cheat hooks, destroys the tiles and pooled arrows, stops
/// every timer and removes the game music.
/// </summary>
public void Destroy() {
	CheatController.instance.FinishLevelEvent -= Instance_FinishLevelEvent;
	CheatController.instance.AchievementEvent -= Instance_AchievementEvent;
	for(int i = 0; i < width; i++) {
		for(int j = 0; j < height; j++) {
			objects[i][j].Destroy();
		}
	}
	foreach(var obj in specialTileArrows) {
		obj.Destroy();
	}
	GamePullController.Destroy();
	UpdateController.StopAllTimers();
	if(gameMusic != null) {
		AudioController.instance.RemoveAudio(gameMusic);
		gameMusic = null;
	}
}
}
