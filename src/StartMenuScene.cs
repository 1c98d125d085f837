/*
 * Runs the start menu, a keyboard list of five entries with two sub-modes: a calendar of saved
 * days and the language list. While a sub-mode's flag is set, it takes over the keys. Saves are
 * found by probing numbered "_status.xml" files under persistentDataPath/Saves from 1 upward, and
 * the last number in the unbroken run is the latest day. On opening, a black overlay fades out. A
 * new game fades it back in, deletes the unbroken run of saves and loads the first map.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;

public class StartMenuScene : MonoBehaviour
{
    public bool canContinue;
    public int selectedIndex;
    public Text[] selectionTexts;
    public Image sonImage;
    public Image wifeImage;
    public RawImage blackOverlay;
    private bool inAnimation;
    public Calendar calendar;

    public LanguageSelection langSelection;

    private bool isInCalendar;
    private bool isInLang;
    private bool isSaveExists;

    // Use this for initialization
    void Start()
    {
        // With no save, the cursor starts on entry 1 (new game), and SetUI dims entries 0 and 2.
        if (SaveMaxDay() == 0)
        {
            isSaveExists = false;
            selectedIndex = 1;
        }
        else
            isSaveExists = true;

        SetUI();

        SetStrings();

        StartCoroutine(Show());
        Cursor.visible = false;

        if (!SteamManager.Initialized){
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isInCalendar)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Up and down step the calendar index by 7, and left and right step it by 1.
                calendar.IndexIncrement(-7);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                calendar.IndexIncrement(7);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                calendar.IndexIncrement(1);
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                calendar.IndexIncrement(-1);
            }
            else if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                Singleton<GameManager>.instantiateSingleton();
                // Loads the save numbered one below the selected index; for example, selecting 5
                // loads save "4".
                Singleton<GameManager>.instance.LoadData((calendar.selectedIndex - 1).ToString());
                Singleton<GameManager>.instance.LoadMap("dorm_room", "bed");
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                isInCalendar = false;
                calendar.gameObject.SetActive(false);
            }
        }
        else if (isInLang)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                langSelection.ArrowPressed(-1);
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                langSelection.ArrowPressed(1);
            }
            else if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                // SetStrings runs after SelectPressed so the menu labels change to the new
                // language. Escape closes the list without storing a choice.
                langSelection.SelectPressed();
                isInLang = false;
                langSelection.gameObject.SetActive(false);
                SetStrings();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                isInLang = false;
                langSelection.gameObject.SetActive(false);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                selectedIndex--;
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                selectedIndex++;
            }
            else if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                // inAnimation blocks a selection during the opening fade and after a new game has
                // begun.
                if (!inAnimation)
                    selectPressed();
            }

            // Clamped after every key press. Entries 0 and 2 can be highlighted without a save,
            // but selectPressed ignores them then.
            if (selectedIndex < 0) selectedIndex = 0;
            if (selectedIndex >= selectionTexts.Length) selectedIndex = selectionTexts.Length - 1;

            SetUI();
        }
    }

    private IEnumerator Show()
    {
        inAnimation = true;
        blackOverlay.CrossFadeAlpha(0, 2f, false);
        // Input stays blocked until the overlay has fully faded out.
        yield return new WaitForSeconds(2f);
        inAnimation = false;

        // shouldHideFamily is a one-shot flag, cleared when used so the family fade plays once.
        if (SessionPrefs.shouldHideFamily)
        {
            SessionPrefs.shouldHideFamily = false;
            yield return StartCoroutine(FadeFamily());
        }

    }

    private IEnumerator FadeFamily()
    {
        sonImage.CrossFadeAlpha(0, 2f, false);
        // The second image starts fading one second into the first image's two-second fade, so the
        // two fades overlap.
        yield return new WaitForSeconds(1f);
        wifeImage.CrossFadeAlpha(0, 2f, false);
    }

    private IEnumerator StartNewGame()
    {
        blackOverlay.CrossFadeAlpha(1, 2f, false);
        yield return new WaitForSeconds(2f);

        SessionPrefs.shouldHideFamily = false;

        Singleton<GameManager>.instantiateSingleton();
        
        // Deletes saves 1, 2, ... up to the first missing number, so any file after a gap is left
        // in place.
        int i = 1;
        while (true)
        {
            if (File.Exists(Application.persistentDataPath + "/Saves/" + i.ToString() + "_status.xml"))
                Singleton<GameManager>.instance.DeleteData(i.ToString());
            else
                break;
            i += 1;
        }

        Singleton<GameManager>.instance.LoadMap("bureau", "door_map");
    }

    private void selectPressed()
    {
        switch (selectedIndex)
        {
            case 0: // continue
                int save = SaveMaxDay();
                // Continue does nothing when no save exists.
                if (save == 0) break;
                
                Singleton<GameManager>.instantiateSingleton();
                Singleton<GameManager>.instance.LoadData(save.ToString());
                Singleton<GameManager>.instance.LoadMap("dorm_room", "bed");
                break;
            case 1:
                // Set before the coroutine starts, so a second press during the fade cannot start
                // another new game.
                inAnimation = true;
                StartCoroutine(StartNewGame());
                break;
            case 2:
                int maxDay = SaveMaxDay();
                if (maxDay == 0) break;

                isInCalendar = true;
                calendar.gameObject.SetActive(true);
                calendar.Show(maxDay);
                break;
            case 3:
                isInLang = true;
                langSelection.gameObject.SetActive(true);
                langSelection.ShowUI();
                break;
            case 4:
                Application.Quit();
                break;
        }
    }

    private int SaveMaxDay()
    {
        int i = 1;
        while (true)
        {
            if (!File.Exists(Application.persistentDataPath + "/Saves/" + i.ToString() + "_status.xml"))
                return i - 1;
            else
                i += 1;
        }
    }

    private void SetUI()
    {
        for (int i = 0; i < selectionTexts.Length; i++)
        {
            if (i != selectedIndex)
            {
                selectionTexts[i].color = Color.gray;
                if (!isSaveExists)
                {
                    // Without a save, entries 0 and 2 use a darker gray (0.2) when unselected and
                    // a light gray (0.8) instead of white when selected.
                    if (i == 0 || i == 2)
                        selectionTexts[i].color = new Color(0.2f, 0.2f, 0.2f);
                }
            }
            else
            {
                selectionTexts[i].color = Color.white;
                if (!isSaveExists)
                {
                    if (i == 0 || i == 2)
                        selectionTexts[i].color = new Color(0.8f, 0.8f, 0.8f);
                }
            }
        }
    }

    private void SetStrings()
    {
        // The label order must match the case numbers in selectPressed.
        selectionTexts[0].text = "startmenu_continue".Localized();
        selectionTexts[1].text = "startmenu_newgame".Localized();
        selectionTexts[2].text = "startmenu_dayselect".Localized();
        selectionTexts[3].text = "startmenu_language".Localized();
        selectionTexts[4].text = "startmenu_quit".Localized();
    }
}
