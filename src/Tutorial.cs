using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{
    public GuideText rightGuide;
    public GuideText leftGuide;
    public GameObject door;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Called by the servant interaction to set the next guide texts and unlock the door.
    /// </summary>
    public void ChangeTexts()
    {
        // Stored as keys; GuideText localizes nextText when it swaps.
        rightGuide.nextText = "tutorial_bureau_2";
        leftGuide.nextText = "tutorial_bureau_3";
        
        door.SetActive(true);
    }
}
