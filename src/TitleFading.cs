/*
 * Plays an intro in sequence. A sprite fades in, holds for 2.5 seconds and fades out, then a text
 * shows four pages in turn, each faded in and out. The last page stays visible, and flag is set,
 * so a Space press fades it out and loads "start_scene_1". Each step is chained with yield return
 * StartCoroutine, so it starts only after the previous fade finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleFading : MonoBehaviour {

    public Text contentText1;
    public bool flag;
    private SpriteRenderer render;

	// Use this for initialization
	void Start () {
        render = GetComponent<SpriteRenderer>();

        CanvasRenderer rend = contentText1.GetComponent<CanvasRenderer>();
        // The text starts invisible, so the first page fades in from zero.
        rend.SetAlpha(0f);

        StartCoroutine(BlinkCoroutine());
	}
	
	// Update is called once per frame
	void Update () {
        // flag is cleared before the coroutine starts, so repeated Space presses start only one
        // transition.
        if (Input.GetKeyDown(KeyCode.Space) && flag)
        {
            flag = false;
            StartCoroutine(StartTutorial());
        }
	}

    private IEnumerator FadingCoroutine(bool clear) {
        float toAlpha = clear ? 0 : 1;
         
        // The start is always the opposite end, so each fade runs the full range, 0 to 1 or 1 to
        // 0.
        float fromAlpha = 1 - toAlpha;
        float alpha = fromAlpha;
     
        float speed = 1f;
     
        render.color = new Color(1f, 1f, 1f, alpha);
        
        float time = 0;
        // With speed 1, alpha moves linearly over about one second. The loop exits once alpha is
        // within 0.05 of the target, about 0.95 seconds in, and the value is then set exactly.
        while (Mathf.Abs(toAlpha - alpha) >= 0.05f)
        {
            time += Time.deltaTime;
            alpha = Mathf.Lerp(fromAlpha, toAlpha, speed * time);
            render.color = new Color(1f, 1f, 1f, alpha);
            
            yield return null;
        }

        alpha = toAlpha;
        render.color = new Color(1f, 1f, 1f, alpha);
    }

    private IEnumerator BlinkCoroutine() {
        yield return StartCoroutine(FadingCoroutine(false));
        yield return new WaitForSeconds(2.5f);
        yield return StartCoroutine(FadingCoroutine(true));

        yield return StartCoroutine(FadeTextCoroutine(false, 0));
        yield return new WaitForSeconds(3.5f);
        yield return StartCoroutine(FadeTextCoroutine(true, 0));

        yield return StartCoroutine(FadeTextCoroutine(false, 1));
        yield return new WaitForSeconds(5.5f);
        // Fade-outs pass textIndex 0 only to skip the text change, since text is replaced only
        // when fading in.
        yield return StartCoroutine(FadeTextCoroutine(true, 0));

        yield return StartCoroutine(FadeTextCoroutine(false, 2));
        yield return new WaitForSeconds(3.5f);
        yield return StartCoroutine(FadeTextCoroutine(true, 0));

        // The last page is left visible, and flag then lets Update react to Space.
        yield return StartCoroutine(FadeTextCoroutine(false, 3));

        flag = true;
    }

    private IEnumerator StartTutorial()
    {
        // With clear true, index 0 leaves the text unchanged while it fades out.
        yield return StartCoroutine(FadeTextCoroutine(true, 0));

        SceneManager.LoadScene("start_scene_1");
    }
    
    private IEnumerator FadeTextCoroutine(bool clear, int textIndex) {
        float toAlpha = clear ? 0 : 1;
         
        float fromAlpha = 1 - toAlpha;
        float alpha = fromAlpha;
     
        float speed = 1f;
        float time = 0;

        // textIndex chooses which text is set before a fade-in; fade-outs keep the current text.
        if (textIndex == 0 && !clear)
        {
            contentText1.text = "여기 주인공이 한 명 등장합니다. \n\n이름은 모하메드 쉐누(Mohammed Shennu).\n\n어느 국가의 반군 소속 군인이었던 그는, 전쟁 중에 부모님을 잃자 고향을 떠나 유럽으로 향하기로 결정했죠.";
        } 
        else if (textIndex == 1 && !clear)
        {
            contentText1.text = "그러나 돈이 부족한 탓에, 아내 아이다(A’idah)와 아들 압둘(Abdul)을 남겨두고 먼저 유럽으로 향합니다. \n\n온갖 시련을 견디고 유럽에 도착한 그는 3일 전에 난민 지위를 인정받는데 성공합니다.\n\n그리고 UN의 ‘난민가족 결합법칙’에 따라 아내와 아들도 자동으로 난민 지위를 보장받았습니다.";
        } 
        else if (textIndex == 2 && !clear)
        {
            contentText1.text = "남은 건 모하메드가 있는 곳으로 가족이 오는 것뿐.\n\n그의 이름은 모하메드 쉐누. 이제 당신은 21일 동안 모하메드 쉐누입니다.";
        }
        else if (textIndex == 3 && !clear)
        {
            contentText1.text = "계속하려면 space키를 누르세요";
        }

        CanvasRenderer rend = contentText1.GetComponent<CanvasRenderer>();
        rend.SetAlpha(alpha);
        
        // The text fade uses the same timing as FadingCoroutine, about one second per fade.
        while (Mathf.Abs(toAlpha - alpha) >= 0.05f)
        {
            time += Time.deltaTime;
            alpha = Mathf.Lerp(fromAlpha, toAlpha, speed * time);
            rend.SetAlpha(alpha);
            
            yield return null;
        }

        alpha = toAlpha;
        rend.SetAlpha(alpha);
    }
}
