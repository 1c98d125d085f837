using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the food menu; the owning scene fills the three texts and sets greyColor before
/// calling SetSelection.
/// </summary>
public class FoodSelectionRow : MonoBehaviour
{
    public Text foodText;
    public Text hungerText;
    public Text moneyText;

    public Color greyColor;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Highlighted rows turn white; others use greyColor.
    /// </summary>
    public void SetSelection(bool selection)
    {
        if (selection)
        {
            foodText.color = Color.white;
            hungerText.color = Color.white;
            moneyText.color = Color.white;
        }

        else
        {
            foodText.color = greyColor;
            hungerText.color = greyColor;
            moneyText.color = greyColor;
        }
    }
}
