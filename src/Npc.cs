using UnityEngine;

/// <summary>
/// Someone to talk to: Interact starts the dialogue file dialogueName. The "new" mark shows while
/// that dialogue has an unseen important line.
/// </summary>
public class Npc : MonoBehaviour
{
    public string dialogueName;
    public SpriteRenderer spriteRenderer;
    public GameObject talkingBalloon;
    public GameObject newMark;

    private int direction = 1;
    private Dialogue dialogue;

    /// <summary>
    /// 1 faces right, -1 faces left.
    /// </summary>
    public int dir
    {
        get { return direction; }
        set
        {
            direction = value;
            if (spriteRenderer != null)
                spriteRenderer.flipX = value < 0;
        }
    }

    protected virtual void Start()
    {
        UnShowTalkingBalloon();
        if (!string.IsNullOrEmpty(dialogueName))
            dialogue = Dialogue.ParseDialogue(dialogueName);
    }

    protected virtual void Update()
    {
        if (newMark != null)
            newMark.SetActive(dialogue != null && DialogueManager.instance.IsDialogueNew(dialogue));
    }

    public virtual void Interact()
    {
        DialogueManager.instance.StartDialogue(Dialogue.ParseDialogue(dialogueName));
    }

    public void ShowTalkingBalloon()
    {
        if (talkingBalloon != null)
            talkingBalloon.SetActive(true);
    }

    public void UnShowTalkingBalloon()
    {
        if (talkingBalloon != null)
            talkingBalloon.SetActive(false);
    }
}
