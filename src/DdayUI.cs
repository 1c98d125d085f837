using UnityEngine;
using UnityEngine.UI;

//GameMainUI의 D-day 표시, PaymentManager.Refresh가 매 프레임 text를 설정
public class DdayUI : MonoBehaviour {
	public Text text;

	void Update() {
		PaymentManager.instance.Refresh();
	}
}
