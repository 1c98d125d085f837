using UnityEngine;

/// <summary>
/// The sum the family needs on day 22, shown with the days left on GameMainUI's D-day text.
/// </summary>
public class PaymentManager : Singleton<PaymentManager> {
	public int paymentMoney = 1000;
	public int paymentDay = 22;

	public void Refresh() {
		if (GameMainUI.instance == null || GameMainUI.instance.ddayUI == null) return;
		int daysLeft = Mathf.Max(paymentDay - StatusManager.instance.day, 0);
		int moneyShort = Mathf.Max(paymentMoney - StatusManager.instance.money, 0);
		GameMainUI.instance.ddayUI.text.text = string.Format("dday_text".Localized(), daysLeft, moneyShort);
	}
}
