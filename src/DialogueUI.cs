using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Drives three Text objects that cycle through levels 0 (new line at the bottom), 1 (current line)
/// and 2 (top line that rises and fades out); every text shifts up one level per ShowNextText call.
/// </summary>
public class DialogueUI : MonoBehaviour {
	//텍스트 오브젝트와 각 층을 나타내는 레벨 배열
	public Text[] texts;
	public int[] levels;
	public Image[] selectionImgs;
	public Image[] maskImgs;

	//NPC목록 & 각 NPC의 대사 색 설정
	public string[] npcs;
	public Color[] npcColors;
	/// <summary>
	/// Built in Start from npcs and npcColors by index, so npcColors needs at least as many entries
	/// as npcs, and a repeated npc name makes Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, Color> colorDic = new Dictionary<string, Color>();
	private Color lightGray = new Color(0.8f, 0.8f, 0.8f);

	//text uis를 변화시키는 모든 애니메이션을 제어하기 위한 count변수
	public int animationCnt;

	//text uis 출력 duration 재조정 주기 변수
	private float resetPeriod;

	//text uis 출력 관련 변수
	public float startY;
	public float levelY;
	private float selectionDuration = 0.17f;
	/// <summary>
	/// Each speed is 1 / its duration, because the coroutines advance a 0..1 time by speed *
	/// deltaTime; for example 1 / 0.17 = 5.882353.
	/// </summary>
	private float selectionSpeed = 5.882353f;
	private float maskingDuration = 0.8f;
	private float maskingSpeed = 1.25f;
	/// <summary>
	/// MaskingCoroutine divides the orthographic size by this on start and multiplies by it on end,
	/// so one start followed by one end returns the camera to its original size.
	/// </summary>
	public float cameraZoom = 1.16666666f;
	private float fadingDuration = 0.3f;
	private float fadingSpeed = 3.33333333f;
	private float risingDuration = 0.6f;
	private float risingSpeed = 1.66666666f;

	//text uis level별로 selection이 있는지의 여부
	public bool selectionShow;

	//selection image uis alpha값을 조정하는 코루틴 변수
	private Coroutine runningSelectionImgCoroutine;
	// True while that coroutine holds its count in animationCnt.
	private bool selectionImgCounted;

	//게임 오브젝트가 생성될 때 초기화
	void Start () {
		DialogueManager.instance.dialogueUI = this;
		// Must be assigned before resetTexts, which writes into levels.
		levels = new int[3];
		// One level step equals the height of a text rect, so a line rises exactly one slot each
		// turn.
		levelY = texts[0].rectTransform.rect.height;
		resetTexts();
		resetSelectionImgs();
		EndDialogueImmediate();
		for(int i=0;i<npcs.Length;i++) {
			colorDic.Add(npcs[i], npcColors[i]);
		}
	}

	void Update () {
		// Stops the duration reset while an animation plays, so a shortened duration lasts through
		// it, and restarts the 0.5 second count afterwards.
		if(DialogueManager.instance.isInAnimation) {
			resetPeriod = 0.0f;
			return;
		}
		//0.5초마다 dialogue ui의 text 출력 duration 설정을 초기화함
		if(GameManager.instance.state != GameManager.State.IsInDialogue) {
			resetDuration();
		} else {
			resetPeriod += Time.deltaTime;
			// resetPeriod is not zeroed here, so once past 0.5 s the reset happens every frame
			// until the next animation zeroes it.
			if(resetPeriod > 0.5f) {
				resetDuration();
			}
		}
	}

	//게임 오브젝트 reactivate되었을 때 selection ui 설정
	void OnEnable() {
		//text uis가 재형성될 때 selection 유무에 따라 selection ui alpha값 초기화
		Color color;
		if(!selectionShow) color = Color.clear;
		else color = Color.white;
		selectionImgs[0].color = color;
		selectionImgs[1].color = color;
	}

	//scene이 변경되었을 때 dialogue ui 재초기화
	void OnLevelWasLoaded() {
		EndDialogueImmediate();
	}

