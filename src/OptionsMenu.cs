using UnityEngine;

/// <summary>
/// Music and sounds toggles and two buttons. button1 ("About" on the map, "Quit" in a level)
/// closes the options first and then runs onButton1; button2 ("Back", "Continue") only closes.
/// The labels are translated when Settings has the key, else shown as given.
/// button1IsQuit (true in a level) gives button1 the gold look of a leaving button;
/// showSoundToggles (true from both callers) shows the music and sounds toggles.
/// </summary>
public class OptionsMenu : Menu {

	// Keys that Settings translates; other button names are shown as they are.
	private static readonly string[] translatedKeys = new string[] { "Back", "Continue", "ToMap", "ToMenu", "ToLevels", "Options", "Buy" };

	private GUIText musicText;
	private GUIText soundsText;

	public OptionsMenu(string button1, string button2, Actions.VoidVoid onButton1, Actions.VoidVoid onClose, float layer, bool button1IsQuit, bool showSoundToggles) : base(layer, onClose){

		Dim();
		Panel(new Vector2(16f, showSoundToggles ? 19f : 13f));

		float top = showSoundToggles ? 6.8f : 3.8f;
		Label(Settings.GetText("Options"), new Vector2(0f, top), 0.28f);

		float y = top - 3.3f;

		if (showSoundToggles){

			Button(MusicLabel(), new Vector2(0f, y), delegate(){
				Settings.music = !Settings.music;
				musicText.text = MusicLabel();
			});
			musicText = objects[objects.Count - 1] as GUIText;
			y -= 3.2f;

			Button(SoundsLabel(), new Vector2(0f, y), delegate(){
				Settings.sounds = !Settings.sounds;
				soundsText.text = SoundsLabel();
			});
			soundsText = objects[objects.Count - 1] as GUIText;
			y -= 3.2f;

		}

		GUIButton first = Button(ButtonText(button1), new Vector2(0f, y), delegate(){
			Close();
			if (onButton1 != null) onButton1();
		});
		if (button1IsQuit){
			first.textureName = "Textures/Interface/Buttons/GoldButton";
			first.OnButtonDown = delegate(){
				first.textureName = "Textures/Interface/Buttons/GoldButtonPushed";
			};
			first.OnButtonUp = delegate(){
				first.textureName = "Textures/Interface/Buttons/GoldButton";
			};
		}
		y -= 3.2f;

		Button(ButtonText(button2), new Vector2(0f, y), Close);

	}

	private static string MusicLabel(){
		return "Music: " + (Settings.music ? "on" : "off");
	}

	private static string SoundsLabel(){
		return "Sounds: " + (Settings.sounds ? "on" : "off");
	}

	private static string ButtonText(string keyOrText){

		for (int i = 0; i < translatedKeys.Length; i++){
			if (translatedKeys[i] == keyOrText) return Settings.GetText(keyOrText);
		}
		return keyOrText;

	}

}
