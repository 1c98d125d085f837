/*
 * Shows one destination on the map screen. MapSelectScene sets time, money, state, selected and
 * isFirstVisit, and SetUI turns those fields into text, colours, the icon sprite and the "new"
 * badge. SetUI must be called again after any of them change. Update spins the icon while the item
 * is selected and resets its rotation otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviour
{
    public enum MapItemState
    {
        CanGo,
        Closed,
        Locked,
        NoMoney
    }

    public Sprite iconCanGo;
    public Sprite iconSelected;
    public Sprite iconClosed;
    public Sprite iconLocked;
    public GameObject icon;
    public SpriteRenderer iconRenderer;
    public SpriteRenderer newRenderer;
    /// <summary>
    /// darkGrey is the dim colour used for closed and locked entries.
    /// </summary>
    Color darkGrey = new Color(0.34f, 0.34f, 0.34f);

    public Text titleText;
    public Text timeText;
    public MapItemState state;

    public bool selected;
    public bool isFirstVisit;

    public string mapName;
    public int time;
    public int money;
    public int hunger;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (selected)
        {
            // Spins 50 degrees per second around z, framerate-independent through deltaTime.
            icon.GetComponent<Transform>().Rotate(new Vector3(0,0, Time.deltaTime * 50));
        }


        else
        {
            icon.GetComponent<Transform>().localEulerAngles = new Vector3();
        }
    }

    public void SetUI()
    {
        titleText.text = mapName;
        // With time 30 and money 12 this reads 30, the localized minute word, " / ", 12 and the
        // localized currency word.
        timeText.text = time.ToString() + " " + "min".Localized() + " / " + money.ToString() + " " + "siri".Localized();

        switch (state)
        {
            case MapItemState.CanGo:
                iconRenderer.sprite = iconCanGo;
                iconRenderer.color = Color.white;
                titleText.color = Color.white;
                timeText.color = Color.white;
                break;

            case MapItemState.Closed:
                iconRenderer.sprite = iconCanGo;
                iconRenderer.color = darkGrey;
                titleText.color = darkGrey;
                timeText.color = darkGrey;
                break;

            case MapItemState.Locked:
                // Locked uses the unlocalized literal "Locked" and clears the time line, so cost
                // is not shown.
                titleText.text = "Locked";
                iconRenderer.sprite = iconLocked;
                iconRenderer.color = Color.white;
                timeText.text = string.Empty;
                titleText.color = darkGrey;
                timeText.color = darkGrey;
                break;

            // NoMoney leaves the icon and title normal and marks only the cost line red.
            case MapItemState.NoMoney:
                iconRenderer.sprite = iconCanGo;
                iconRenderer.color = Color.white;
                titleText.color = Color.white;
                timeText.color = Color.red;

                break;
        }


        // Applied after the switch, so a selected item always shows the white selected icon even
        // when its texts are grey.
        if (selected)
        {
            iconRenderer.sprite = iconSelected;
            iconRenderer.color = Color.white;
        }

        // The "new" badge is suppressed on locked items even if they were never visited.
        if (isFirstVisit && state != MapItemState.Locked)
        {
            newRenderer.enabled = true;
        }

        else
        {

            newRenderer.enabled = false;
        }
    }

}
