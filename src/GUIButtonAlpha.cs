using UnityEngine;

/// <summary>
/// A button meant to be faded through color.a (the glow under selected tiles).
/// </summary>
public class GUIButtonAlpha : GUIButton {

	public GUIButtonAlpha() : base(GamePullController.CreateButton(), true) {
	}

}
