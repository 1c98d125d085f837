/*
 * Plays a closing sequence of four localized lines on this object's Text, fading each one in and
 * out. A speaker line fades in under the last one, and then the Ending_Credit scene loads. Start
 * hides the main game UI, switches to the sad music and sets both alphas to zero; ShowCoroutine
 * then runs the fades in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InterviewSlide : MonoBehaviour {
    private CanvasRenderer render;
    private Text text;
    public Text userText;

    private string[] contentList;
    private string user;
    private int index;

    private bool inAnimation;

    private void Start()
    {
        Singleton<GameManager>.instance.state = GameManager.State.IsInTransition;
        // An active object tagged GameMainUI must exist when this starts, because the result of
        // the lookup is used without a check.
        GameObject.FindGameObjectWithTag("GameMainUI").SetActive(false);

        Singleton<AudioManager>.instance.PlayBGM(BGM.Sad);
        Singleton<AudioManager>.instance.bgmPlaying = true;

        text = GetComponent<Text>();
        render = GetComponent<CanvasRenderer>();
        // Both texts start fully transparent so nothing is visible before the first fade.
        render.SetAlpha(0);

        userText.GetComponent<CanvasRenderer>().SetAlpha(0);

        contentList = new string[4];
        contentList[0] = "real_ending_1".Localized();
        contentList[1] = "real_ending_2".Localized();
        contentList[2] = "real_ending_3".Localized();
        contentList[3] = "real_ending_4".Localized();

        user = "real_ending_user".Localized();

        index = 0;

        StartCoroutine(ShowCoroutine());
    }

    private void Update()
    {

    }

    /// <summary>
    /// Fades this object's renderer between 0 and 1. Lerp progress grows by 0.25 per second, and
    /// the loop stops once the alpha is within 0.05 of the target, about 3.8 seconds in; the alpha
    /// is then set to the exact target.
    /// </summary>
    IEnumerator FadeTextCoroutine(bool clear)
    {
        float toAlpha = clear ? 0 : 1f;
        float fromAlpha = 1 - toAlpha;

        float alpha = fromAlpha;
        float speed = 0.25f;

        render.SetAlpha(alpha);

        float time = 0f;
        while (Mathf.Abs(toAlpha - alpha) >= 0.05f)
        {
            time += Time.deltaTime;
            alpha = Mathf.Lerp(fromAlpha, toAlpha, speed * time);
            render.SetAlpha(alpha);
            yield return null;
        }
        alpha = toAlpha;
        render.SetAlpha(alpha);
    }


    /// <summary>
    /// Same timing as FadeTextCoroutine, applied to the speaker text's renderer.
    /// </summary>
    IEnumerator FadeUserCoroutine(bool clear)
    {
        float toAlpha = clear ? 0 : 1f;
        float fromAlpha = 1 - toAlpha;

        float alpha = fromAlpha;
        float speed = 0.25f;

        userText.GetComponent<CanvasRenderer>().SetAlpha(alpha);

        float time = 0f;
        while (Mathf.Abs(toAlpha - alpha) >= 0.05f)
        {
            time += Time.deltaTime;
            alpha = Mathf.Lerp(fromAlpha, toAlpha, speed * time);
            userText.GetComponent<CanvasRenderer>().SetAlpha(alpha);
            yield return null;
        }
        alpha = toAlpha;
        userText.GetComponent<CanvasRenderer>().SetAlpha(alpha);
    }
    IEnumerator ShowCoroutine()
    {
        render.SetAlpha(0f);
        userText.GetComponent<CanvasRenderer>().SetAlpha(0f);
        userText.text = user;

        index = 0;

        while (index < contentList.Length)
        {
            text.text = contentList[index];
            // Every line except the last fades fully in and then fully out before the next one,
            // about 7.6 seconds each.
            if (index != contentList.Length - 1)
            {
                yield return StartCoroutine(FadeTextCoroutine(false));
                yield return StartCoroutine(FadeTextCoroutine(true));
            }
            else
            {
                // The last line's fade-in is not awaited. After 2 seconds the speaker starts its
                // own 3.8-second fade-in. The line's fade-out then runs alongside the speaker's
                // awaited fade-out, so both disappear together.
                StartCoroutine(FadeTextCoroutine(false));
                yield return new WaitForSeconds(2.0f);
                yield return StartCoroutine(FadeUserCoroutine(false));
                StartCoroutine(FadeTextCoroutine(true));
                yield return StartCoroutine(FadeUserCoroutine(true));
            }
            index++;
        }

        SceneManager.LoadScene("Ending_Credit");
    }
}
