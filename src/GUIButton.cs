using UnityEngine;

/// <summary>
/// A clickable image. GUIController calls its callbacks: OnButtonDown when pressed on it,
/// OnButtonDownOver while a press is held over it, OnButtonUp at the release of a press that
/// began on it, OnClick for a press released without sliding.
/// </summary>
public class GUIButton : GUIImage {

	public Actions.VoidVoid OnClick;
	public Actions.VoidVoid OnButtonDown;
	public Actions.VoidVoid OnButtonUp;
	public Actions.VoidVoid OnButtonDownOver;

	// Static (world placed) until the caller says otherwise.
	public GUIButton(bool isClickable) : this(GamePullController.CreateButton(), isClickable) {
	}

	public GUIButton(string texture, float layer, Vector2 position, Vector2 size, bool isStatic) : this(texture, layer, position, size, isStatic, null, null, null, null) {
	}

	public GUIButton(string texture, float layer, Vector2 position, Vector2 size, bool isStatic, Actions.VoidVoid onClick, Actions.VoidVoid onButtonDown, Actions.VoidVoid onButtonUp, Actions.VoidVoid onButtonDownOver) : this(GamePullController.CreateButton(), true) {
		Setup(texture, layer, position, size, isStatic);
		SetCallbacks(onClick, onButtonDown, onButtonUp, onButtonDownOver);
	}

	/// <summary>
	/// Screen-fixed, placed and sized in reference pixels like the GUIImage pixel constructor.
	/// </summary>
	public GUIButton(string texture, float? left, float? top, float? right, float? bottom, float widthPx, float heightPx, float layer, bool isClickable, Actions.VoidVoid onClick, Actions.VoidVoid onButtonDown, Actions.VoidVoid onButtonUp, Actions.VoidVoid onButtonDownOver) : this(GamePullController.CreateButton(), isClickable) {
		SetupPixels(texture, left, top, right, bottom, widthPx, heightPx, layer);
		SetCallbacks(onClick, onButtonDown, onButtonUp, onButtonDownOver);
	}

	protected GUIButton(GameObject gameObject, bool isClickable) : base(gameObject, isClickable) {
	}

	// A bare holder (GUILetter(bool)).
	protected GUIButton() : base() {
	}

	private void SetCallbacks(Actions.VoidVoid onClick, Actions.VoidVoid onButtonDown, Actions.VoidVoid onButtonUp, Actions.VoidVoid onButtonDownOver) {
		OnClick = onClick;
		OnButtonDown = onButtonDown;
		OnButtonUp = onButtonUp;
		OnButtonDownOver = onButtonDownOver;
	}

}
