/*
 * Reads the keyboard every frame and sends keys to the player or to the current screen's handler,
 * based on GameManager.state. ESC opens the menu from the states listed in escMenuStates,
 * remembers the previous state and pauses time through timeScale. A second ESC restores both.
 * defaultDir is applied as the player's movement each frame before the state switch, and in Idle
 * the arrow keys replace it. InputKey names the keys used, and each one reports Down for the frame
 * it was pressed and Get while it is held.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>{
	public int defaultDir;

	/// <summary>
	/// ESC opens the menu only from these states and does nothing in the others, such as
	/// transitions, mail or receipts.
	/// </summary>
	GameManager.State[] escMenuStates = new GameManager.State[] { GameManager.State.Idle,
		GameManager.State.IsInDialogue,
		GameManager.State.IsInFoodSelection,
		GameManager.State.IsInMapSelection
	};

	Player player;
	/// <summary>
	/// Restored when the menu is closed.
	/// </summary>
	GameManager.State prevState;

	void Start() {
		SetPlayer();
	}

	void OnLevelWasLoaded() {
		SetPlayer();
	}

	private void SetPlayer()
	{
		GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
		if (playerObject != null)
		{
			player = playerObject.GetComponent<Player>();
		}
	}

	void Update() {
		if (InputKey.ESC.Down) {
			if (GameManager.instance.state == GameManager.State.IsInMenu) {
				GameMainUI.instance.menuUI.gameObject.SetActive(false);
				GameManager.instance.state = prevState;
				Time.timeScale = 1f;
			}
			else if (System.Array.IndexOf(escMenuStates, GameManager.instance.state) >= 0) {
				GameMainUI.instance.menuUI.gameObject.SetActive(true);
				prevState = GameManager.instance.state;
				GameManager.instance.state = GameManager.State.IsInMenu;
				Time.timeScale = 0f;
			}
		}

		// Applied in every state, so movement set from other code continues during dialogue and
		// other screens.
		if (player != null && player.gameObject != null)
			player.SetDirection(defaultDir);

		switch (GameManager.instance.state) {
			case GameManager.State.Idle:
				// Scenes such as the intro have no Player to move.
				if (player == null) break;
				if (InputKey.Space.Down) {
					// Interact
					player.Interact();
				}
				// Player Control
				bool left = InputKey.LeftArrow.Get;
				bool right = InputKey.RightArrow.Get;

				int dir;

				// Pressing neither arrow or both arrows means standing still.
				if ((!left && !right) || (left && right)) {
					dir = 0;
				}
				else if (right) {
					dir = 1;
				}
				else {
					dir = -1;
				}

				player.SetDirection(dir);
				break;

			case GameManager.State.IsInDialogue:
				if (InputKey.LeftArrow.Down) {
					DialogueManager.instance.DirButtonClicked(-1);
				}
				else if (InputKey.RightArrow.Down) {
					DialogueManager.instance.DirButtonClicked(1);
				}
				// Down is checked before Get, so the first frame of a press counts as a click and
				// the following held frames count as presses.
				if (InputKey.Space.Down) {
					DialogueManager.instance.SelectButtonClicked();
				}
				else if (InputKey.Space.Get) {
					DialogueManager.instance.SelectButtonPressed();
				}
				break;

			case GameManager.State.IsInMail:
				// The handler is looked up by tag every frame while this state is active.
				var dayStartingText = GameObject.FindGameObjectWithTag("MailScene").GetComponent<DayStartingText>();
				if(InputKey.Space.Down) {
					dayStartingText.nextButtonPressed();
				}
				else if (InputKey.UpArrow.Get) {
					dayStartingText.upButtonPressed();
				}
				else if (InputKey.DownArrow.Get) {
					dayStartingText.downButtonPressed();
				}
				break;

			case GameManager.State.IsInMailView:
				if(InputKey.Space.Down) {
					GameMainUI.instance.mailUI.UnShow();
				}
				else if (InputKey.UpArrow.Get) {
					GameMainUI.instance.mailUI.upButtonPressed();
				}
				else if (InputKey.DownArrow.Get) {
					GameMainUI.instance.mailUI.downButtonPressed();
				}
				break;

			case GameManager.State.IsInReceipt:
				var receiptScene = GameObject.FindGameObjectWithTag("ReceiptScene").GetComponent<ReceiptScene>();
				if (InputKey.Space.Down) {
					receiptScene.nextPressed();
				}
				else if (InputKey.UpArrow.Get) {
					receiptScene.upButtonPressed();
				}
				else if (InputKey.DownArrow.Get) {
					receiptScene.downButtonPressed();
				}
				break;

			case GameManager.State.IsInMapSelection:
				var mapScene = GameObject.FindGameObjectWithTag("MapSelection").GetComponent<MapSelectScene>();
				if (InputKey.UpArrow.Down) {
					mapScene.arrowPressed(KeyCode.UpArrow);
				}
				else if (InputKey.DownArrow.Down) {
					mapScene.arrowPressed(KeyCode.DownArrow);
				}
				else if (InputKey.RightArrow.Down) {
					mapScene.arrowPressed(KeyCode.RightArrow);
				}
				else if (InputKey.LeftArrow.Down) {
					mapScene.arrowPressed(KeyCode.LeftArrow);
				}
				else if (InputKey.Space.Down) {
					mapScene.selectPressed();
				}
				break;
			case GameManager.State.IsInFoodSelection:
				var foodScene = GameObject.FindGameObjectWithTag("FoodSelection").GetComponent<FoodSelectionScene>();
				if (InputKey.UpArrow.Down) {
					foodScene.arrowPressed(KeyCode.UpArrow);
				}
				else if (InputKey.DownArrow.Down) {
					foodScene.arrowPressed(KeyCode.DownArrow);
				}
				else if (InputKey.Space.Down) {
					foodScene.selectPressed();
				}
				break;
		}
	}
}

/// <summary>
/// Wraps one KeyCode so that callers read Down (pressed this frame) or Get (held) by name.
/// </summary>
public class InputKeyWrapper
{
	KeyCode keycode;

	public InputKeyWrapper(KeyCode key) {
		keycode = key;
	}

	public bool Down {
		get { return Input.GetKeyDown(keycode); }
	}

	public bool Get {
		get { return Input.GetKey(keycode);  }
	}

}

public class InputKey {
	public static InputKeyWrapper DownArrow = new InputKeyWrapper(KeyCode.DownArrow);
	public static InputKeyWrapper UpArrow = new InputKeyWrapper(KeyCode.UpArrow);
	public static InputKeyWrapper RightArrow = new InputKeyWrapper(KeyCode.RightArrow);
	public static InputKeyWrapper LeftArrow = new InputKeyWrapper(KeyCode.LeftArrow);
	public static InputKeyWrapper Space = new InputKeyWrapper(KeyCode.Space);
	public static InputKeyWrapper M = new InputKeyWrapper(KeyCode.M);
	public static InputKeyWrapper ESC = new InputKeyWrapper(KeyCode.Escape);
	public static InputKeyWrapper Enter = new InputKeyWrapper(KeyCode.Return);
}
