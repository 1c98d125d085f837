/*
 * Shows the sprites in imgList as a fading slideshow on this object's Image, then quits the
 * application. Awake puts the game into its transition state, hides the main UI and starts the sad
 * music before StartingCoroutine steps through the images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SlideShow : MonoBehaviour
{
    private Image image;
    private CanvasRenderer render;
    public Sprite[] imgList;

    void Awake()
    {
        Singleton<GameManager>.instance.state = GameManager.State.IsInTransition;
        GameObject gameUI = GameMainUI.instance.gameObject;
        if (gameUI != null)
            gameUI.SetActive(false);

        Singleton<AudioManager>.instance.PlayBGM(BGM.Sad);
        
        image = GetComponent<Image>();
        render = GetComponent<CanvasRenderer>();
        StartCoroutine(StartingCoroutine());
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Lerp progress grows by 2 per second, so each fade ends after about 0.48 seconds, once the
    /// alpha is within 0.05 of its target, and then snaps to that target.
    /// </summary>
    IEnumerator FadeCoroutine(bool clear)
    {
        float toAlpha = clear ? 0 : 1f;
        float fromAlpha = 1-toAlpha;

        float alpha = fromAlpha;
        float speed = 2f;

        render.SetAlpha(alpha);

        float time = 0f;
        while (Mathf.Abs(toAlpha-alpha) >= 0.05f)
        {
            time += Time.deltaTime;
            alpha = Mathf.Lerp(fromAlpha, toAlpha, speed*time);
            render.SetAlpha(alpha);
            yield return null;
        }
        alpha = toAlpha;
        render.SetAlpha(alpha);
    }

    IEnumerator StartingCoroutine()
    {
        
        render.SetAlpha(0);
        // Each sprite fades in, holds for 0.5 seconds and fades out, about 1.45 seconds per image.
        // An empty list goes straight to quitting.
        for (int i = 0; i< imgList.Length; i++)
        {
            image.sprite = imgList[i];
            yield return StartCoroutine(FadeCoroutine(false));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(FadeCoroutine(true));
        }

        // Application.Quit has no effect when running in the editor.
        Application.Quit();
    }
}
