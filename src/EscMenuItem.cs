using UnityEngine;
using UnityEngine.UI;

//esc menu UI의 main item 클래스
public class EscMenuItem : MonoBehaviour {
	public Image image;
	public Text text;

	void Start () {
		SetUI(false);
	}

	public void SetUI(bool selected) {
		//select 된 항목이라면 현 항목에 관하여 출력
		if(selected) {
			image.enabled = true;
			text.color = Color.black;
		} else {
			image.enabled = false;
			text.color = Color.white;
		}
	}
}
