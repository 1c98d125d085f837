using UnityEngine;

//GameScene에 배치된 MainUI에 부착, Main UI 객체 간 관계를 정의 
public class GameMainUI : MonoBehaviour {
	public static GameMainUI instance;

	public EscMenu menuUI;
	public StatusUI statusUI;
	public DialogueUI dialogueUI;
	public MailUI mailUI;
	public PictureUI pictureUI;
	public DdayUI ddayUI;

	void Awake() {
		instance = this;
	}

	void Update () {
		
	}

	void OnDestroy() {
		instance = null;
	}
}
