/*
 * Mirrors the money, mental and hunger values from StatusManager on screen. Update polls them
 * every frame, and on any change spawns a floating delta label for each changed stat, then tweens
 * the displayed numbers from the old values to the new ones over half a second. The cached fields
 * hold the last values seen, so each change is shown once. isLoadingDay pauses polling during a
 * day load; OnLevelWasLoaded then refreshes the cache and sets the display directly, without delta
 * labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// GameScene에 배치된 UI에 부착, Status를 UI에 출력
// 오른쪽 상단 status UI에 부착
public class StatusUI : MonoBehaviour {
	public Image mentalSliderFill;
	public Image hungerSliderFill;
	public Text moneyText;
	public Text mentalText;
	public Text hungerText;
	public Text dayText;
	public Text timeText;

	public GameObject mentalDeltaGO;
	public GameObject hungerDeltaGO;
	public GameObject moneyDeltaGO;
	public DeltaTextUI deltaTextPrefab;
	public Color mentalTextColor;
	public Color hungerTextColor;

	/// <summary>
	/// Last values seen from StatusManager, used both to detect changes and as the start of each
	/// tween.
	/// </summary>
	private int money;
	private int mental;
	private int hunger;
	private Coroutine showDeltasRoutine;

    public bool isLoadingDay;

	// Use this for initialization
	void Start () {
		money = StatusManager.instance.money;
		mental = StatusManager.instance.mental;
		hunger = StatusManager.instance.hunger;
		SetStatus(money, mental, hunger);
	}

    void OnLevelWasLoaded()
    {
        if (isLoadingDay)
        {
            isLoadingDay = false;
            money = StatusManager.instance.money;
            mental = StatusManager.instance.mental;
            hunger = StatusManager.instance.hunger;
            SetStatus(money, mental, hunger);
        }
    }
	
	// Update is called once per frame
	void Update () {

        // While a day loads, polling is skipped entirely, so no delta labels fire for the jump to
        // the loaded values.
        if(isLoadingDay) { return; }
		//day UI와 time UI update
		dayText.text = StatusManager.instance.day.ToString();
		timeText.text = StatusManager.instance.hour.ToString("00") + ":" + StatusManager.instance.min.ToString("00");

		//돈, mental, 배고픔 정도가 현재 값과 다른 경우 값 변경을 check
		int cMoney = StatusManager.instance.money;
		int cMental = StatusManager.instance.mental;
		int cHunger = StatusManager.instance.hunger;
		if(money == cMoney && mental == cMental && hunger == cHunger) {
			return;
		}

		//돈, mental, 배고픔 정도 중 하나라도 바뀐다면 ui에 표시
		//ui의 숫자를 tween으로 변경
		if(money != cMoney || mental != cMental || hunger != cHunger) {
			int deltaMoney, deltaMental, deltaHunger;
			deltaMoney = cMoney - money;
			deltaMental = cMental - mental;
			deltaHunger = cHunger - hunger;

			ShowDeltaUIs(deltaMoney, deltaMental, deltaHunger);

			// Stops an earlier ShowDeltas so only one routine writes the texts.
			if(showDeltasRoutine != null) StopCoroutine(showDeltasRoutine);
			// The old cached values are passed before they are overwritten below, which gives the
			// tween its start point.
			showDeltasRoutine = StartCoroutine(ShowDeltas(money, cMoney, mental, cMental, hunger, cHunger));

			money = cMoney;
			mental = cMental;
			hunger = cHunger;
		}
	}

	private void ShowDeltaUIs(int deltaMoney, int deltaMental, int deltaHunger) {
		if(deltaMoney != 0) {
			InstantiateDelta(moneyDeltaGO, Color.white, deltaMoney);
		}
		if(deltaMental != 0) {
			InstantiateDelta(mentalDeltaGO, mentalTextColor, deltaMental);
		}
		if(deltaHunger != 0) {
			InstantiateDelta(hungerDeltaGO, hungerTextColor, deltaHunger);
		}
	}

	private IEnumerator ShowDeltas(int fromMoney, int toMoney, int fromMental, int toMental, int fromHunger, int toHunger) {
		float duration = 0.5f;
		float t = 0;
		// t counts real seconds; at t = 0.25, percentage is 0.5, so money tweening from 100 to 60
		// shows 80.
		while(t < duration) {
			float percentage = t / duration;
			float money = Mathf.Lerp(fromMoney, toMoney, percentage);
			float mental = Mathf.Lerp(fromMental, toMental, percentage);
			float hunger = Mathf.Lerp(fromHunger, toHunger, percentage);
			
			SetStatus(money, mental, hunger);
			t += Time.deltaTime;
			yield return null;
		}
		// The loop exits before percentage reaches 1, so this final call lands exactly on the
		// target values.
		SetStatus(toMoney, toMental, toHunger);
	}

	private void SetStatus(float money, float mental, float hunger) {
		moneyText.text = Mathf.RoundToInt(money).ToString();
		mentalText.text = Mathf.RoundToInt(mental).ToString() + "%";
		hungerText.text = Mathf.Round(hunger).ToString() + "%";

		// The red check uses the rounded value, so -0.4 rounds to 0 and stays white.
		if(Mathf.RoundToInt(money) < 0) {
			moneyText.color = Color.red;
		} else {
			moneyText.color = Color.white;
		}

		// Stats are divided by 100 to give the fill, so a value of 75 fills three quarters of the
		// slider.
		mentalSliderFill.fillAmount = mental / 100.0f;
		hungerSliderFill.fillAmount = hunger / 100.0f;
	}

	private void InstantiateDelta(GameObject parent, Color color, int delta) {
		// Each label is parented under the stat's delta anchor, and its delta and color are
		// assigned after it is created.
		DeltaTextUI ui = Instantiate(deltaTextPrefab, Vector3.zero, Quaternion.identity, parent.transform);
		ui.delta = delta;
		ui.textColor = color;
	}
}
