using UnityEngine;

/// <summary>
/// A few lines about the game and its version; Back closes it.
/// </summary>
public class AboutMenu : Menu {

	public AboutMenu(Actions.VoidVoid onClose, float layer) : base(layer, onClose){

		Dim();
		Panel(new Vector2(18f, 16f));
		Label("About", new Vector2(0f, 5.6f), 0.26f);
		Label("A word game: slide over\nneighbouring tiles to spell\nwords and collect the\ncoloured egg tiles.", new Vector2(0f, 1.8f), 0.16f);
		Label("Version " + Application.version, new Vector2(0f, -1.8f), 0.16f);
		Button(Settings.GetText("Back"), new Vector2(0f, -5f), Close);

	}

}
