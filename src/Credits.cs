/*
 * Scrolls the end credits up the screen over a set time, then tears down the game managers and
 * returns to the start menu. Start fills in the credit text, works out a per-second speed from the
 * canvas height and animDuration, puts GameManager into its transition state and hides the main
 * game UI. Update then moves the credit block up every frame until it passes the top of the
 * canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credits : MonoBehaviour {

    public GameObject creditGO;
    public Text creditText;
    public Canvas canvas;
    /// <summary>
    /// Seconds the credit block takes to rise by one full canvas height.
    /// </summary>
    public float animDuration;

    private float speed;
    private RectTransform rectForCredit;
    // Use this for initialization
    void Start()
    {
        // Section headings are wrapped in rich-text color tags so they show in white, and blank
        // lines separate the sections; the tags only render as color when the Text component has
        // rich text enabled.
        string listForCredit = "<color=#ffffff>Programmer</color>" + "\n" +
            "Alex Park" + "\n" +
            "Sam Rowe" + "\n" + "\n" +
            "<color=#ffffff>Artist</color>" + "\n" +
            "Jordan Vale" + "\n" + "\n" +
            "<color=#ffffff>Scenario Writing</color>" + "\n" +
            "Robin Hale" +"\n" +
        "Casey Lin" + "\n" +
            "Morgan Ash" + "\n" + "\n" +
            "<color=#ffffff>Special Thanks</color>" + "\n" +
            "Taylor Reed as our team's mentor" + "\n" +
            "Jamie Stone as english editor" + "\n" + "\n" +
            "<color=#ffffff>Music Licenses</color>" + "\n" +
            "Music Courtesy of" + "\n" +
        "Sideways_Samba - Audionautix" + "\n" +
        "Chasin'it - Audionautix" + "\n" +
        "Acoustic Blues - Audionautix" + "\n" +
        "Instrumental jazz rhythm and solo guitars " + "\n" +
        "- PatQuill" + "\n" +
        "Chill guitar with drum loop - Drew Marsh" + "\n" +
        "Old Bossa - Twin Musicom";

        creditText.text = listForCredit;
        // Cached so Update can shift the block through its anchored position every frame without
        // looking it up again.
        rectForCredit = creditGO.GetComponent<RectTransform>();
        // Canvas units per second, so one canvas height takes animDuration seconds; for example a
        // 1080-unit canvas over 20 seconds moves 54 units/s. An animDuration of zero makes the speed
        // infinite.
        speed = canvas.GetComponent<RectTransform>().rect.height / animDuration;

        // The game is marked as in transition while the credits play. The main UI is hidden only
        // if an active object with that tag is found, because FindGameObjectWithTag returns null
        // when there is none.
        Singleton<GameManager>.instance.state = GameManager.State.IsInTransition;
        GameObject gameUI = GameObject.FindGameObjectWithTag("GameMainUI");
        if (gameUI != null)
            gameUI.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 anchoredPosition = rectForCredit.anchoredPosition;


        anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y + (speed * Time.deltaTime));
        rectForCredit.anchoredPosition = anchoredPosition;

        // The credits finish once the block's anchored y is greater than the canvas height, so the
        // total time is (height - startY) / speed. For example, a height of 800 with animDuration
        // 10 gives a speed of 80; starting at y = -400, the run takes 1200 / 80 = 15 seconds.
        if (anchoredPosition.y > canvas.GetComponent<RectTransform>().rect.height)
        {
            SessionPrefs.shouldHideFamily = false;
            GameManager.DestroyManagers();
            SceneManager.LoadScene("start_menu");
        }
    }
}
