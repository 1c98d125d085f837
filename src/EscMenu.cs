/*
 * Runs a keyboard-driven pause menu with two modes. In normal mode, the up and down arrows move a
 * clamped highlight over itemList, and Space or Enter runs the highlighted entry. In calendar
 * mode, the arrows move a calendar cursor, Space or Enter loads a saved day and resumes time, and
 * Escape returns to the menu. Start draws the highlight and then deactivates the object, so Update
 * only runs once something else activates the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using System.IO;

//esc menu UI 관련 클래스
public class EscMenu : MonoBehaviour {
	public int selectedIndex = 0;
	public EscMenuItem[] itemList;
	public Calendar calendar;
	private bool isInCalendar;

	void Start () {
		SetUI();
		gameObject.SetActive(false);
	}
	
	void Update () {
		if(isInCalendar) {
			// Up and down move the calendar cursor by seven entries, left and right by one.
			if(InputKey.UpArrow.Down) {
				calendar.IndexIncrement(-7);
			} else if(InputKey.DownArrow.Down) {
				calendar.IndexIncrement(7);
			} else if(InputKey.RightArrow.Down) {
				calendar.IndexIncrement(1);
			} else if(InputKey.LeftArrow.Down) {
				calendar.IndexIncrement(-1);
			} else if(InputKey.Space.Down || InputKey.Enter.Down) {
				GameMainUI.instance.dialogueUI.EndDialogueImmediate();
				GameMainUI.instance.menuUI.gameObject.SetActive(false);

				isInCalendar = false;
				calendar.gameObject.SetActive(false);

				//Mail set
				GameMainUI.instance.mailUI.UnShow();

                GameMainUI.instance.statusUI.isLoadingDay = true;
				// The save key is the calendar index minus one, so a selectedIndex of 3 loads the
				// key "2".
				GameManager.instance.LoadData((calendar.selectedIndex - 1).ToString());
				GameManager.instance.LoadMap("dorm_room", "bed");

				Time.timeScale = 1.0f;
			} else if(Input.GetKeyDown(KeyCode.Escape)) {
				isInCalendar = false;
				calendar.gameObject.SetActive(false);
                GameManager.instance.state = GameManager.State.IsInMenu;
			}
		} else {
			if(InputKey.UpArrow.Down) {
				selectedIndex--;
			} else if(InputKey.DownArrow.Down) {
				selectedIndex++;
			} else if(InputKey.Space.Down || InputKey.Enter.Down) {
				selectPressed();
			}

			// Clamping after the key read keeps selectedIndex in the range 0 to itemList.Length -
			// 1; pressing Up at 0 gives -1, which is reset to 0.
			if(selectedIndex < 0) {
				selectedIndex = 0;
			}
			if(selectedIndex >= itemList.Length) {
				selectedIndex = itemList.Length - 1;
			}
			SetUI();
		}
	}

	//메뉴 항목이 눌렸을 때 실행
	private void selectPressed() {
		switch(selectedIndex) {
		case 0: //메인 메뉴로 이동
			GameManager.DestroyManagers();
			SceneManager.LoadScene("start_menu");
			Time.timeScale = 1.0f;
			break;
		case 1: //처음으로 돌아가기
			int maxDay = SaveMaxDay();
			// The calendar opens only when at least one consecutive save exists.
			if(maxDay != 0) {
				isInCalendar = true;
				calendar.gameObject.SetActive(true);
				calendar.Show(maxDay);
				GameManager.instance.state = GameManager.State.IsInCalendar;
			}
			break;
		case 2: //게임 종료
			Application.Quit();
			break;
		}
	}

	//새로운 값으로 UI 갱신
	private void SetUI() {
		//select된 요소에 관하여 UI 설정
		for(int i=0; i<itemList.Length; i++) {
			itemList[i].SetUI(i == selectedIndex);
		}
	}

	//저장된 최대 Day 계산
	private int SaveMaxDay() {
		// Probes 1_status.xml, 2_status.xml and so on, and returns the number before the first
		// missing file, so a gap ends the count. With files 1 and 2 present and 3 missing it
		// returns 2; with none it returns 0.
		int i = 1;
		while(true) {
			if(!File.Exists(Application.persistentDataPath + "/Saves/" + i + "_status.xml")) {
				return i - 1;
			}
			i++;
		}
	}
}
