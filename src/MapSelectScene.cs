/*
 * Builds the map selection screen. Start copies four unlock flags from status into canVisit, then
 * works out travel time and fare for each of the 15 items from its distance to the current map. It
 * then gives each item a state and selection, draws it, and fits the camera to the background.
 * Arrow keys move the selection along MapManager.dirMat and show a message for the target, checked
 * in this order: locked, closed, walking, first visit, normal. selectPressed refuses locked,
 * closed, low-mental and mosque-day cases in that order. Otherwise it commits time, money, fare
 * total, current map and visit flag, sets achievements and loads the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapSelectScene : MonoBehaviour
{
    public MapItem[] itemList;
    public int curMap;
    public int originalMap;
    public Text messageText;

    public int numOfMap;

    public Sprite[] mapItemSprites;

    public Text tipText;

    // Start is called before the first frame update
    void Start()
    {
        // The loop runs to 15, so itemList, mapList and canVisit each need at least 15 entries.
        numOfMap = 15;
        Singleton<GameManager>.instantiateSingleton();
        Singleton<GameManager>.instance.state = GameManager.State.IsInMapSelection;

        Singleton<AudioManager>.instance.PlayBGM(BGM.Default);

        // These four slots are overwritten from status flags each time the scene starts, so the
        // status flags decide them.
        Singleton<MapManager>.instance.canVisit[9] = Singleton<StatusManager>.instance.statusDic["tentOpen"].boolValue;
        Singleton<MapManager>.instance.canVisit[3] = Singleton<StatusManager>.instance.statusDic["backstreetOpen"].boolValue;
        Singleton<MapManager>.instance.canVisit[6] = Singleton<StatusManager>.instance.statusDic["gasOpen"].boolValue;
        Singleton<MapManager>.instance.canVisit[14] = Singleton<StatusManager>.instance.statusDic["restaurantOpen"].boolValue;

        curMap = Singleton<MapManager>.instance.curMap;
        originalMap = curMap;

        Vector3 playerMapPos = itemList[curMap].transform.position;
        for (int i = 0; i < numOfMap; i++)
        {
            itemList[i].mapName = Singleton<MapManager>.instance.mapName(Singleton<MapManager>.instance.mapList[i]);

            // time, money, hunger calculate
            Vector3 mapPos = itemList[i].transform.position;
            // Manhattan distance divided by 3.2; for dx 4 and dy 2.4, moveTime = 6.4 / 3.2 = 2.
            float moveTime = (Mathf.Abs(mapPos.x - playerMapPos.x) + Mathf.Abs(mapPos.y - playerMapPos.y)) / 3.2f;
            // Minutes are whole multiples of 5: moveTime 2 gives (int)12 * 5 = 60, and money gives
            // (int)30 = 30.
            itemList[i].time = (int)(moveTime * 6) * 5;
            // Any other map costs at least 5 minutes and 1 unit of money; only the current map can
            // stay at 0.
            if (itemList[i].time == 0 && i != originalMap)
            {
                itemList[i].time = 5;
            }
            itemList[i].money = (int)(moveTime * 15);
            if(itemList[i].money == 0 && i != originalMap)
            {
                itemList[i].money = 1;
            }
            itemList[i].hunger = 0;

            MapClass mapClass = Singleton<MapManager>.instance.mapList[i];
            int newTime = Singleton<StatusManager>.instance.time + itemList[i].time;

            if (Singleton<MapManager>.instance.isFirstVisit[mapClass])
            {
                itemList[i].isFirstVisit = true;
            }
            else
            {
                itemList[i].isFirstVisit = false;
            }
             
            // isClosed, isLocked
            if (!Singleton<MapManager>.instance.canVisit[i])
            {
                itemList[i].state = MapItem.MapItemState.Locked;
            }
            else if (newTime >= Singleton<MapManager>.instance.endTime(mapClass))
            {
                itemList[i].state = MapItem.MapItemState.Closed;
            }

            else if (itemList[i].money > Singleton<StatusManager>.instance.money)
            {
                // Unaffordable items become a walk with no fare and double time, for example 60
                // minutes becomes 120. arrowPressed and selectPressed later read this doubled
                // time.
                itemList[i].state = MapItem.MapItemState.NoMoney;
                itemList[i].hunger = itemList[i].time * 0;
                itemList[i].money = 0;
                itemList[i].time *= 2;
            }

            else
            {
                itemList[i].state = MapItem.MapItemState.CanGo;
            }

            if(i == curMap)
            {
                itemList[i].selected = true;
            }

            else
            {
                itemList[i].selected = false;
            }

            // Camera scales
            itemList[i].SetUI();
            var bg = GameObject.FindGameObjectWithTag("Background");
            RectTransform rt = bg.GetComponent<RectTransform>();

            // Fits the camera so the background fills the view width, or so its height takes 67.1%
            // of the view, whichever needs the larger size. For a 10 x 6.71 background at 16:9 the
            // terms are 5 and about 2.81, so the size is 5. The centre is then raised by 2.9% of
            // that size.
            float aspect = Camera.main.aspect;
            float bgHeight = rt.rect.height * rt.lossyScale.y;
            float bgWidth = rt.rect.width * rt.lossyScale.x;

            float height = Mathf.Max(bgHeight / 2 / 0.671f, bgWidth / aspect / 2);
            Camera.main.orthographicSize = height;

            float yCenter = rt.rect.center.y + height * 0.029f;

            Camera.main.transform.position = bg.transform.position.ChangeYZ(yCenter, Camera.main.transform.position.z);


        }

        tipText.text = Singleton<TipManager>.instance.SelectTip();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void arrowPressed(KeyCode key)
    {
        // Direction codes 0 to 3 (up, right, down, left) are the column index into dirMat; -1
        // means the key is ignored.
        int dir = -1;
        if (key == KeyCode.UpArrow)
        {
            dir = 0;
        }

        else if (key == KeyCode.RightArrow)
        {
            dir = 1;
        }

        else if (key == KeyCode.DownArrow)
        {
            dir = 2;
        }

        else if (key == KeyCode.LeftArrow)
        {
            dir = 3;
        }

        if (dir == -1)
        {
            return;
        }

        int newMap = Singleton<MapManager>.instance.dirMat[curMap, dir];

        // -1 in dirMat means there is no neighbour in that direction.
        if (newMap == -1)
        {
            return;
        }


        itemList[newMap].selected = true;
        itemList[newMap].SetUI();
        itemList[curMap].selected = false;
        itemList[curMap].SetUI();
        curMap = newMap;


        MapClass mapClass = Singleton<MapManager>.instance.mapList[curMap];
        int newTime = Singleton<StatusManager>.instance.time + itemList[curMap].time;

        if (!Singleton<MapManager>.instance.canVisit[curMap])
        {
            // backstreetHadOpened separates a back street that was open before and is now shut
            // from one never opened.
            if(mapClass == MapClass.BackStreet && Singleton<StatusManager>.instance.statusDic["backstreetHadOpened"].boolValue)
            {
                messageText.text = "map_backstreet_relocked".Localized();
            }
            else
            {
                messageText.text = "map_locked_description".Localized();                
            }

        }

        else if (newTime >= Singleton<MapManager>.instance.endTime(mapClass))
        {
            messageText.text = Singleton<MapManager>.instance.endVisitStr(mapClass);
        }

        else if (itemList[curMap].state == MapItem.MapItemState.NoMoney)
        {
            // Reached only when the map is open in time but unaffordable, so the player walks.
            messageText.text = "map_have_to_walk".Localized();
        }

        else if (Singleton<MapManager>.instance.isFirstVisit[mapClass])
        {
            messageText.text = Singleton<MapManager>.instance.firstVisitStr(mapClass);
        }

        else
        {
            messageText.text = Singleton<MapManager>.instance.normalVisitStr(mapClass);
        }
    }

    public void selectPressed()
    {
        // Cleared first, so a successful move leaves no stale message and every refusal writes its
        // own.
        messageText.text = string.Empty;
        int newTime = Singleton<StatusManager>.instance.time + itemList[curMap].time;
        MapClass mapClass = Singleton<MapManager>.instance.mapList[curMap];

        if (!Singleton<MapManager>.instance.canVisit[curMap])
        {
            if (mapClass == MapClass.BackStreet && Singleton<StatusManager>.instance.statusDic["backstreetHadOpened"].boolValue)
            {
                messageText.text = "map_backstreet_relocked".Localized();
            }
            else
            {
                messageText.text = "map_cannot_visit_normal_visit".Localized();
            }
        }

        else if (newTime >= Singleton<MapManager>.instance.endTime(mapClass))
        {
            messageText.text = "map_cannot_visit_time".Localized();
        }

        else if (Singleton<StatusManager>.instance.mental <= 20f
            && (mapClass == MapClass.Classroom || mapClass == MapClass.Restaurant || mapClass == MapClass.Factory || mapClass == MapClass.GasStation))
        {
            int i = Random.Range(0, 3);
            messageText.text = ("map_cannot_visit_mental" + i).Localized();
        }

        else if((Singleton<StatusManager>.instance.day == 4 || Singleton<StatusManager>.instance.day == 11 || Singleton<StatusManager>.instance.day == 18)
            && !Singleton<StatusManager>.instance.statusDic["mosquePrayed"].boolValue && mapClass != MapClass.Mosque)
        {
            messageText.text = "map_must_go_mosque".Localized();
        }


        else
        {
            // Commit path: the fare is taken from money and added to transportMoney, and the visit
            // is recorded before LoadMap runs.
            Singleton<StatusManager>.instance.time = newTime;
            Singleton<StatusManager>.instance.money -= itemList[curMap].money;
            Singleton<MapManager>.instance.transportMoney += itemList[curMap].money;
            Singleton<MapManager>.instance.curMap = curMap;

            Singleton<MapManager>.instance.isFirstVisit[mapClass] = false;

            switch (mapClass)
            {
                case MapClass.BackStreet:
                    Singleton<AchievementManager>.instance.achVisitBackAlley = true;
                    // Of these cases, only the back street also changes the music.
                    Singleton<AudioManager>.instance.PlayBGM(BGM.BackStreet);
                    break;
                case MapClass.GasStation:
                    Singleton<AchievementManager>.instance.achVisitGas = true;
                    break;
                case MapClass.Restaurant:
                    Singleton<AchievementManager>.instance.achVisitRestaurant = true;
                    break;
                case MapClass.Tent:
                    Singleton<AchievementManager>.instance.achVisitTent = true;
                    break;
            }


            Singleton<GameManager>.instance.LoadMap(Singleton<MapManager>.instance.mapId(mapClass), Singleton<MapManager>.instance.doorId(mapClass));
        }
    }
}
