using UnityEngine;

/// <summary>
/// The lightning strike of special tiles and the bomb booster.
/// </summary>
public static class LightningController {

	/// <summary>
	/// An animated lightning stretched from start to end (world metres), shown for `seconds`.
	/// </summary>
	public static void Attack(Vector2 start, Vector2 end, float layer, float seconds) {
		Vector2 line = end - start;
		GUIImage lightning = new GUIImage("Textures/Lightning/1", layer, (start + end) / 2f, new Vector2(line.magnitude, 1.5f), true);
		lightning.rotation = Mathf.Atan2(line.y, line.x) * Mathf.Rad2Deg;
		lightning.isClickable = false;
		ObjectAnimation animation = new ObjectAnimation(lightning, AnimationBox.Get("Lightning"), 0.05f, true);
		UpdateController.Timer(seconds, delegate() {
			animation.Stop();
			lightning.Destroy();
		});
	}

}
