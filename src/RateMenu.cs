using UnityEngine;

/// <summary>
/// Asks for a store rating. Rate marks DidRateGame, opens the store page and gives RateReward
/// coins the first time (GotRateMoney), then closes; Later only closes.
/// </summary>
public class RateMenu : Menu {

	public const int RateReward = 100;
	public const string StoreURL = "market://details?id=com.example.wordgame";

	public RateMenu(Actions.VoidVoid onClose, float layer) : base(layer, onClose){

		Dim();
		Panel(new Vector2(18f, 15f));
		Label("Rate the game", new Vector2(0f, 5f), 0.28f);
		Label("Enjoying the game?\nPlease rate it!", new Vector2(0f, 1.8f), 0.18f);
		if (PlayerPrefs.GetInt("GotRateMoney", 0) == 0){
			Label(Settings.GetText("Reward") + " " + RateReward, new Vector2(0f, -0.9f), 0.16f);
		}
		Button("Rate", new Vector2(-4f, -4f), Rate);
		Button("Later", new Vector2(4f, -4f), Close);

	}

	private void Rate(){

		PlayerPrefs.SetInt("DidRateGame", 1);
		Application.OpenURL(StoreURL);
		if (PlayerPrefs.GetInt("GotRateMoney", 0) == 0){
			PlayerPrefs.SetInt("GotRateMoney", 1);
			Settings.money += RateReward;
			Debug.Log("RateMenu: rate reward " + RateReward);
		}
		PlayerPrefs.Save();
		Close();

	}

}
