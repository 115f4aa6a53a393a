using UnityEngine;

/// <summary>
/// A title, a message and OK, which closes it; onEnd runs after it is closed, by OK or by Escape.
/// </summary>
public class MessagePopupMenu : Menu {

	public MessagePopupMenu(string title, string message, Actions.VoidVoid onEnd, float layer) : base(layer, onEnd){

		Dim();
		Panel(new Vector2(20f, 12f));
		Label(title, new Vector2(0f, 3.8f), 0.26f);
		Label(message, new Vector2(0f, 0.8f), 0.18f);
		Button("OK", new Vector2(0f, -3.5f), Close);

		Debug.Log("MessagePopupMenu: " + title + ": " + message);

	}

}
