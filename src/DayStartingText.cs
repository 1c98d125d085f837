/*
 * Shows the start-of-day mail screen. Start sets the game state to mail reading, hides the object
 * tagged "GameMainUI" if there is one, and fills in the day number and the localized current mail.
 * It then places the mail text at y = -10. Each frame the scroll bar is shown or hidden by
 * comparing the text height with its parent mask. The up and down buttons move the text in 5-unit
 * steps, and the next button goes to a sub ending or to the dorm bed depending on the
 * moneyPassFail status.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayStartingText : MonoBehaviour
{
    public Text dayText, contentText;
    public GameObject scrollBar;
    // Start is called before the first frame update
    void Start()
    {
        Singleton<GameManager>.instantiateSingleton();
        Singleton<GameManager>.instance.state = GameManager.State.IsInMail;

        var main = GameObject.FindGameObjectWithTag("GameMainUI");
        if(main != null)
        {
            main.SetActive(false);
        }
        dayText.text = "Day " + Singleton<StatusManager>.instance.day;

        // SetCurrentMail runs before curMail is read, so the text shows the mail that call
        // selects.
        Singleton<MailManager>.instance.SetCurrentMail();
        contentText.text = StringExtension.LocalizedMail(Singleton<MailManager>.instance.curMail);

        // Only Korean gets the wider 1.3 spacing; other languages keep the spacing set on the
        // component.
        if (PlayerPrefs.GetString("language") == "kor")
        {
            contentText.lineSpacing = 1.3f;
        }

        Vector2 anchoredPosition = contentText.rectTransform.anchoredPosition;
        // -10 is the same top limit that upButtonPressed keeps, so scrolling starts at the top.
        contentText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, -10f);
    }

    // Update is called once per frame
    void Update()
    {
        float maskHeight = contentText.transform.parent.GetComponent<RectTransform>().rect.height;
        // Hides the bar unless the text is at least nearly as tall as the mask: mask 200 and text
        // 170 gives -30 + 20 = -10, so it hides; text 190 gives 10, so it shows.
        if ((contentText.rectTransform.rect.height - maskHeight) + 20f < 0)
        {
            scrollBar.SetActive(false);
        }

        else
        {
            scrollBar.SetActive(true);
        }
    }

    public void nextButtonPressed()
    {
        if (Singleton<StatusManager>.instance.statusDic["moneyPassFail"].boolValue)
        {
            Singleton<GameManager>.instance.LoadScene("subEnding", 0.5f);
        }
        else
        {
            Singleton<GameManager>.instance.LoadMap("dorm_room", "bed");
        }


    }

    public void upButtonPressed()
    {
        Vector2 anchoredPosition = contentText.rectTransform.anchoredPosition;
        // Lowers y by 5 only while the result stays above -10: from 0 it moves to -5, but from -8
        // the step to -13 is refused.
        if (anchoredPosition.y - 5f > -10f)
        {
            contentText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y - 5f);
        }
    }

    public void downButtonPressed()
    {
        Vector2 anchoredPosition = contentText.rectTransform.anchoredPosition;
        float maskHeight = contentText.transform.parent.GetComponent<RectTransform>().rect.height;
        // The lower limit is overflow + 10: with text 300 and mask 200 the limit is 110, so 100
        // moves to 105 but 105 cannot reach 110.
        if (anchoredPosition.y + 5f < (contentText.rectTransform.rect.height - maskHeight) + 10f)
        {
            contentText.rectTransform.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y + 5f);
        }
    }
}
