using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the GameObjects behind the GUI classes and remembers them, so a scene can remove all of
/// its objects at once.
/// </summary>
public class GamePullController {

	public static GamePullController instance;

	private List<GameObject> objects = new List<GameObject>();

	public GamePullController() {
		instance = this;
	}

	private static GameObject Track(GameObject gameObject) {
		if (instance == null)
			new GamePullController();
		instance.objects.Add(gameObject);
		return gameObject;
	}

	public static GameObject CreateImage() {
		GameObject gameObject = new GameObject("GUIImage");
		gameObject.AddComponent<MeshRenderer>();
		gameObject.AddComponent<BoxCollider>();
		return Track(gameObject);
	}

	// "GUIButton" in the name is what GameController.OnClick looks for.
	public static GameObject CreateButton() {
		GameObject gameObject = new GameObject("GUIButton");
		gameObject.AddComponent<MeshRenderer>();
		gameObject.AddComponent<BoxCollider>();
		return Track(gameObject);
	}

	public static GameObject CreateText() {
		GameObject gameObject = new GameObject("GUIText");
		gameObject.AddComponent<TextMesh>();
		return Track(gameObject);
	}

	// A tile: its texture and its letter on one object.
	public static GameObject CreateLetter() {
		GameObject gameObject = new GameObject("GUILetter GUIButton");
		gameObject.AddComponent<MeshRenderer>();
		gameObject.AddComponent<TextMesh>();
		gameObject.AddComponent<BoxCollider>();
		return Track(gameObject);
	}

	/// <summary>
	/// Destroys every object made for the current scene (those already destroyed are skipped).
	/// </summary>
	public static void Destroy() {
		if (instance == null)
			return;
		List<GameObject> toDestroy = instance.objects;
		instance.objects = new List<GameObject>();
		for (int i = 0; i < toDestroy.Count; i++) {
			if (toDestroy[i] != null)
				Object.Destroy(toDestroy[i]);
		}
	}

	public static void DestroyLetter(GameObject letter) {
		if (instance != null)
			instance.objects.Remove(letter);
		if (letter != null)
			Object.Destroy(letter);
	}

}
