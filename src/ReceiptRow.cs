using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the receipt list.
/// </summary>
public class ReceiptRow : MonoBehaviour
{
    public Text typeText, contentText, moneyText;
    public LayoutElement layoutElement;

    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any layoutElement set in the inspector with this object's own component.
        layoutElement = GetComponent<LayoutElement>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
