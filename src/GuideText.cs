/*
 * Fades a UI text in while the player is inside this object's 2D trigger, and fades it out when
 * the player leaves or a dialogue is running. When a dialogue has faded the text fully out, it is
 * replaced with the localized nextText.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideText : MonoBehaviour
{
    public Text guideText;
    public bool shouldShow;
    public bool done;

    public string firstText;
    public string nextText;

    // Use this for initialization
    void Start()
    {
        guideText.text = firstText.Localized();
        if (shouldShow)
            guideText.canvasRenderer.SetAlpha(1);
        else
            guideText.canvasRenderer.SetAlpha(0);
    }

    // Update is called once per frame
    void Update()
    {
        // done is recomputed every frame, so the swap below happens only if alpha reaches zero
        // while a dialogue is still running.
        done = Singleton<GameManager>.instance.state == GameManager.State.IsInDialogue;
        var alpha = guideText.canvasRenderer.GetAlpha();
        if (shouldShow && !done)
        {
            // At 0.5 per second, a full fade in or out takes two seconds.
            alpha += 0.5f * Time.deltaTime;
            if (alpha > 1) alpha = 1;
            guideText.canvasRenderer.SetAlpha(alpha);
        }
        else
        {
            alpha -= 0.5f * Time.deltaTime;
            if (alpha < 0) alpha = 0;
            guideText.canvasRenderer.SetAlpha(alpha);

            if (alpha == 0 && done)
            {
                guideText.text = nextText.Localized();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            shouldShow = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            shouldShow = false;
        }
    }
}
