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
        // Stored already localized, and GuideText localizes nextText again when it swaps.
        rightGuide.nextText = "tutorial_bureau_2".Localized();
        leftGuide.nextText = "tutorial_bureau_3".Localized();
        
        door.SetActive(true);
    }
}
