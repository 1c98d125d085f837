using UnityEngine;
using UnityEngine.UI;

//GameMainUI의 D-day 표시, PaymentManager.Refresh가 text를 설정
public class DdayUI : MonoBehaviour {
	public Text text;
}
