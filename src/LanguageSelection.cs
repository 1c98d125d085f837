/*
 * Highlights one entry of a vertical language list and stores the chosen code under the "language"
 * PlayerPrefs key, writing "eng" when the key is missing. The texts and langs arrays are matched
 * by index, and the localization helper is told to reload after a choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : MonoBehaviour
{
    public Text[] texts;
    public string[] langs;

    private int selectedIndex;

    // Use this for initialization
    void Start()
    {
        GetFromPref();
        SetUI();
    }

    public void ShowUI()
    {
        GetFromPref();
        SetUI();
    }

    private void SetUI()
    {
        for (int i = 0; i < texts.Length; i++)
        {
            if (i == selectedIndex)
                texts[i].color = Color.white;
            else
                texts[i].color = Color.gray;
        }
    }

    public void ArrowPressed(int diff)
    {
        selectedIndex += diff;
        // Clamps the index to 0..langs.Length-1; for example, index 0 with diff -1 stays 0.
        selectedIndex = Mathf.Min(Mathf.Max(selectedIndex, 0), langs.Length - 1);
        SetUI();
    }

    public void SelectPressed()
    {
        PlayerPrefs.SetString("language", langs[selectedIndex]);
        LocalizationHelper.instance.UpdateLang();
    }

    private void GetFromPref()
    {
        if (!PlayerPrefs.HasKey("language"))
        {
            PlayerPrefs.SetString("language", "eng");
        }

        var pref = PlayerPrefs.GetString("language");
        // If the stored code is not in langs, selectedIndex keeps its previous value.
        for (int i = 0; i < langs.Length; i+= 1)
        {
            if (langs[i] == pref)
                selectedIndex = i;
        }
    }
}