	//다음 대사를 출력하는 코루틴
	public IEnumerator ShowNextText(string text, string npc) {
		//새로운 text는 하나의 text ui에만 출력함
		bool isNewTextVisited = false;

		//대사의 색 설정
		Color toColor;
		for(int i=0;i<3;i++) {
			Text curText = texts[i];
			float x = curText.rectTransform.anchoredPosition.x;
			// The colour for a new line is chosen from npc: gray when null, the mapped colour when
			// known, otherwise light gray.
			if(levels[i] == 0) {
				//대사의 색
				if(npc == null) toColor = Color.gray;
				else if(colorDic.ContainsKey(npc)) toColor = colorDic[npc];
				else toColor = lightGray;
				//새로운 text는 바닥에 뿌옇게 생성
				if(isNewTextVisited) continue;
				curText.rectTransform.anchoredPosition = new Vector2(x, startY);
				curText.text = text;
				StartCoroutine(FadingCoroutine(toColor, curText));
				isNewTextVisited = true;
			} else if(levels[i] == 1) {
				//대사의 색
				toColor = Color.Lerp(curText.color, Color.black, 0.3f);
				StartCoroutine(RisingCoroutine(curText));
				StartCoroutine(FadingCoroutine(toColor, curText));
			} else {
				//최상단 text ui는 상승하며 사라짐
				StartCoroutine(RisingCoroutine(curText));
				StartCoroutine(FadingCoroutine(Color.clear, curText));
			}
			// Wraps 2 back to 0, so the text that faded out at the top is reused as the next new
			// bottom line.
			levels[i] = (levels[i] + 1) % 3;
		}
		yield return new WaitForSeconds(Mathf.Max(risingDuration, fadingDuration));
		while(animationCnt > 0) yield return null;
	}

	public void ChangeText(string text) {
		for(int i=0; i<3; i++) {
			Text curText = texts[i];
			//현 대사(level 1에 나타나는 대사)만을 변경
			if(levels[i] == 1) {
				curText.text = text;
				break;
			}
		}
	}

	//setSelectionImg routine 시작
	public void ShowSelectionImg(bool show) {
		//기존의 코루틴 중단
		if(selectionShow != show) {
			selectionShow = show;
			StopSelectionImgRoutine();
			runningSelectionImgCoroutine = StartCoroutine(ShowSelectionImgRoutine(show));
		}
	}

	//selection image ui alpha값을 조정하는 coroutine 중단
	private void StopSelectionImgRoutine() {
		if(runningSelectionImgCoroutine != null) {
			StopCoroutine(runningSelectionImgCoroutine);
			// A stopped routine never reaches its own decrement.
			if(selectionImgCounted) animationCnt--;
			selectionImgCounted = false;
		}
	}

	//selection image ui을 show boolean에 따라 나타나거나 사라지게 하는 Coroutine
	private IEnumerator ShowSelectionImgRoutine(bool show) {
		animationCnt++;
		selectionImgCounted = true;

		Color toColor;
		if(!show) toColor = Color.clear;
		else toColor = Color.white;
		while(Mathf.Abs(selectionImgs[0].color.a - toColor.a) >= 0.05f) {
			selectionImgs[0].color = Color.Lerp(selectionImgs[0].color, toColor, selectionSpeed * Time.deltaTime);
			// Lerps from image 0's colour, which was already updated above, so both images end up
			// with the same colour each frame.
			selectionImgs[1].color = Color.Lerp(selectionImgs[0].color, toColor, selectionSpeed * Time.deltaTime);
			yield return null;
		}
		selectionImgs[0].color = toColor;
		selectionImgs[1].color = toColor;

		animationCnt--;
		selectionImgCounted = false;
	}

	//대화 시작 animation 쓰레드 실행
	public IEnumerator StartDialogue() {
		Camera.main.GetComponent<CameraManager>().isSharp = true;
		yield return StartCoroutine(MaskingCoroutine(false));
	}

	//대화 종결 animation 쓰레드 실행
	public IEnumerator EndDialogue() {
		Camera.main.GetComponent<CameraManager>().isSharp = false;
		
		//대화 종결
		for(int i=0; i<3; i++) {
			StartCoroutine(FadingCoroutine(Color.clear, texts[i]));
		}

		ShowSelectionImg(false);
		StartCoroutine(MaskingCoroutine(true));

		// Also waits on maskingDuration, the 0.8 s that matches maskingSpeed 1.25.
		float maxTime = Mathf.Max(selectionDuration, fadingDuration, maskingDuration);
		yield return new WaitForSeconds(maxTime);
	}

	//대화 종결 animation 순간적으로 실행
	public void EndDialogueImmediate() {
		// Stopping every coroutine skips their animationCnt decrements, which is why the count is
		// forced to 0 next.
		StopAllCoroutines();
		animationCnt = 0;
		selectionImgCounted = false;

		// Checks for null because this also runs from Start and on scene load, when the main
		// camera may have no CameraManager.
		CameraManager cameraManager = Camera.main.GetComponent<CameraManager>();
		if(cameraManager != null) {
			cameraManager.isSharp = false;
		}

		//텍스트 투명하게함
		for(int i=0; i<3; i++) {
			texts[i].color = Color.clear;
		}

		//selection img 투명하게함
		StopSelectionImgRoutine();
		selectionShow = false;
		selectionImgs[0].color = Color.clear;
		selectionImgs[1].color = Color.clear;
		
		//masking img 원위치
		maskImgs[0].rectTransform.anchoredPosition = new Vector2(maskImgs[0].rectTransform.anchoredPosition.x, -30.0f);
	}
	
