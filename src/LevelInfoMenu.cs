using UnityEngine;

/// <summary>
/// Opened from a level icon on the map: the level number, its stars, the non-zero targets and the
/// record. Play closes the menu (onClose runs) and then calls onPlay; Back only closes it.
/// </summary>
public class LevelInfoMenu : Menu {

	public int levelIndex;
	public GameController.LevelTargets targets;
	public int record;
	public int stars;

	public LevelInfoMenu(int levelIndex, GameController.LevelTargets targets, int record, int stars, Actions.VoidVoid onPlay, Actions.VoidVoid onClose, float layer) : base(layer, onClose){

		this.levelIndex = levelIndex;
		this.targets = targets;
		this.record = record;
		this.stars = stars;

		Dim();
		Panel(new Vector2(18f, 22f));

		Label(Settings.GetText("Level") + " " + (levelIndex + 1), new Vector2(0f, 8.5f), 0.3f);

		// Stars
		for (int i = 0; i < 3; i++){
			string texture = i < stars ? "Textures/Interface/Map/Star" : "Textures/Interface/Map/StarEmpty";
			Add(new GUIImage(texture, layer + 5.2f, new Vector2((i - 1) * 3f, 5f), new Vector2(2.5f, 2.5f), false));
		}

		// Targets, one line for each non-zero count
		Label(Settings.GetText("Target"), new Vector2(0f, 2.5f), 0.18f);
		int row = 0;
		for (int i = 0; i < 3; i++){
			GameController.LevelTargets.LevelTarget target = (GameController.LevelTargets.LevelTarget)i;
			int count = targets.targets[target];
			if (count == 0) continue;

			float y = 0.6f - row * 2.2f;
			Add(new GUIImage("Textures/Interface/" + target, layer + 5.2f, new Vector2(-1.8f, y), new Vector2(2f, 2f), false));
			Label(Settings.GetText("x") + " " + count, new Vector2(1.4f, y), 0.18f);
			row++;
		}

		Label(Settings.GetText("Record") + " " + record, new Vector2(0f, -5.6f), 0.18f);

		Button("Play", new Vector2(-4f, -8.5f), delegate(){
			Close();
			if (onPlay != null) onPlay();
		});
		Button(Settings.GetText("Back"), new Vector2(4f, -8.5f), Close);

		Debug.Log("LevelInfoMenu: level " + (levelIndex + 1));

	}

}
