using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tutorial step: the screen is dimmed but for the highlighted objects, which are lifted above
/// the dim by HighlightOffset layers and stay usable, and a text is shown at textY metres on a
/// small panel. Only one is open at a time (instance); the level dismisses it when the player acts.
/// Closing puts the highlighted objects back on their own layers, clears instance and calls onEnd.
/// The lifted objects would also stand over any other menu, so a step made while another menu is
/// open waits until that menu is closed (and is dropped if its level is gone by then), and a menu
/// opened over it dismisses it.
/// </summary>
public class TutorialMenu : Menu {

	public static TutorialMenu instance;

	// Lifts the game's objects (layers -8 and up) above the dim at layer + 5.
	public const float HighlightOffset = 20f;
	// How often a waiting step looks again whether the other menus are closed.
	public const float WaitStep = 0.2f;

	public string name;
	// False while the step waits for other menus to close.
	public bool isShown;

	private string tutorialText;
	private float textY;
	private GUIObject[] tutorialObjects;
	// The level the step was made in; a waiting step of a level that is gone is closed.
	private GameController level;

	private List<GUIObject> highlighted = new List<GUIObject>();
	private List<float> originalLayers = new List<float>();
	private GUIImage panel;
	private GUIText text;

	public TutorialMenu(string name, GUIObject[] highlighted, string text, Actions.VoidVoid onEnd, float layer, float textY) : base(layer, onEnd){

		// A new step replaces the one still open.
		if (instance != null) Dismiss();
		instance = this;

		this.name = name;
		tutorialText = text;
		this.textY = textY;
		tutorialObjects = highlighted;
		level = GameController.instance;

		if (OtherMenusOpen()){
			Debug.Log("TutorialMenu: " + name + " waits for the open menus");
			WaitToShow();
		}
		else {
			Show();
		}

	}

	public static void Dismiss(){

		if (instance != null) instance.Close();

	}

	public void UpdateTutorial(string text, float textY, GUIObject[] objects){

		tutorialText = text;
		this.textY = textY;
		tutorialObjects = objects;
		if (!isShown) return;

		Restore();
		Highlight(objects);
		SetText(text, textY);

	}

	public override void Close(){

		if (isClosed) return;
		if (instance == this) instance = null;
		Restore();
		base.Close();

	}

	private bool OtherMenusOpen(){

		if (UpdateController.menus == null) return false;
		for (int i = 0; i < UpdateController.menus.Count; i++){
			if (UpdateController.menus[i] != this) return true;
		}
		return false;

	}

	/// <summary>
	/// True when the level changed or none of the highlighted objects is left.
	/// </summary>
	private bool IsStale(){

		if (level != GameController.instance) return true;
		if (tutorialObjects == null || tutorialObjects.Length == 0) return false;
		for (int i = 0; i < tutorialObjects.Length; i++){
			if (tutorialObjects[i] != null && tutorialObjects[i].gameObject != null) return false;
		}
		return true;

	}

	private void WaitToShow(){

		UpdateController.Timer(WaitStep, delegate(){
			if (isClosed) return;
			if (IsStale()) Close();
			else if (OtherMenusOpen()) WaitToShow();
			else Show();
		});

	}

	private void Show(){

		isShown = true;

		Dim();
		panel = Panel(new Vector2(1f, 1f));
		panel.isClickable = false;
		text = Label(string.Empty, new Vector2(0f, textY), 0.16f);

		Highlight(tutorialObjects);
		SetText(tutorialText, textY);

		Debug.Log("TutorialMenu: " + name);

	}

	private void Highlight(GUIObject[] objects){

		if (objects == null) return;
		for (int i = 0; i < objects.Length; i++){
			GUIObject o = objects[i];
			if (o == null || o.gameObject == null || highlighted.Contains(o)) continue;
			highlighted.Add(o);
			originalLayers.Add(o.layer);
			o.layer = o.layer + HighlightOffset;
		}

	}

	private void Restore(){

		for (int i = 0; i < highlighted.Count; i++){
			if (highlighted[i].gameObject == null) continue;
			highlighted[i].layer = originalLayers[i];
		}
		highlighted.Clear();
		originalLayers.Clear();

	}

	/// <summary>
	/// The panel is sized to the text: 0.6 of a line height for each character of the longest line.
	/// </summary>
	private void SetText(string value, float y){

		if (value == null) value = string.Empty;
		string[] lines = value.Split('\n');
		int longest = 0;
		for (int i = 0; i < lines.Length; i++){
			if (lines[i].Length > longest) longest = lines[i].Length;
		}

		float lineHeight = 0.16f * 5f;
		text.text = value;
		text.positionInMeters = new Vector2(0f, y);
		panel.positionInMeters = new Vector2(0f, y);
		panel.sizeInMeters = new Vector2(longest * 0.6f * lineHeight + 2f, lines.Length * lineHeight + 1.2f);

	}

}
