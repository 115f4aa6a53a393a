using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tutorial step: the screen is dimmed but for the highlighted objects, which are lifted above
/// the dim by HighlightOffset layers and stay usable, and a text is shown at textY metres on a
/// small panel. Only one is open at a time (instance); the level dismisses it when the player acts.
/// Closing puts the highlighted objects back on their own layers, clears instance and calls onEnd.
/// </summary>
public class TutorialMenu : Menu {

	public static TutorialMenu instance;

	// Lifts the game's objects (layers -8 and up) above the dim at layer + 5.
	public const float HighlightOffset = 20f;

	public string name;

	private List<GUIObject> highlighted = new List<GUIObject>();
	private List<float> originalLayers = new List<float>();
	private GUIImage panel;
	private GUIText text;

	public TutorialMenu(string name, GUIObject[] highlighted, string text, Actions.VoidVoid onEnd, float layer, float textY) : base(layer, onEnd){

		// A new step replaces the one still open.
		if (instance != null) Dismiss();
		instance = this;

		this.name = name;

		Dim();
		panel = Panel(new Vector2(1f, 1f));
		panel.isClickable = false;
		this.text = Label(string.Empty, new Vector2(0f, textY), 0.16f);

		Highlight(highlighted);
		SetText(text, textY);

		Debug.Log("TutorialMenu: " + name);

	}

	public static void Dismiss(){

		if (instance != null) instance.Close();

	}

	public void UpdateTutorial(string text, float textY, GUIObject[] objects){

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
