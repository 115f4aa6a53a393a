using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the GUI objects of the current scene and routes clicks to the buttons by GameObject.
/// </summary>
public class GUIController {

	public static GUIController instance;

	private static List<GUIObject> objects = new List<GUIObject>();
	// Buttons pressed since the last release.
	private static List<GUIButton> pressed = new List<GUIButton>();

	public GUIController() {
		instance = this;
		objects = new List<GUIObject>();
		pressed = new List<GUIButton>();
	}

	public static void Add(GUIObject guiObject) {
		if (guiObject != null)
			objects.Add(guiObject);
	}

	public static void Remove(GameObject gameObject, GUIObject guiObject) {
		if (guiObject != null) {
			objects.Remove(guiObject);
			return;
		}
		if (gameObject == null)
			return;
		for (int i = objects.Count - 1; i >= 0; i--) {
			if ((object)objects[i].gameObject == (object)gameObject)
				objects.RemoveAt(i);
		}
	}

	public static void OnClick(GameObject gameObject) {
		GUIButton button = FindButton(gameObject);
		if (button != null && button.OnClick != null)
			button.OnClick();
	}

	public static void OnButtonDown(GameObject gameObject) {
		GUIButton button = FindButton(gameObject);
		if (button == null)
			return;
		if (!pressed.Contains(button))
			pressed.Add(button);
		if (button.OnButtonDown != null)
			button.OnButtonDown();
	}

	// A press held over a button.
	public static void OnOver(GameObject gameObject) {
		GUIButton button = FindButton(gameObject);
		if (button != null && button.OnButtonDownOver != null)
			button.OnButtonDownOver();
	}

	/// <summary>
	/// The release: OnButtonUp of every button pressed since the last release, once each.
	/// </summary>
	public static void OnButtonUp() {
		List<GUIButton> released = pressed;
		pressed = new List<GUIButton>();
		for (int i = 0; i < released.Count; i++) {
			if (released[i].OnButtonUp != null)
				released[i].OnButtonUp();
		}
	}

	// Shows every text again through Settings.TranslateText.
	public static void OnLanguageChange() {
		List<GUIObject> current = new List<GUIObject>(objects);
		for (int i = 0; i < current.Count; i++) {
			GUIText text = current[i] as GUIText;
			if (text != null)
				text.text = text.text;
		}
	}

	// Screen-fixed objects follow the camera.
	public static void OnCameraMove() {
		List<GUIObject> current = new List<GUIObject>(objects);
		for (int i = 0; i < current.Count; i++) {
			if (!current[i].isStatic)
				current[i].Place();
		}
	}

	private static GUIButton FindButton(GameObject gameObject) {
		if (gameObject == null)
			return null;
		for (int i = objects.Count - 1; i >= 0; i--) {
			GUIButton button = objects[i] as GUIButton;
			if (button != null && (object)button.gameObject == (object)gameObject)
				return button;
		}
		return null;
	}

}
