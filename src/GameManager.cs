/*
 * Holds the shared game state that input and dialogue code switch on, and passes per-day save,
 * load and delete calls to each manager in a fixed order. Awake gathers the managers and creates
 * the black overlay and main UI, which are kept across scene loads. Map and scene changes set
 * IsInTransition, fade to black and load the new scene. OnLevelWasLoaded ends any dialogue and,
 * when a transition is active, moves the player to the entry door and fades back in.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager : Singleton<GameManager> {
	public enum State {
		Idle,
		IsInTransition,
		IsInDialogue,
		IsInMail,
		IsInMailView,
		IsInMapSelection,
		IsInReceipt,
		IsInFoodSelection,
		IsInMenu,
		IsInCalendar
	}

	public State state;
	public GameMainUI gameMainUI;

	public float transitionDuration = 0.5f;

	string doorId;

	/// <summary>
	/// Save, load and delete calls go through these managers in the order they are added.
	/// </summary>
	List<Manager> managers;

	// Use this for initialization
	void Awake () {
		managers = new List<Manager>();
		managers.Add(StatusManager.instance);
		managers.Add(MapManager.instance);
		managers.Add(DialogueManager.instance);
		managers.Add(InputManager.instance);
		managers.Add(AudioManager.instance);
		managers.Add(ReceiptManager.instance);
		managers.Add(MailManager.instance);
		managers.Add(PaymentManager.instance);
		managers.Add(TipManager.instance);
		managers.Add(AchievementManager.instance);

		GameObject go = Instantiate(Resources.Load("Prefabs/UI/BlackOverlay")) as GameObject;
		DontDestroyOnLoad(go);

		go = Instantiate(Resources.Load("Prefabs/UI/GameMainUI")) as GameObject;
		gameMainUI = go.GetComponent<GameMainUI>();
		DontDestroyOnLoad(go);
	}

	/// <summary>
	/// The Saves folder is created first because the managers write their files into it.
	/// </summary>
	public override void SaveData(string day) {
		if (!Directory.Exists(Application.persistentDataPath + "/Saves"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/Saves");
		}
		foreach (var manager in managers)
			manager.SaveData(day);
	}

	public override void LoadData(string day)
	{
		foreach (var manager in managers)
			manager.LoadData(day);

		// After loading day N, saves for N+1, N+2 and so on are deleted while each has a
		// _status.xml file. Loading day 3 with days 4 and 5 saved deletes both, then stops at 6.
		// The day string must parse as an integer.
		for (int i = Int32.Parse(day) + 1; ; ++i) {
			if (File.Exists(Application.persistentDataPath + "/Saves/" + i + "_status.xml"))
				DeleteData(i.ToString());
			else
				break;
		}

		PaymentManager.instance.Refresh();
	}

	public override void DeleteData(string day)
	{
		foreach (var manager in managers)
			manager.DeleteData(day);
	}

	public static void DestroyManagers() {
		Destroy(GameObject.FindGameObjectWithTag("GameController"));
		Destroy(GameObject.FindGameObjectWithTag("GameMainUI"));
		Destroy(GameObject.FindGameObjectWithTag("BlackOverlay"));
	}

	/// <summary>
	/// Any open dialogue is closed on every load, but the player is placed and the screen faded in
	/// only after a transition.
	/// </summary>
	void OnLevelWasLoaded () {
		DialogueManager.instance.EndDialogue();
		if (state == State.IsInTransition) {
			StartCoroutine(LevelLoaded());
		}
	}

	/// <summary>
	/// Moves the player to the door's x position and keeps y and z. The state becomes Idle before
	/// the fade-in, so input works again while the screen brightens.
	/// </summary>
	IEnumerator LevelLoaded() {
		GameObject doorObject = GameObject.Find(doorId);
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		Player player = null;
		if (playerObject != null) {
			player = playerObject.GetComponent<Player>();
		}

		if (doorObject != null) {
			if (player != null) {
				Vector3 playerPosition = player.transform.position;
				player.transform.position = new Vector3(doorObject.transform.position.x, playerPosition.y, playerPosition.z);
			}
		}

		state = State.Idle;
		yield return StartCoroutine (BlackOverlay.instance.FadeCoroutine(true, transitionDuration));
	}

	public void LoadMap(string map, string door) {
		StartCoroutine(LoadMapRoutine(map, door));
	}

	IEnumerator LoadMapRoutine(string map, string door) {
		state = State.IsInTransition;

		string scene = MapManager.instance.GetSceneFromMap(map);
		// Kept for LevelLoaded, which runs after the new scene has loaded.
		doorId = door;
		yield return StartCoroutine (BlackOverlay.instance.FadeCoroutine(false, transitionDuration));

		// Clearing defaultDir keeps the player from being pushed in a direction in the new scene.
		InputManager.instance.defaultDir = 0;

		gameMainUI.gameObject.SetActive(true);
		// To avoid the transition effect in the first frame
		gameMainUI.dialogueUI.maskImgs[0].GetComponent<CanvasRenderer>().SetAlpha(1.0f);

		SceneManager.LoadScene(scene);
	}

	public void LoadScene(string scene, float duration = 0.5f) {
		StartCoroutine(LoadSceneRoutine(scene, duration));
	}

	IEnumerator LoadSceneRoutine(string scene, float duration) {
		state = State.IsInTransition;
		// With no door id, the player keeps the position given by the new scene.
		doorId = null;
		yield return StartCoroutine (BlackOverlay.instance.FadeCoroutine(false, duration));

		InputManager.instance.defaultDir = 0;
		SceneManager.LoadScene(scene);
	}
}
