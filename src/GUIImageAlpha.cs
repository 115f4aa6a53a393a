using UnityEngine;

/// <summary>
/// An image meant to be faded through color.a (dimming, black covers).
/// </summary>
public class GUIImageAlpha : GUIImage {

	public GUIImageAlpha(bool isClickable) : base(GamePullController.CreateImage(), isClickable) {
	}

	public GUIImageAlpha(string texture, float layer, Vector2 position, Vector2 size, bool isStatic, bool isClickable) : base(GamePullController.CreateImage(), isClickable) {
		Setup(texture, layer, position, size, isStatic);
	}

}
