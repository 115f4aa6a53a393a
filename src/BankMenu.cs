using UnityEngine;

/// <summary>
/// The shop: one row for each product of IAPController (androidProductIds). Ids ending in digits
/// are coin packs of that many coins ("...coins500" gives 500); the one ending in "removeads"
/// turns ads off. Buying goes through IAPController.PurchaseProduct; success adds the coins (or
/// disables ads), logs the purchase and calls onPurchase; failure shows a MessagePopupMenu.
/// </summary>
public class BankMenu : Menu {

	public Actions.VoidVoid onPurchase;
	private GUIText moneyText;

	public BankMenu(Actions.VoidVoid onPurchase, Actions.VoidVoid onClose, float layer) : base(layer, onClose){

		this.onPurchase = onPurchase;

		string[] ids = (IAPController.instance != null && IAPController.instance.androidProductIds != null) ? IAPController.instance.androidProductIds : new string[0];

		float rowHeight = 3f;
		float height = 11f + ids.Length * rowHeight;

		Dim();
		Panel(new Vector2(20f, height));

		float y = height / 2f - 2f;
		Label("Bank", new Vector2(0f, y), 0.28f);
		y -= 2.2f;
		moneyText = Label(MoneyLabel(), new Vector2(0f, y), 0.18f);
		y -= 2.8f;

		for (int i = 0; i < ids.Length; i++){

			string id = ids[i];
			int coins = CoinsOf(id);
			bool isRemoveAds = id.EndsWith("removeads");
			if (coins <= 0 && !isRemoveAds) continue;

			Label(isRemoveAds ? "Remove ads" : coins + " coins", new Vector2(-5.6f, y), 0.18f);
			Label(PriceOf(id), new Vector2(-0.4f, y), 0.18f);
			Button(Settings.GetText("Buy"), new Vector2(5.6f, y), delegate(){
				Buy(id, coins, isRemoveAds);
			});

			y -= rowHeight;

		}

		Button(Settings.GetText("Back"), new Vector2(0f, -height / 2f + 2f), Close);

	}

	private void Buy(string id, int coins, bool isRemoveAds){

		Debug.Log("BankMenu: buying " + id);

		IAPController.instance.PurchaseProduct(id, (bool success, string reason) => {

			Debug.Log("BankMenu: purchase of " + id + (success ? " succeeded" : " failed: " + reason));

			if (success){

				int cents = IAPController.GetUSDIntPriceFor(id);
				if (isRemoveAds){
					AdsControllerNew.instance.DisableAds();
					AnalyticsController.instance.LogRemoveAdsPurchase(id, cents);
				}
				else {
					Settings.money += coins;
					AnalyticsController.instance.LogCoinPurchase(id, coins, cents);
				}

				moneyText.text = MoneyLabel();
				if (onPurchase != null) onPurchase();

			}
			else {

				new MessagePopupMenu("Error", "Purchase failed:\n" + reason, null, layer + 1f);

			}

		});

	}

	private static string MoneyLabel(){
		return "Coins: " + Settings.money;
	}

	/// <summary>
	/// The number the id ends with, or 0 when it does not end in digits.
	/// </summary>
	public static int CoinsOf(string id){

		if (id == null) return 0;
		int start = id.Length;
		while (start > 0 && char.IsDigit(id[start - 1])) start--;
		if (start == id.Length) return 0;
		int coins = 0;
		int.TryParse(id.Substring(start), out coins);
		return coins;

	}

	public static string PriceOf(string id){

		string price = IAPController.GetDisplayPriceFor(id);
		if (string.IsNullOrEmpty(price)) price = "$" + (IAPController.GetUSDIntPriceFor(id) / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		return price;

	}

}
