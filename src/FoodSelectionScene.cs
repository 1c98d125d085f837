/*
 * Runs a food menu whose rows read the parallel arrays foodList, hungerList, moneyList and
 * mentalList by row index. Start fills each row, highlights the first row and shows a grey exit
 * entry below them. curFood ranges from 0 to selectionRows.Length, and the value equal to Length
 * stands for the exit entry, which is drawn in red. selectPressed leaves for map selection,
 * refuses with a message, or buys the food and updates status, receipts and achievements. After a
 * purchase, didSelect is set for 0.8 s, and a select press during that time only clears the flag
 * instead of buying again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoodSelectionScene : MonoBehaviour
{
    public FoodSelectionRow[] selectionRows;

    public string[] foodList;
    public int[] hungerList;
    public int[] moneyList;
    public int[] mentalList;
    public int curFood;
    public Text messageText;
    public Text exitText;

    public Color greyColor;

    public bool isHalal;

    bool didSelect = false;

    // Start is called before the first frame update
    void Start()
    {
        didSelect = false;
        Singleton<GameManager>.instantiateSingleton();
        Singleton<GameManager>.instance.state = GameManager.State.IsInFoodSelection;

        // The first dialogue mask is made invisible here and set back to full alpha when the exit
        // entry is chosen.
        GameMainUI.instance.dialogueUI.maskImgs[0].GetComponent<CanvasRenderer>().SetAlpha(0f);

        curFood = 0;
        // Each of the four arrays needs at least as many entries as selectionRows, or the indexing
        // throws.
        for(int i=0; i<selectionRows.Length; i++)
        {

            selectionRows[i].foodText.text = foodList[i].Localized();
            selectionRows[i].hungerText.text = "hunger".Localized() + " " + hungerList[i] + " " + "recover".Localized();
            selectionRows[i].moneyText.text = moneyList[i] + " " + "siri".Localized();
            selectionRows[i].greyColor = greyColor;
            selectionRows[i].SetSelection(false);
        }
        selectionRows[curFood].SetSelection(true);
        messageText.color = Color.clear;
        exitText.text = "food_exit".Localized();
        exitText.color = greyColor;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void arrowPressed(KeyCode key)
    {
        // Any arrow press cancels the pending reset and clears didSelect, so the next select buys
        // again.
        CancelInvoke("ResetDidSelect");
        didSelect = false;
        int dy = 0;

        if (key == KeyCode.UpArrow)
        {
            dy = -1;
        }

        else if (key == KeyCode.DownArrow)
        {
            dy = 1;
        }

        if (dy == 0)
        {
            return;
        }

        int newRow = curFood + dy;

        // newRow may equal Length, which selects exit: with 3 rows, 2 + down gives 3 (exit), and 3
        // + down gives 4, which is rejected.
        if (newRow < 0 || newRow > selectionRows.Length)
        {
            return;
        }

        messageText.color = Color.clear;

        // Index Length has no row, so leaving the exit entry only needs the exit text greyed.
        if(curFood != selectionRows.Length)
            selectionRows[curFood].SetSelection(false);
        exitText.color = greyColor;

        if (newRow < selectionRows.Length)
            selectionRows[newRow].SetSelection(true);
        else
            exitText.color = Color.red;
        curFood = newRow;
    }

    public void selectPressed()
    {
        // Swallows one select press during the 0.8 s after a purchase, so a quick second press
        // does not buy twice.
        if (didSelect)
        {
            CancelInvoke("ResetDidSelect");
            didSelect = false;
            return;
        }
        if (curFood == selectionRows.Length) // exit
        {
            Singleton<GameManager>.instance.LoadScene("map_selection", 0.5f);
            GameMainUI.instance.dialogueUI.maskImgs[0].GetComponent<CanvasRenderer>().SetAlpha(1f);
        }

        else if (Singleton<StatusManager>.instance.money < moneyList[curFood]) // No money
        {
            messageText.color = Color.white;
            messageText.text = "food_no_money".Localized();

        }
        else if (Singleton<StatusManager>.instance.hunger == 100)
        {
            messageText.color = Color.white;
            messageText.text = "food_i_am_full".Localized();
        }
        else // eat!
        {
            // Values are added and subtracted here without any clamping in this method.
            Singleton<StatusManager>.instance.money -= moneyList[curFood];
            Singleton<StatusManager>.instance.hunger += hungerList[curFood];
            Singleton<StatusManager>.instance.mental += mentalList[curFood];
            messageText.color = Color.white;

            Singleton<ReceiptManager>.instance.AddReceipt("receipt_type_food",foodList[curFood], -moneyList[curFood]);

            if (isHalal)
            {
                Singleton<AchievementManager>.instance.achEatHalalFood = true;
            }


            // The message follows the sign of the mental change: positive, zero or negative.
            if (mentalList[curFood] > 0)
            {
                messageText.text = "food_good_food".Localized();
            }

            else if(mentalList[curFood] == 0)
            {
                messageText.text = "food_ate_food".Localized();
            }

            else
            {
                messageText.text = "food_bad_food".Localized();
            }
            didSelect = true;
            // Invoke finds the method by this string, so renaming ResetDidSelect breaks the timer.
            Invoke("ResetDidSelect", 0.8f);
        }
    }

    public void ResetDidSelect()
    {
        didSelect = false;
    }
}
