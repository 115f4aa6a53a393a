using UnityEngine;

/// <summary>
/// The booster shop of a level: Skill1 (hint), Skill2 (shuffle) and Skill3 (clear row), each sold
/// in packs of SkillAmount charges for coins. Too few coins opens the BankMenu. Back closes it and
/// onClose lets the level refresh its counters.
/// </summary>
public class InventoryMenu : Menu {

	public const int SkillAmount = 3;
	public static readonly int[] SkillPrices = new int[] { 100, 150, 200 };

	private GUIText moneyText;
	private GUIText[] countTexts = new GUIText[3];

	public InventoryMenu(Actions.VoidVoid onClose) : base(0f, onClose){

		Dim();
		Panel(new Vector2(20f, 27f));

		Label("Boosters", new Vector2(0f, 11f), 0.28f);
		moneyText = Label(string.Empty, new Vector2(0f, 8.6f), 0.18f);

		for (int i = 0; i < 3; i++){

			int n = i + 1;
			int price = SkillPrices[i];
			float y = 4.8f - i * 5.4f;

			Add(new GUIImage("Textures/Interface/Gameplay/Skill" + n, layer + 5.2f, new Vector2(-6.6f, y + 0.6f), new Vector2(4f, 2f), false));
			countTexts[i] = Label(string.Empty, new Vector2(-6.6f, y - 1.3f), 0.16f);
			Label(Settings.GetText("Skill" + n + "BuyDescription"), new Vector2(-1.2f, y + 0.7f), 0.14f);
			Label("+" + SkillAmount + " for " + price, new Vector2(-1.2f, y - 1.4f), 0.14f);
			Button(Settings.GetText("Buy"), new Vector2(5.8f, y), delegate(){
				Buy(n, price);
			});

		}

		Button(Settings.GetText("Back"), new Vector2(0f, -11f), Close);

		Refresh();

	}

	private void Buy(int n, int price){

		string skill = "Skill" + n;

		if (Settings.money >= price){

			if (Settings.AddSkillCount(skill, SkillAmount)){
				Settings.money -= price;
				AnalyticsController.instance.LogTransaction(price, skill, "Booster", SkillAmount);
				Debug.Log("InventoryMenu: bought " + SkillAmount + " " + skill + " for " + price);
			}
			Refresh();

		}
		else {

			new BankMenu(Refresh, null, layer + 1f);

		}

	}

	private void Refresh(){

		moneyText.text = "Coins: " + Settings.money;
		for (int i = 0; i < 3; i++){
			countTexts[i].text = Settings.GetText("x") + " " + Settings.GetSkillCount("Skill" + (i + 1));
		}

	}

}
