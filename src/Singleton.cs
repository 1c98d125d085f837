using UnityEngine;

/// <summary>
/// One instance of each manager, all on the object tagged "GameController", which is created and
/// kept across loads when missing; GameManager.DestroyManagers destroys that object, so the next use
/// starts fresh managers. Managers that keep nothing per day leave SaveData, LoadData and DeleteData
/// empty.
/// </summary>
public class Singleton<T> : MonoBehaviour, Manager where T : MonoBehaviour {
	private static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				GameObject controller = GameObject.FindGameObjectWithTag("GameController");
				if (controller == null) {
					controller = new GameObject("GameController");
					controller.tag = "GameController";
					DontDestroyOnLoad(controller);
				}
				_instance = controller.GetComponent<T>();
				if (_instance == null) {
					_instance = controller.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public static void instantiateSingleton() {
		T created = instance;
	}

	/// <summary>
	/// The file in Saves, beside DialogueManager's, where a manager keeps its part of a day.
	/// </summary>
	protected static string SaveFile(string day, string part) {
		return Application.persistentDataPath + "/Saves/" + day + "_" + part + ".xml";
	}

	public virtual void SaveData(string day) {
	}

	public virtual void LoadData(string day) {
	}

	public virtual void DeleteData(string day) {
	}
}
