/*
 * Runs a branching dialogue by walking a Dialogue's node graph, and records which "important"
 * nodes the player has already seen. StartDialogue plays the UI opening, jumps to the start node
 * and skips nodes that only act on the scene; ShowCurrentNode then renders the node it stops on.
 * Input handlers advance through GoToNextNode and run ShowCurrentNode again. isInAnimation blocks
 * advancing while UI coroutines run, and during that time presses shorten the text animation
 * instead. Seen-node flags are saved and loaded per day as XML, and IsDialogueNew dry-runs a
 * dialogue's opening nodes to decide whether it has anything new.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class DialogueManager : Singleton<DialogueManager> {
	private Dialogue currentDialogue;
	private DialogueNode currentNode;
	private int selection;
	/// <summary>
	/// Seen flags keyed by (dialogue file name, node id). A missing key counts as new, and only
	/// false (seen) entries are ever written by SaveData.
	/// </summary>
	private Dictionary<Pair<string, string>, bool> isDialogueNew = new Dictionary<Pair<string, string>, bool>();
	private List<Choice> choiceList;
	private Npc talkingNpc;

	public DialogueUI dialogueUI;
	public bool isInAnimation { get; private set; }

	private Dictionary<string, Color> colorDic = new Dictionary<string, Color>();
	private float pressedDuration = 0.2f;

	/// <summary>
	/// Returns the stored flag, or true when the pair has never been recorded.
	/// </summary>
	public bool IsDialogueNodeNew(string dialogueName, string nodeId)  {

		bool res = true;
		if (isDialogueNew.TryGetValue(new Pair<string, string>(dialogueName, nodeId), out res)) {
			return res;
		}

		// Not in dictionary = true
		return true;
	}

	public void SetDialogueNew(string dialogueName, string nodeId, bool val) {
		isDialogueNew[new Pair<string, string>(dialogueName, nodeId)] = val;
	}

	/// <summary>
	/// Walks the start of the dialogue through condition, result, hide and direction nodes without
	/// touching the scene. It stops at the first node with a nonzero important value or at any
	/// other node type. Result nodes really change the live statuses so that later condition nodes
	/// branch as they would in play, and every touched status is restored after the walk. Returns
	/// false when the walk runs past the last node.
	/// </summary>
	public bool IsDialogueNew(Dialogue dialogue) {
		DialogueNode currentNode= dialogue.id2Node(dialogue.startId);
		Dictionary<string, int> statusChangingDic = new Dictionary<string, int>();

		while (currentNode != null) {
			// A marked node ends the walk even when it is one of the skippable node types.
			if (currentNode.important != 0) {
				break;
			}
			string nextId = null;

			// Condition Node
			if (currentNode is ConditionNode) {
				nextId = currentNode.GetNextId();
			}
			// Result Node
			else if (currentNode is ResultNode) {
				var resNode = currentNode as ResultNode;
				foreach(var pair in resNode.resultDic) {
					var status = StatusManager.instance.statusDic[pair.Key];
					// Only the first original value of each key is stored, so the restore gives
					// the pre-walk value even when several result nodes change the same status.
					// Booleans are held as 1 or 0.
					if (!statusChangingDic.ContainsKey(pair.Key)) {
						if (status is BooleanStatus)
							statusChangingDic.Add(pair.Key, status.boolValue ? 1 : 0);
						else
							statusChangingDic.Add(pair.Key, status.intValue);
					}
					if (status is NumberStatus) {
						status.intValue += (int)pair.Value.GetValue();
						// Hunger and Mental are clamped to 0..100: for example 95 + 10 gives 100,
						// and 3 - 5 gives 0.
						if (pair.Key == "Hunger" || pair.Key == "Mental") {
							if (status.intValue < 0) status.intValue = 0;
							if (status.intValue > 100) status.intValue = 100;
						}
					}
					else if (status is BooleanStatus) {
						status.boolValue = pair.Value.GetResult();
					}
				}
				nextId = currentNode.GetNextId();
			}
			else if (currentNode is HideNode) {
				nextId = currentNode.GetNextId();
			}
			else if (currentNode is DirNpcNode) {
				nextId = currentNode.GetNextId();
			}
			else if (currentNode is ResultNode) {
				nextId = currentNode.GetNextId();
			}
			else {
				break;
			}

			currentNode = dialogue.id2Node(nextId);
		}

		// Puts every status changed by the dry run back to its original value.
		foreach(var pair in statusChangingDic) {
			Status status = StatusManager.instance.statusDic[pair.Key];
			if (status is BooleanStatus) {
				status.boolValue = (pair.Value == 1);
			} else {
				status.intValue = pair.Value;
			}
		}

		if (currentNode == null)
			return false;
		// important 1 means new only while that node is unseen. important -1 always counts as new,
		// and any other nonzero value counts as not new.
		return (currentNode.important == 1 && IsDialogueNodeNew(dialogue.fileName, currentNode.id)) || (currentNode.important == -1);
	}

	/// <summary>
	/// Groups the seen nodes by dialogue and writes them to Saves/{day}_dialogue.xml as SavedData
	/// &gt; Dialogue[name] &gt; Node[id]. GameManager.SaveData creates the Saves folder before
	/// calling this.
	/// </summary>
	public override void SaveData(string day) {
		XmlDocument xmlDoc = new XmlDocument();
		XmlNode body = xmlDoc.CreateNode(XmlNodeType.Element, "SavedData", string.Empty);
		xmlDoc.AppendChild(body);

		var seenNodeIds = new Dictionary<string, List<string>>();
		foreach(var pair in isDialogueNew) {
			var dialogueName = pair.Key.First;
			var nodeId = pair.Key.Second;
			var isNew = pair.Value;

			if (!isNew) {
				if (seenNodeIds.ContainsKey(dialogueName)) {
					seenNodeIds[dialogueName].Add(nodeId);
				}
				else {
					List<string> nodeIds = new List<string>();
					nodeIds.Add(nodeId);
					seenNodeIds.Add(dialogueName, nodeIds);
				}
			}
		}
			
		foreach(var pair in seenNodeIds) {
			XmlElement dialogue = xmlDoc.CreateElement("Dialogue");
			dialogue.SetAttribute("name", pair.Key);

			foreach (var id in pair.Value) {
				XmlElement node = xmlDoc.CreateElement("Node");
				node.SetAttribute("id", id);
				dialogue.AppendChild(node);
			}

			body.AppendChild(dialogue);
		}

		xmlDoc.Save(Application.persistentDataPath + "/Saves/" + day + "_dialogue.xml");
	}

	/// <summary>
	/// Replaces all flags with the saved file's contents. Every listed node becomes seen, and every
	/// node not listed falls back to new.
	/// </summary>
	public override void LoadData(string day) {
		isDialogueNew.Clear();

		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, no external resources such as DTDs are fetched while the file is
		// parsed.
		xmlDoc.XmlResolver = null;
		xmlDoc.Load(Application.persistentDataPath + "/Saves/" + day + "_dialogue.xml");
		XmlNode body = xmlDoc.SelectSingleNode("SavedData");

		var dialogueNodeList = body.SelectNodes("Dialogue");
		foreach(XmlNode diag in dialogueNodeList) {
			var dialogueName = diag.Attributes["name"].Value;
			var nodeList = diag.SelectNodes("Node");
			foreach (XmlNode node in nodeList) {
				var nodeId = node.Attributes["id"].Value;
				SetDialogueNew(dialogueName, nodeId, false);
			}
		}
	}

	public override void DeleteData(string day) {
		System.IO.File.Delete(Application.persistentDataPath + "/Saves/" + day + "_dialogue.xml");
	}
		
	public void StartDialogue(Dialogue dialogue) {
		StartCoroutine(StartDialogueRoutine(dialogue));
	}

	/// <summary>
	/// The state is set first so that InputManager sends keys to the dialogue handlers. Until the
	/// opening animation ends, those handlers only shorten its duration.
	/// </summary>
	IEnumerator StartDialogueRoutine(Dialogue dialogue) {
		GameManager.instance.state = GameManager.State.IsInDialogue;
		isInAnimation = true;
		yield return StartCoroutine(dialogueUI.StartDialogue());
		isInAnimation = false;

		currentDialogue = dialogue;
		currentNode = dialogue.id2Node(dialogue.startId);

		SkipNonInteractableNodes();
		// Started by name so that EndDialogue's StopCoroutine("ShowCurrentNode") can stop it,
		// because Unity's string-based stop only affects coroutines started by string.
		StartCoroutine("ShowCurrentNode");
	}

	/// <summary>
	/// A single press while animating shortens the UI duration by 0.02. Otherwise it advances, and
	/// at a selection node that picks the highlighted choice.
	/// </summary>
	public void SelectButtonClicked() {
		if (isInAnimation) {
			dialogueUI.setDuration(dialogueUI.duration - 0.02f);
			return;
		}
		GoToNextNode();
		StartCoroutine("ShowCurrentNode");
	}

	/// <summary>
	/// Holding the key lowers the duration by 0.1 per second of frame time. When no animation is
	/// running it keeps advancing, but never past a selection node, so holding the key cannot pick
	/// a choice.
	/// </summary>
	public void SelectButtonPressed() {
		if(isInAnimation){
			dialogueUI.setDuration(dialogueUI.duration - 0.1f * Time.deltaTime);
			return;
		}
		
		if (currentNode is SelectionNode){ 
			return;
		}
		GoToNextNode();
		StartCoroutine("ShowCurrentNode");
	}

	/// <summary>
	/// Cycles the highlighted choice with wrap-around. Adding Count keeps the value non-negative
	/// before %: with 3 choices at 0 and dir -1, (0 - 1 + 3) % 3 = 2.
	/// </summary>
	public void DirButtonClicked(int dir) {
		if (isInAnimation) {
			return;
		}
		
		if (currentNode is SelectionNode) {
			selection += dir + choiceList.Count;
			selection %= choiceList.Count;
			dialogueUI.ChangeText(currentDialogue.id2Text[choiceList[selection].text]);
		}
	}

	/// <summary>
	/// Carries out condition, result, hide and direction nodes in turn until it reaches a node of
	/// another type or the end. Each important-1 node it passes, including the one it stops on, is
	/// marked seen.
	/// </summary>
	void SkipNonInteractableNodes() {
		while (currentNode != null) {
			if (currentNode != null && currentNode.important == 1) {
				SetDialogueNew(currentDialogue.fileName, currentNode.id, false);
			}
			string nextId = null;
			// Condition Node
			if (currentNode is ConditionNode) {
				nextId = currentNode.GetNextId();
			}
			// Result Node
			else if (currentNode is ResultNode) {
				(currentNode as ResultNode).Execute();
				nextId = currentNode.GetNextId();
			}
			// Hide Node
			else if (currentNode is HideNode) {
				string name = (currentNode as HideNode).objectId;
				GameObject obj = GameObject.Find(name);
				// The fade is not awaited, so skipping continues in the same frame while the
				// object fades out.
				StartCoroutine(FadeRoutine(obj));
				nextId = currentNode.GetNextId();
			}
			// Directional Npc Node
			else if (currentNode is DirNpcNode) {
				string name = (currentNode as DirNpcNode).npc;
				GameObject obj = GameObject.Find(name);
				Player player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
				// The player faces 1 when the npc is to the player's right, and -1 otherwise.
				if (obj.transform.position.x > player.gameObject.transform.position.x) {
					player.SetSpriteDirection(1);
				}
				else {
					player.SetSpriteDirection(-1);
				}
				nextId = currentNode.GetNextId();
			}
			else {
				break;
			}

			currentNode = currentDialogue.id2Node(nextId);
		}
	}

	/// <summary>
	/// At a selection node the next id comes from the highlighted choice, and otherwise from the
	/// node itself. When nothing is left, currentDialogue is cleared and ShowCurrentNode takes its
	/// exit branch.
	/// </summary>
	public void GoToNextNode() {
		string nextId = null;
		if (currentNode != null) {
			if (currentNode is SelectionNode)
				nextId = choiceList[selection].nextId;
			else
				nextId = currentNode.GetNextId();
		}

		if (nextId == null) {
			// Exit this dialogue
			currentNode = null;
		}
		else {
			currentNode = currentDialogue.id2Node(nextId);
		}
		SkipNonInteractableNodes();

		if (currentNode == null) {
			currentDialogue = null;
		}
	}

	/// <summary>
	/// Renders the current node by its type. Working, picture and hide-picture nodes advance on
	/// their own and render the next node through a nested call. Talking, selection and mail nodes
	/// wait for input. Scene events hand over to GameManager.LoadScene.
	/// </summary>
	IEnumerator ShowCurrentNode() {
		// The previous speaker's balloon is always removed before the next node is shown.
		if (talkingNpc != null) {
			talkingNpc.UnShowTalkingBalloon();
			talkingNpc = null;
		}

		if (currentNode != null && currentNode.important == 1) {
			SetDialogueNew(currentDialogue.fileName, currentNode.id, false);
		}

		// Last Node. Exit this conversation
		if (currentNode == null) {
			isInAnimation = true;
			yield return StartCoroutine(dialogueUI.EndDialogue());
			StatusManager.instance.StatusChanged();
			isInAnimation = false;
			GameManager.instance.state = GameManager.State.Idle;
		}
		// Talking Node. Show text and speaker
		else if (currentNode is TalkingNode) {
			// Show talking balloon
			var npc = (currentNode as TalkingNode).npc;
			if (npc != null) {
				GameObject npcObject = GameObject.Find(npc);
				if (npcObject != null) {
					talkingNpc = npcObject.GetComponent<Npc>();
				}
				if ((talkingNpc != null) && (npc != "Player")) {
					float distX = GameObject.FindGameObjectWithTag("Player").transform.position.x - talkingNpc.transform.position.x;
					// distX > 0 means the player is right of the npc, which gives dir -1;
					// otherwise dir is 1.
					talkingNpc.dir = distX > 0 ? -1 : 1;
				}


				if (talkingNpc != null) {
					talkingNpc.ShowTalkingBalloon();
				}
			}

			int index = StatusManager.instance.languageLevel;
			// Falls back to lower language levels until a text exists. For example, level 2 with
			// texts[2] null uses texts[1].
			while ((currentNode as TalkingNode).texts[index] == null) {
				index--;
			}

			string talkText = (currentNode as TalkingNode).texts[index];
			talkText = currentDialogue.id2Text[talkText];

			// Texts with braces go through EscapeStatus, which handles the status placeholders in
			// them.
			if(talkText.Contains("{")){
				talkText = talkText.EscapeStatus();
			}

			isInAnimation = true;
			dialogueUI.ShowSelectionImg(false);
			yield return StartCoroutine(SetText(talkText, npc));
			isInAnimation = false;
		}
		// Selection Node. Show choices
		else if (currentNode is SelectionNode) {
			choiceList = (currentNode as SelectionNode).choiceList;
			// Each selection node starts with its first choice highlighted.
			selection = 0;
			isInAnimation = true;
			dialogueUI.ShowSelectionImg(true);
			yield return StartCoroutine(SetText(currentDialogue.id2Text[choiceList[selection].text], "Selection"));
			isInAnimation = false;
		}
		// Working Node
		else if (currentNode is WorkingNode) {
			isInAnimation = true;
			var workType = (currentNode as WorkingNode).type;
			AudioManager audioManager = AudioManager.instance;
			BlackOverlay blackOverlay = BlackOverlay.instance;
			bool mistake = false;

			if (workType.EndsWith("Mistake")) {
				// Strips everything from the first "Mistake" on, so "CrimeMistake" becomes "Crime"
				// with mistake set. The sprite and sound use the base name.
				workType = workType.Substring(0, workType.IndexOf("Mistake"));
				mistake = true;
			}
			blackOverlay.SetSprite(workType);
			yield return StartCoroutine(blackOverlay.FadeCoroutine(false, 0.5f));
			dialogueUI.resetTexts();
			dialogueUI.resetSelectionImgs();

			yield return StartCoroutine(audioManager.PlaySoundRoutine(workType));

			if (mistake) {
				if (workType == "Crime") {
					yield return StartCoroutine(audioManager.PlaySoundRoutine("Siren"));
				}
				else {
					StartCoroutine(blackOverlay.WorkingImgShakeCoroutine(0.2f, 0.5f));
					yield return StartCoroutine(audioManager.PlaySoundRoutine("Mistake"));
				}
			}
			if ((currentNode as WorkingNode).npc != null) {
				Transform playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
				Vector3 pos = playerTransform.position;
				GameObject npcObject = GameObject.Find((currentNode as WorkingNode).npc);
				int dir = (currentNode as WorkingNode).dir;

				// Puts the player one full sprite width to the dir side of the npc. With npc x 5,
				// extents.x 0.5 and dir -1, posX is 4.
				float posX = npcObject.transform.position.x + (dir * npcObject.GetComponent<SpriteRenderer>().bounds.extents.x) * 2;

				playerTransform.position = new Vector3(posX, pos.y, pos.z);
			}

			// Advances while the screen is still black, then fades in and renders the next node.
			GoToNextNode();
			yield return StartCoroutine(blackOverlay.FadeCoroutine(true, 0.5f));
			blackOverlay.SetSprite(null);
			yield return StartCoroutine(ShowCurrentNode());
		}
		// Scene Event
		else if (currentNode is SceneEvent) {
			string sceneId = (currentNode as SceneEvent).sceneId;

			// The final ending uses a 2 second fade and stops the music, and every other scene
			// uses 0.5 seconds. LoadSceneRoutine then sets the IsInTransition state.
			if(sceneId == "ending_final") {
				GameManager.instance.LoadScene(sceneId, 2f);
				AudioManager.instance.bgmPlaying = false;
			}
			else {
				GameManager.instance.LoadScene(sceneId, 0.5f);
			}
		}
		// Show Picture Node
		else if (currentNode is ShowPictureNode) {
			var name = (currentNode as ShowPictureNode).pictureName;
			isInAnimation = true;
			yield return StartCoroutine(GameMainUI.instance.pictureUI.ShowPicture(name));
			isInAnimation = false;
			GoToNextNode();
			yield return StartCoroutine(ShowCurrentNode());
		}
		// Hide Picture Node
		else if (currentNode is HidePictureNode) {
			isInAnimation = true;
			yield return StartCoroutine(GameMainUI.instance.pictureUI.HidePicture());
			GoToNextNode();
			yield return StartCoroutine(ShowCurrentNode());
		}
		// Show Mail Node
		else if (currentNode is ShowMailNode) {
			isInAnimation = true;
			GameMainUI.instance.mailUI.Show();
			yield return new WaitForSeconds(GameMainUI.instance.mailUI.fadeDuration);
			isInAnimation = false;
		}
		else {
			// Handles any other node type by clearing a shown picture without waiting, closing the
			// dialogue UI and returning to Idle.
			isInAnimation = true;
			if (!GameMainUI.instance.pictureUI.isClear)
				StartCoroutine(GameMainUI.instance.pictureUI.HidePicture());
			yield return StartCoroutine(dialogueUI.EndDialogue());
			StatusManager.instance.StatusChanged();
			GameManager.instance.state = GameManager.State.Idle;
			isInAnimation = false;
		}
		yield return null;
	}

	IEnumerator SetText(string text, string npc) {
		yield return StartCoroutine(dialogueUI.ShowNextText(text, npc));
	}

	/// <summary>
	/// Alpha falls by 1 per second, so the fade lasts about one second. Afterwards the object is
	/// made fully transparent and deactivated.
	/// </summary>
	IEnumerator FadeRoutine(GameObject obj) {
		SpriteRenderer rend = obj.GetComponent<SpriteRenderer>();
		float alpha = 1.0f;
		float speed = 1.0f;

		while (true) {
			alpha -= speed * Time.deltaTime;

			if (alpha < 0f) break;

			rend.color = new Color(1f, 1f, 1f, alpha);
			yield return null;
		}

		rend.color = Color.clear;
		obj.SetActive(false);
	}

	/// <summary>
	/// Aborts the dialogue at once without the closing animation. GameManager calls this on every
	/// scene load, and it leaves currentDialogue and the game state unchanged.
	/// </summary>
	public void EndDialogue() {
		StopCoroutine("ShowCurrentNode");

		isInAnimation = false;
		GameMainUI.instance.dialogueUI.EndDialogueImmediate();
		currentNode = null;
		isInAnimation = false;
	}
}
