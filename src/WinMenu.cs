using UnityEngine;

/// <summary>
/// The level-won banner with the stars particles. No button closes it: the level calls Destroy
/// when the after-win menu is due; Escape closes it too.
/// </summary>
public class WinMenu : Menu {

	public WinMenu(Actions.VoidVoid onEnd, float layer) : base(layer, onEnd){

		Dim();
		Add(new GUIImage("Textures/Interface/Win/Banner", layer + 5.1f, new Vector2(0f, 3f), new Vector2(20f, 8f), false));
		Label("Level complete!", new Vector2(0f, -3f), 0.34f);

		SetParticles(true);

	}

	public void Destroy(){

		Close();

	}

	public override void Close(){

		if (isClosed) return;
		SetParticles(false);
		base.Close();

	}

	private static void SetParticles(bool active){

		if (UpdateController.instance != null && UpdateController.instance.starsParticles != null){
			UpdateController.instance.starsParticles.SetActive(active);
		}

	}

}
