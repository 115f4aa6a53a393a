using UnityEngine;

/// <summary>
/// Shown when a level runs out of moves: buy Settings.buyMovesAward moves for cost coins (too few
/// coins opens the BankMenu), watch a second-chance video for them when one may be shown, or quit.
/// Buying or a rewarded video closes it and calls onBuy; Quit, and any other close (Escape), calls
/// onQuit. Each runs at most once, and never both.
/// </summary>
public class OutOfMovesMenu : Menu {

	public const float menuLayer = 0f;

	public int cost;
	private Actions.VoidVoid onBuy;
	private GUIText moneyText;
	private bool isVideoShowing;

	public OutOfMovesMenu(int cost, Actions.VoidVoid onBuy, Actions.VoidVoid onQuit) : base(menuLayer, onQuit){

		this.cost = cost;
		this.onBuy = onBuy;

		bool canShowVideo = AdsControllerNew.instance != null && AdsControllerNew.instance.CanShow2ndChanceVideo();

		Dim();
		Panel(new Vector2(18f, canShowVideo ? 19f : 16f));

		float y = canShowVideo ? 6.8f : 5.3f;
		Label("Out of moves", new Vector2(0f, y), 0.28f);
		y -= 2.2f;
		moneyText = Label("Coins: " + Settings.money, new Vector2(0f, y), 0.18f);
		y -= 2.8f;

		Button("+" + Settings.buyMovesAward + " moves for " + cost, new Vector2(0f, y), BuyMoves);
		y -= 3.2f;

		if (canShowVideo){
			Button("Watch video", new Vector2(0f, y), WatchVideo);
			y -= 3.2f;
		}

		Button("Quit", new Vector2(0f, y), Close);

	}

	/// <summary>
	/// Closes without the quit callback, then gives the moves.
	/// </summary>
	private void GiveMoves(){

		if (isClosed) return;
		onClose = null;
		Close();
		if (onBuy != null) onBuy();

	}

	private void BuyMoves(){

		if (Settings.money >= cost){
			Settings.money -= cost;
			Debug.Log("OutOfMovesMenu: bought " + Settings.buyMovesAward + " moves for " + cost);
			GiveMoves();
		}
		else {
			new BankMenu(delegate(){
				moneyText.text = "Coins: " + Settings.money;
			}, null, layer + 1f);
		}

	}

	private void WatchVideo(){

		if (isVideoShowing) return;
		isVideoShowing = true;

		AdsControllerNew.instance.Show2ndChanceVideo(delegate(int result){
			isVideoShowing = false;
			Debug.Log("OutOfMovesMenu: second chance video result " + result);
			if (result > 0) GiveMoves();
		});

	}

}
