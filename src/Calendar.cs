using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Day select: cells are numbered from 1 and cell k stands for day k - 1, so selectedIndex - 1 is
/// the save to load. cells[k - 1] is cell k; seven cells make a week row.
/// </summary>
public class Calendar : MonoBehaviour
{
    public Text[] cells;
    public int selectedIndex;
    public Color selectedColor = Color.white;
    public Color enabledColor = Color.gray;
    public Color disabledColor = new Color(0.2f, 0.2f, 0.2f);

    private int maxDay;

    /// <summary>
    /// Enables the days 1..maxDay and selects the last.
    /// </summary>
    public void Show(int maxDay)
    {
        this.maxDay = maxDay;
        selectedIndex = maxDay + 1;
        SetUI();
    }

    /// <summary>
    /// Moves the selection by step; a move that leaves the enabled days is ignored.
    /// </summary>
    public void IndexIncrement(int step)
    {
        int next = selectedIndex + step;
        if (next - 1 < 1 || next - 1 > maxDay)
            return;
        selectedIndex = next;
        SetUI();
    }

    private void SetUI()
    {
        for (int k = 1; k <= cells.Length; k++)
        {
            int day = k - 1;
            cells[k - 1].text = day.ToString();
            if (k == selectedIndex)
                cells[k - 1].color = selectedColor;
            else if (day >= 1 && day <= maxDay)
                cells[k - 1].color = enabledColor;
            else
                cells[k - 1].color = disabledColor;
        }
    }
}
