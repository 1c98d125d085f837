/*
 * Displays a mail screen. ShowRoutine fills in the day and mail text, holds the game in a
 * transition state while the day text, mail text, monitor, background and scroll-bar image fade
 * in, then switches to a mail-view state. UnShow fades them out and restores the state that
 * ShowRoutine saved, so the two are meant to be called as a pair. Each frame, Update shows the
 * scroll bar only when the text overflows its parent viewer, and the up and down buttons move the
 * text in 5-unit steps within matching bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MailUI : MonoBehaviour
{
    public Text dayText;
    public Text contentText;
    public GameObject scrollBar;
    public RawImage black;
    public Image monitor;

    public float fadeDuration = 1.0f;

    /// <summary>
    /// Game state from before the mail opened, saved by ShowRoutine and written back by UnShow.
    /// </summary>
    private GameManager.State prevState;

    private bool isShowing;

	// Use this for initialization
	void Start ()
    {
        // Alpha starts at zero, so the first CrossFadeAlpha fades in from invisible.
        dayText.canvasRenderer.SetAlpha(0);
        contentText.canvasRenderer.SetAlpha(0);
        black.canvasRenderer.SetAlpha(0);
        monitor.canvasRenderer.SetAlpha(0);
        scrollBar.SetActive(false);
        isShowing = false;
    }

    void OnEnable()
    {
        // Repeats Start's reset on every reactivation, so the screen always comes back transparent
        // and not showing.
        dayText.canvasRenderer.SetAlpha(0);
        contentText.canvasRenderer.SetAlpha(0);
        black.canvasRenderer.SetAlpha(0);
        monitor.canvasRenderer.SetAlpha(0);
        scrollBar.SetActive(false);
        isShowing = false;
    }

    public void Show()
    {
        StartCoroutine(ShowRoutine());
    }

    public IEnumerator ShowRoutine()
    {
        isShowing = true;

        //render mail ui
        prevState = GameManager.instance.state;
        GameManager.instance.state = GameManager.State.IsInTransition;

        dayText.text = "Day " + StatusManager.instance.day;
        MailManager.instance.SetCurrentMail();
        contentText.text = MailManager.instance.curMail.LocalizedMail();
        Vector2 prevPos = contentText.rectTransform.anchoredPosition;
        // The text returns to y = -10, the same lower bound that upButtonPressed keeps.
        contentText.rectTransform.anchoredPosition = new Vector2(prevPos.x, -10.0f);


        yield return StartCoroutine(FadeCoroutine(false));

        GameManager.instance.state = GameManager.State.IsInMailView;
    }

    public void UnShow()
    {
        isShowing = false;

        StartCoroutine(FadeCoroutine(true));

        // The state is restored at once while the fade-out is still running.
        GameManager.instance.state = prevState;

        if(prevState == GameManager.State.IsInDialogue)
        {
            DialogueManager.instance.SelectButtonClicked();
        }
    }

    void Update ()
    {
		if(isShowing)
        {
            float viewerHeight = contentText.transform.parent.GetComponent<RectTransform>().rect.height;
            // The bar appears only when text height minus viewer height plus 10 is not negative;
            // with text 300 and viewer 320 this gives -10, so the bar stays hidden.
            if(contentText.rectTransform.rect.height - viewerHeight + 10f < 0f)
            {
                scrollBar.SetActive(false);
            } else
            {
                scrollBar.SetActive(true);
            }
        } else
        {
            scrollBar.SetActive(false);
        }
	}

    public void nextButtonPressed()
    {
        StartCoroutine(FadeCoroutine(true));
    }

    public void upButtonPressed()
    {
        Vector2 pos = contentText.rectTransform.anchoredPosition;
        // Lowers y by 5 only while the result stays above -10; from -8 the step would reach -13
        // and is skipped.
        if(pos.y - 5 > -10)
        {
            contentText.rectTransform.anchoredPosition = new Vector2(pos.x, pos.y - 5);
        }
    }

    public void downButtonPressed()
    {
        Vector2 pos = contentText.rectTransform.anchoredPosition;
        float viewerHeight = contentText.transform.parent.GetComponent<RectTransform>().rect.height;
        // Raises y by 5 only while the result stays below text height minus viewer height plus 10;
        // with text 500 and viewer 300 the limit is 210, so a step from 205 is refused.
        if (pos.y + 5 < contentText.rectTransform.rect.height - viewerHeight + 10)
        {
            contentText.rectTransform.anchoredPosition = new Vector2(pos.x, pos.y + 5);
        }
    }

    private IEnumerator FadeCoroutine(bool clear)
    {
        float alpha;
        if (clear){
            alpha = 0.0f;
        }
        else
        {
            alpha = 1.0f;
        }

        dayText.CrossFadeAlpha(alpha, fadeDuration, false);
        contentText.CrossFadeAlpha(alpha, fadeDuration, false);
        black.CrossFadeAlpha(alpha, fadeDuration, false);
        monitor.CrossFadeAlpha(alpha, fadeDuration, false);
        scrollBar.GetComponent<Image>().CrossFadeAlpha(alpha, fadeDuration, false);

        // Waiting out fadeDuration makes ShowRoutine's yield finish only after the fade completes.
        yield return new WaitForSeconds(fadeDuration);
    }
}