	//masking ui를 관리하는 쓰레드
	private IEnumerator MaskingCoroutine(bool clear) {
		animationCnt++;

		float[] yStart = new float[2];
		float[] nextY = new float[2];
		float[] x = new float[2];

		//화면 켜질 때와 꺼질 때의 목표 위치를 다르게 처리함
		if(clear) {
			// Only mask image 0 is moved; the targets for index 1 are never read.
			for(int i=0; i<1; i++) {
				yStart[i] = maskImgs[i].rectTransform.anchoredPosition.y;
				nextY[i] = (i == 0) ? -30.0f : 30.0f;
				x[i] = maskImgs[i].rectTransform.anchoredPosition.x;
			}
		} else {
			for(int i=0; i<1; i++) {
				yStart[i] = maskImgs[i].rectTransform.anchoredPosition.y;
				nextY[i] = 0.0f;
				x[i] = maskImgs[i].rectTransform.anchoredPosition.x;
			}
		}

		float time = 0.0f;
		float camSize = Camera.main.orthographicSize;
		// Uses the camera size at the moment the routine starts, so calls that overlap compound
		// the zoom.
		float nextCamSize = (clear) ? camSize * cameraZoom : camSize / cameraZoom;
		while(time < 1.0f) {
			Camera.main.orthographicSize = Mathf.Lerp(camSize, nextCamSize, time);
			//masking uis를 목표 위치에 위치시킴
			for(int i=0; i<1; i++) {
				maskImgs[i].rectTransform.anchoredPosition = new Vector2(x[i], Mathf.Lerp(yStart[i], nextY[i], time));
			}
			time += Time.deltaTime * maskingSpeed;
			yield return null;
		}
		Camera.main.orthographicSize = nextCamSize;
		for(int i=0; i<1; i++) {
			maskImgs[i].rectTransform.anchoredPosition = new Vector2(x[i], nextY[i]);
		}

		animationCnt--;
	}

	//text ui를 fade시키는 쓰레드
	private IEnumerator FadingCoroutine(Color toColor, Text text) {
		animationCnt++;

		//현재 색깔
		Color fromColor = text.color;
		float time = 0.0f;
		while(time < 1.0f) {
			text.color = Color.Lerp(fromColor, toColor, time);
			time += fadingSpeed * Time.deltaTime;
			yield return null;
		}
		text.color = toColor;

		animationCnt--;
	}

	//text ui를 상승시키는 쓰레드
	private IEnumerator RisingCoroutine(Text text) {
		animationCnt++;

		//text ui의 현재 y값, 다음 y값
		float yStart = text.rectTransform.anchoredPosition.y;
		float nextY = yStart + levelY;
		float x = text.rectTransform.anchoredPosition.x;
		float time = 0.0f;
		while(time < 1.0f) {
			text.rectTransform.anchoredPosition = new Vector2(x, Mathf.Lerp(yStart, nextY, time));
			time += Time.deltaTime * risingSpeed;
			yield return null;
		}
		text.rectTransform.anchoredPosition = new Vector2(x, nextY);

		animationCnt--;
	}

	//text ui 초기화
	public void resetTexts() {
		for(int i=0;i<3;i++) {
			texts[i].text = string.Empty;
			levels[i] = 0;
			texts[i].color = Color.clear;
		}
	}

	//selection ui 초기화
	public void resetSelectionImgs() {
		StopSelectionImgRoutine();
		selectionShow = false;
		for(int i=0;i<2;i++) {
			selectionImgs[i].color = Color.clear;
		}
	}

	//text ui 출력 duration을 설정하는 코드
	public float duration {
		get {
			return risingDuration;
		}
	}
	//duration 설정
	public void setDuration(float duration) {
		// Limits the duration to 0.4–0.6 s; fading always takes half the rising time, for example
		// 0.5 gives a fading speed of 4.
		if(duration > 0.6f) duration = 0.6f;
		if(duration < 0.4f) duration = 0.4f;
		risingDuration = duration;
		risingSpeed = 1.0f / risingDuration;
		fadingDuration = duration / 2;
		fadingSpeed = 1.0f / fadingDuration;
	}
	//duration 기본값으로 초기화
	public void resetDuration() {
		setDuration(0.6f);
	}
}
