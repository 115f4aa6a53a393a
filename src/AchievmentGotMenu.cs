using UnityEngine;

/// <summary>
/// Shown when an achievement is done: its description and reward, and OK to close. onEnd runs
/// after it is closed, by OK or by Escape.
/// </summary>
public class AchievmentGotMenu : Menu {
	public AchievmentController.Achievement achievement;

	public AchievmentGotMenu(AchievmentController.Achievement achievement, Actions.VoidVoid onEnd, float layer = 10f) : base(layer, onEnd) {
		this.achievement = achievement;
		Dim();
		Panel(new Vector2(16f, 13f));
		Label(Settings.GetText("AchievmentGot"), new Vector2(0f, 4.3f), 0.24f);
		Label(achievement.GetDescription(), new Vector2(0f, 1.5f), 0.2f);
		Label(Settings.GetText("Reward") + " " + achievement.reward, new Vector2(0f, -1.2f), 0.2f);
		Button("OK", new Vector2(0f, -4f), Close);
		Debug.Log("AchievmentGotMenu: " + achievement.id);
	}
}
