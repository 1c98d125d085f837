/*
 * Builds the end-of-day receipt list from the receipt manager's entries grouped by type. It then
 * appends a transportation row, a block of family costs from day 22 on, the total income and the
 * money left, with blank rows between the groups. Building the list consumes state: the transport
 * cost is reset to zero, the family costs are subtracted from the stored money, and the receipt
 * groups are cleared. A second build would therefore show no receipts, a zero transport cost, and
 * another family charge. nextPressed advances the day and picks the next scene, and the two scroll
 * buttons move the list inside its parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReceiptScene : MonoBehaviour
{
    public GameObject listObject;
    public GameObject rowPrefab;
    public Text dayText;
    // Use this for initialization
    void Start()
    {
        Singleton<GameManager>.instantiateSingleton();
        Singleton<GameManager>.instance.state = GameManager.State.IsInReceipt;

        // The null check lets this scene open when no main UI instance exists.
        if (GameMainUI.instance != null) GameMainUI.instance.gameObject.SetActive(false);

        int total = 0;

        // total sums every receipt's money, gains and costs alike, as they are listed.
        foreach(KeyValuePair<string, List<SingleReceipt>> item in Singleton<ReceiptManager>.instance.typeDic)
        {
            // Only the first row of each type shows the type name, so the type column reads like a
            // heading.
            bool isFirst = true;
            foreach (SingleReceipt receipt in item.Value)
            {
                var obj = Instantiate(rowPrefab);
                obj.transform.SetParent(listObject.transform);
                // SetParent keeps the world transform, which can change local scale under a scaled
                // canvas, so the scale is reset to one.
                obj.transform.localScale = Vector3.one;
                var row = obj.GetComponent<ReceiptRow>();
                
                if (isFirst)
                {
                    isFirst = false;
                    row.typeText.text = item.Key.Localized();
                }

                row.contentText.text = receipt.name.Localized();
                row.moneyText.text = receipt.money.ToString();

                total += receipt.money;

                if (receipt.money < 0)
                {
                    row.moneyText.color = Color.red;
                }
            }

            // A blank row separates each type group from the next.
            var empty = Instantiate(rowPrefab);
            empty.transform.SetParent(listObject.transform);
            empty.transform.localScale = Vector3.one;
        }

        var transport = Instantiate(rowPrefab);
        transport.transform.SetParent(listObject.transform);
        transport.transform.localScale = Vector3.one;
        var transportRow = transport.GetComponent<ReceiptRow>();

        transportRow.typeText.text = "receipt_transportation".Localized();
        // Transportation is a cost, so it is shown negated and turns red only when it is positive.
        transportRow.moneyText.text = (-Singleton<MapManager>.instance.transportMoney).ToString();
        if (Singleton<MapManager>.instance.transportMoney > 0)
        {
            transportRow.moneyText.color = Color.red;
        }

        total -= Singleton<MapManager>.instance.transportMoney;
        // Reset so the next day's receipt starts with no transport cost.
        Singleton<MapManager>.instance.transportMoney = 0;

        var emptyAfterTransport = Instantiate(rowPrefab);
        emptyAfterTransport.transform.SetParent(listObject.transform);
        emptyAfterTransport.transform.localScale = Vector3.one;

        if (Singleton<StatusManager>.instance.day >= 22)
        {
            // Integer division truncates, and the multiplier never goes below 5. For example,
            // money 320 gives 300/50=6, so the costs are 120, 60 and 120 (300 in all). Money 100
            // gives 80/50=1, raised to 5, so the costs are 100, 50 and 100.
            int multiplier = (Singleton<StatusManager>.instance.money - 20) / 50;
            if (multiplier < 5) multiplier = 5;
            
            int eating = multiplier * 20;
            int edu = multiplier * 10;
            int sav = multiplier * 20;

            var eatObj = Instantiate(rowPrefab);
            eatObj.transform.SetParent(listObject.transform);
            eatObj.transform.localScale = Vector3.one;
            var eatRow = eatObj.GetComponent<ReceiptRow>();

            eatRow.typeText.text = "receipt_type_family".Localized();
            eatRow.contentText.text = "receipt_family_eating".Localized();
            eatRow.moneyText.text = "-" + eating.ToString();

            eatRow.contentText.color = Color.yellow;
            eatRow.typeText.color = Color.yellow;
            eatRow.moneyText.color = Color.yellow;

            total -= eating;

            var langObj = Instantiate(rowPrefab);
            langObj.transform.SetParent(listObject.transform);
            langObj.transform.localScale = Vector3.one;
            var langRow = langObj.GetComponent<ReceiptRow>();

            // Only the eating row sets typeText, so the family block shows its type name once,
            // like the receipt groups.
            langRow.contentText.text = "receipt_study_language".Localized();
            langRow.moneyText.text = "-" + edu.ToString();

            langRow.contentText.color = Color.yellow;
            langRow.typeText.color = Color.yellow;
            langRow.moneyText.color = Color.yellow;

            total -= edu;

            var savObj = Instantiate(rowPrefab);
            savObj.transform.SetParent(listObject.transform);
            savObj.transform.localScale = Vector3.one;
            var savRow = savObj.GetComponent<ReceiptRow>();

            savRow.contentText.text = "receipt_house_money".Localized();
            savRow.moneyText.text = "-" + sav.ToString();

            savRow.contentText.color = Color.yellow;
            savRow.typeText.color = Color.yellow;
            savRow.moneyText.color = Color.yellow;

            total -= sav;

            // The family costs are taken from the stored money here, so moneyLast below already
            // reflects them.
            Singleton<StatusManager>.instance.money -= eating + edu + sav;

            var emptyAfterFamily = Instantiate(rowPrefab);
            emptyAfterFamily.transform.SetParent(listObject.transform);
            emptyAfterFamily.transform.localScale = Vector3.one;
        }

        int moneyLast = Singleton<StatusManager>.instance.money;

        var totalObj = Instantiate(rowPrefab);
        totalObj.transform.SetParent(listObject.transform);
        totalObj.transform.localScale = Vector3.one;
        var totalRow = totalObj.GetComponent<ReceiptRow>();

        totalRow.typeText.text = "receipt_total_income".Localized();
        totalRow.moneyText.text = total.ToString();
        if (total < 0)
        {
            totalRow.moneyText.color = Color.red;
        }

        var emptyAfterTotal = Instantiate(rowPrefab);
        emptyAfterTotal.transform.SetParent(listObject.transform);
        emptyAfterTotal.transform.localScale = Vector3.one;

        var moneyLeftObj = Instantiate(rowPrefab);
        moneyLeftObj.transform.SetParent(listObject.transform);
        moneyLeftObj.transform.localScale = Vector3.one;
        var moneyLeftRow = moneyLeftObj.GetComponent<ReceiptRow>();

        moneyLeftRow.typeText.text = "receipt_money_left".Localized();
        moneyLeftRow.moneyText.text = moneyLast.ToString();
        if (moneyLast < 0)
        {
            moneyLeftRow.moneyText.color = Color.red;
        }

        dayText.text = "Day " + Singleton<StatusManager>.instance.day.ToString();

        // Cleared after rendering, so the next day collects a fresh set of receipts.
        Singleton<ReceiptManager>.instance.typeDic.Clear();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Advances the day first, so day is the new day number. Progress is saved under that number
    /// unless the moneyPassFail status is set. On day 22 the flag chooses between mail and the
    /// sub-ending, day 23 and later return to the dorm bed, and earlier days show mail.
    /// </summary>
    public void nextPressed()
    {
        Singleton<StatusManager>.instance.SetNewDay();
        int day = Singleton<StatusManager>.instance.day;
        var isMoneyNotEnough = Singleton<StatusManager>.instance.statusDic["moneyPassFail"].boolValue;

        if (!isMoneyNotEnough)
        {
            Singleton<GameManager>.instance.SaveData(day.ToString());
        }
        
        if (day == 22)
        {
            if (isMoneyNotEnough)
                Singleton<GameManager>.instance.LoadScene("show_mail", 0.5f);
            else
                Singleton<GameManager>.instance.LoadScene("subEnding", 0.5f);
        }
        else if (day >= 23)
            Singleton<GameManager>.instance.LoadMap("dorm_room", "bed");
        else
            Singleton<GameManager>.instance.LoadScene("show_mail", 0.5f);
    }

    public void upButtonPressed()
    {
        RectTransform rect = listObject.GetComponent<RectTransform>();
        var position = rect.anchoredPosition;

        // Steps up by 10 while y is above -5. From y=0 one press gives -10, and further presses
        // stop.
        if (position.y - 5 > -10)
            rect.anchoredPosition = new Vector2(position.x, position.y - 10);
    }

    public void downButtonPressed()
    {
        RectTransform rect = listObject.GetComponent<RectTransform>();
        var position = rect.anchoredPosition;
        float displayHeight = listObject.transform.parent.GetComponent<RectTransform>().rect.height;

        // Steps down by 10 while y is below the overflow height plus 5. For example, with 300 of
        // content in a 200-high view, the list moves while y < 105, so it reaches at most 110.
        if (position.y + 5 < rect.rect.height - displayHeight + 10)
            rect.anchoredPosition = new Vector2(position.x, position.y + 10);
    }
}
