using UnityEngine;

/// <summary>
/// The results of a won level: its stars, points, moves and best word. Next closes it, calls
/// onNext, then Settings.nextLevel; Replay closes it, calls onReplay, then Settings.replayLevel.
/// Escape only closes it.
/// </summary>
public class AfterWinMenu : Menu {

	public AfterWinMenu(int level, int stars, int points, int words, string bestWord, Actions.VoidVoid onNext, Actions.VoidVoid onReplay, float layer) : base(layer, null){

		Dim();
		Panel(new Vector2(18f, 24f));

		// The number the map shows: levels are counted across the worlds.
		int shownLevel = (int)Settings.location * Settings.GetNumLevelsPerWorld() + level + 1;
		Label(Settings.GetText("Level") + " " + shownLevel, new Vector2(0f, 9.2f), 0.3f);

		for (int i = 0; i < 3; i++){
			string texture = i < stars ? "Textures/Interface/Map/Star" : "Textures/Interface/Map/StarEmpty";
			Add(new GUIImage(texture, layer + 5.2f, new Vector2((i - 1) * 3.2f, 5.6f), new Vector2(2.8f, 2.8f), false));
		}

		Label("Points: " + points, new Vector2(0f, 2.4f), 0.24f);
		Label(Settings.GetText("Moves") + ": " + words, new Vector2(0f, -0.2f), 0.18f);
		Label(Settings.GetText("BestWord") + ": " + bestWord, new Vector2(0f, -2.4f), 0.18f);

		Button("Replay", new Vector2(-4f, -7.8f), delegate(){
			Close();
			if (onReplay != null) onReplay();
			if (Settings.replayLevel != null) Settings.replayLevel();
		});
		Button("Next", new Vector2(4f, -7.8f), delegate(){
			Close();
			if (onNext != null) onNext();
			if (Settings.nextLevel != null) Settings.nextLevel();
		});

		Debug.Log("AfterWinMenu: level " + shownLevel + ", " + stars + " stars, " + points + " points");

	}

}
