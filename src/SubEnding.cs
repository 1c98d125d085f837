/*
 * Plays a text-only ending. Start picks an ending number from the crime flag, the day and the
 * moneyPassFail flag. It then loads 3 or 5 localized lines and starts ShowAll. ShowAll types each
 * line with a typing sound, waits 1.5 s between lines and 2 s after the last. Ending 5 resumes the
 * music and returns to the dorm bed. The other endings fade to black, destroy the managers and
 * load the start menu with shouldHideFamily set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class SubEnding : MonoBehaviour
{
    public Text text;
    public AudioSource typeAudio;
    public string[] endingTexts;
    int index;
    bool isInAnimation;

    int endingNum;

    void Start()
    {
        Singleton<GameManager>.instance.state = GameManager.State.IsInTransition;
        GameMainUI.instance.gameObject.SetActive(false);

        Singleton<AudioManager>.instance.PauseBGM();

        // Load endingText string, and put to endingTexts
        int day = Singleton<StatusManager>.instance.day;
        // The crime flag is checked first and overrides every day-based ending. Without it, day 14
        // gives 1, day 21 gives 3 if moneyPassFail is set and 5 if not, and day 23 gives 5.
        if (Singleton<StatusManager>.instance.statusDic["crimeEnding"].boolValue) // crime
        {
            endingNum = 4;
        }
        else if (day <= 12) // good
        {
            endingNum = 0;
        }
        else if (day <= 16) // normal
        {
            endingNum = 1;
        }
        else if (day <= 19) // bad
        {
            endingNum = 2;
        }
        else if (day <= 22
            && Singleton<StatusManager>.instance.statusDic["moneyPassFail"].boolValue) // give money to mom nextday
        {
            endingNum = 3;
        }
        else
        {
            endingNum = 5;
        }

        switch (endingNum)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                endingTexts = new string[3];
                for(int i=0; i<3; i++)
                {
                    // Keys look like "subending_2_0" up to "subending_2_2".
                    endingTexts[i] = ("subending_" + endingNum + "_" + i).Localized();
                }
                break;
            case 4:
                endingTexts = new string[3];
                for (int i = 0; i < 3; i++)
                {
                    endingTexts[i] = ("subending_crime_" + i).Localized();
                }
                break;
            case 5:
                // Ending 5 is the only one with five lines.
                endingTexts = new string[5];
                for(int i=0; i<5; i++)
                {
                    endingTexts[i] = ("subending_real_" + i).Localized();
                }
                break;
        }

        StartCoroutine(ShowAll());
    }

    IEnumerator ShowAll()
    {
        isInAnimation = true;
        for (int i = 0; i < endingTexts.Length; i++)
        {
            yield return StartCoroutine(ShowTextWithTypingEffect(endingTexts[i]));
            if (i != endingTexts.Length - 1)
                yield return new WaitForSeconds(1.5f);
        }
        yield return new WaitForSeconds(2f);
        // Ending 5 continues play instead of returning to the menu, so it leaves before the fade.
        if(endingNum == 5)
        {
            Singleton<AudioManager>.instance.UnpauseBGM();
            GameMainUI.instance.gameObject.SetActive(false);
            Singleton<GameManager>.instance.LoadMap("dorm_room", "bed");
            yield break;
        }
        // The fade finishes before the text is cleared and the managers are destroyed, and only
        // then is the start menu loaded.
        yield return StartCoroutine(BlackOverlay.instance.FadeCoroutine(false, 2f));
        text.text = string.Empty;
        SessionPrefs.shouldHideFamily = true;
        GameManager.DestroyManagers();
        SceneManager.LoadScene("start_menu");
        isInAnimation = false;
    }

    IEnumerator ShowTextWithTypingEffect(string str)
    {
        typeAudio.Play();
        float delay = 0.1f;
        // English types twice as fast, at 0.05 s per character instead of 0.1 s.
        if (PlayerPrefs.GetString("language") == "eng")
        {
            delay = 0.05f;
        }
        // Running to i == Length shows every prefix from empty to the full text: a 20-character
        // English line takes 21 steps, about 1.05 s.
        for (int i = 0; i <= str.Length; i++)
        {
            text.text = str.Substring(0, i);
            yield return new WaitForSeconds(delay);
        }
        typeAudio.Stop();
    }
}
