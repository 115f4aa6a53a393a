using UnityEngine;

/// <summary>
/// A textured quad.
/// </summary>
public class GUIImage : GUIObject {

	// Static (world placed) until the caller says otherwise.
	public GUIImage(bool isClickable) : this(GamePullController.CreateImage(), isClickable) {
	}

	// Not clickable: decorations let clicks through.
	public GUIImage(string texture, float layer, Vector2 position, Vector2 size, bool isStatic) : this(GamePullController.CreateImage(), false) {
		Setup(texture, layer, position, size, isStatic);
	}

	/// <summary>
	/// Screen-fixed, centred that many reference pixels from the named edges, sized in reference
	/// pixels.
	/// </summary>
	public GUIImage(string texture, float? left, float? top, float? right, float? bottom, float widthPx, float heightPx, float layer, bool isClickable) : this(GamePullController.CreateImage(), isClickable) {
		SetupPixels(texture, left, top, right, bottom, widthPx, heightPx, layer);
	}

	protected GUIImage(GameObject gameObject, bool isClickable) : base(gameObject) {
		this.isClickable = isClickable;
	}

	// A bare holder (GUILetter(bool)).
	protected GUIImage() : base() {
	}

}
