/*
 * Builds each scene and prefab in code and registers it with Host under the name or resource path
 * the game uses; Register must run before Host starts a scene or loads a prefab. Scene builders
 * create objects in the current scene, while prefab builders return a root object. Shared helpers
 * create objects and fill the fields that the game components read, and they set the names and
 * tags that Program's Screen and Busy search for. The static test fields are filled by
 * Program.Boot and copied into TestingScene only when the "testing" scene is built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's scene and prefab files are not part of this repository: each scene and prefab the game
/// loads is laid out here in code, with just the objects, tags, components and field values its
/// scripts read.
/// </summary>
public static class Scenes
{
    /// <summary>Statuses, scene and map that the testing scene (TestingScene) applies.</summary>
    public static List<string> testStatusNames = new List<string>();
    /// <summary>
    /// This list runs parallel to testStatusNames: index i of each belongs to the same status, and
    /// Boot always adds to both together.
    /// </summary>
    public static List<string> testStatusValues = new List<string>();
    /// <summary>
    /// These defaults match the values Boot restores on each call.
    /// </summary>
    public static string testScene = "";
    public static string testMap = "dorm_room";
    public static string testDoor = "bed";

    public static void Register()
    {
        // These paths are what Resources.Load receives. The GameMainUI builder loads DeltaText,
        // and the Receipt scene loads ReceiptRow, by these same paths.
        Host.RegisterPrefab("Prefabs/UI/GameMainUI", GameMainUIPrefab);
        Host.RegisterPrefab("Prefabs/UI/BlackOverlay", BlackOverlayPrefab);
        Host.RegisterPrefab("Prefabs/UI/DeltaText", DeltaTextPrefab);
        Host.RegisterPrefab("Prefabs/UI/ReceiptRow", ReceiptRowPrefab);

        Host.RegisterScene("start_menu", StartMenu);
        Host.RegisterScene("intro", Intro);
        Host.RegisterScene("start_scene_1", StartScene);
        Host.RegisterScene("bureau", Bureau);
        // Each tuple gives the object's name, its dialogue name and its x position; dorm_room is
        // the only street with two people.
        Host.RegisterScene("dorm_room", () => Street(("bed", "Dialogue_bed", 3f), ("computer", "Dialogue_computer", -2f)));
        Host.RegisterScene("classroom", () => Street(("Teacher", "Dialogue_classroom", 3f)));
        Host.RegisterScene("factory", () => Street(("Boss", "Dialogue_factory", 3f)));
        Host.RegisterScene("cafe", () => Street(("Barista", "Dialogue_cafe", 3f)));
        Host.RegisterScene("gas_station", () => Street(("Manager", "Dialogue_gas_station", 3f)));
        Host.RegisterScene("back_street", () => Street(("Dealer", "Dialogue_back_street", 3f)));
        Host.RegisterScene("restaurant", () => Street(("Waiter", "Dialogue_restaurant", 3f)));
        Host.RegisterScene("mosque", () => Street(("Imam", "Dialogue_mosque", 3f)));
        Host.RegisterScene("tent", () => Street(("Volunteer", "Dialogue_tent", 3f)));
        Host.RegisterScene("park", Park);
        Host.RegisterScene("map_selection", MapSelection);
        Host.RegisterScene("food_selection", () => Food(false));
        Host.RegisterScene("food_halal", () => Food(true));
        Host.RegisterScene("receipt", Receipt);
        Host.RegisterScene("show_mail", ShowMail);
        Host.RegisterScene("subEnding", SubEndingScene);
        Host.RegisterScene("ending_final", EndingFinal);
        Host.RegisterScene("Ending_Credit", EndingCredit);
        Host.RegisterScene("slide_show", SlideShowScene);
        Host.RegisterScene("testing", Testing);
        // This scene gets a camera without CameraManager, plus one object carrying TestScript.
        Host.RegisterScene("dialogue_check", () => { Camera(false); Obj("TestScript").AddComponent<TestScript>(); });
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the x and y below are relative to the parent; root
        // objects are placed at world x and y.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "", float height = 30)
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        // Every label is 400 wide. Its height comes from the argument, for example 200 for the
        // intro story text.
        label.rectTransform.sizeDelta = new Vector2(400, height);
        return label;
    }

    static Image Img(string name, Transform parent, string sprite = null, Color? color = null)
    {
        var image = Obj(name, parent).AddComponent<Image>();
        // The sprite is a 1-by-1 sprite named after the string given, so names like "<" and ">"
        // show up as picture names in the screen output.
        if (sprite != null) image.sprite = Host.MakeSprite(sprite, 1, 1);
        image.color = color ?? Color.white;
        return image;
    }

    static void Camera(bool withManager)
    {
        var go = Obj("Main Camera", null, 0, 0);
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        // Only Walkway asks for a CameraManager, so only scenes where the player walks get one.
        if (withManager) go.AddComponent<CameraManager>();
    }

    static T Person<T>(string name, string dialogue, float x) where T : Npc
    {
        var go = Obj(name, null, x, 0);
        var renderer = go.AddComponent<SpriteRenderer>();
        // The sprite is named after the object and is 1 wide by 2 tall. The trigger collider below
        // is 1.5 by 2, wider than the sprite.
        renderer.sprite = Host.MakeSprite(name, 1, 2);
        var collider = go.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(1.5f, 2);
        var npc = go.AddComponent<T>();
        npc.dialogueName = dialogue;
        npc.spriteRenderer = renderer;
        npc.talkingBalloon = Obj("TalkingMark", go.transform, 0, 1.5f);
        // Only non-player people get a NewMark, placed above the talking mark and hidden at first.
        // Screen checks it for null before reading it.
        if (typeof(T) != typeof(Player))
        {
            npc.newMark = Obj("NewMark", go.transform, 0, 2f);
            npc.newMark.SetActive(false);
        }
        return npc;
    }

    /// <summary>A street where the player walks: camera, player, the door to the map, the people.</summary>
    static void Street(params (string name, string dialogue, float x)[] people)
    {
        Walkway(people);
        // The door is added after Walkway at x -6. Bureau finds it by the name door_map.
        Person<Npc>("door_map", "Dialogue_door", -6);
    }

    static void Walkway((string name, string dialogue, float x)[] people)
    {
        Camera(true);
        var player = Person<Player>("Player", "", 0);
        player.gameObject.tag = "Player";
        player.GetComponent<BoxCollider2D>().size = new Vector2(1, 2);
        // Unlike the trigger colliders of the people, the player's collider is narrowed to 1 by 2
        // and made solid.
        player.GetComponent<BoxCollider2D>().isTrigger = false;
        foreach (var p in people) Person<Npc>(p.name, p.dialogue, p.x);
    }

    static Calendar CalendarUI(Transform parent)
    {
        var calendar = Obj("Calendar", parent).AddComponent<Calendar>();
        var cells = new List<Text>();
        for (int week = 0; week < 4; week++)
        {
            var row = Obj("Week " + (week + 1), calendar.transform);
            // There are 4 weeks of 7 cells, in order. Week 2, day 3 (week 1, d 2) is "Cell 10" at
            // index 9.
            for (int d = 0; d < 7; d++) cells.Add(Label("Cell " + (week * 7 + d + 1), row.transform));
        }
        calendar.cells = cells.ToArray();
        // The calendar starts hidden in both the Esc menu and the start menu.
        calendar.gameObject.SetActive(false);
        return calendar;
    }

    // ---- prefabs ----

    static GameObject GameMainUIPrefab()
    {
        var root = Obj("GameMainUI");
        root.tag = "GameMainUI";
        var main = root.AddComponent<GameMainUI>();

        var status = Obj("Status", root.transform).AddComponent<StatusUI>();
        status.mentalSliderFill = Img("MentalBar", status.transform);
        status.hungerSliderFill = Img("HungerBar", status.transform);
        status.dayText = Label("Day", status.transform);
        status.timeText = Label("Time", status.transform);
        status.moneyText = Label("Money", status.transform);
        status.mentalText = Label("Mental", status.transform);
        status.hungerText = Label("Hunger", status.transform);
        status.moneyDeltaGO = Obj("Money change", status.transform);
        status.mentalDeltaGO = Obj("Mental change", status.transform);
        status.hungerDeltaGO = Obj("Hunger change", status.transform);
        // This load needs the DeltaText prefab registered, which Register does.
        status.deltaTextPrefab = Resources.Load<GameObject>("Prefabs/UI/DeltaText").GetComponent<DeltaTextUI>();
        status.mentalTextColor = new Color(0.4f, 0.7f, 1f);
        status.hungerTextColor = new Color(1f, 0.6f, 0.2f);
        main.statusUI = status;

        var dday = Obj("D-day", root.transform).AddComponent<DdayUI>();
        dday.text = Label("D-day text", dday.transform);
        main.ddayUI = dday;

        var dialogue = Obj("Dialogue", root.transform).AddComponent<DialogueUI>();
        // The dialogue UI gets three line labels, two choice arrows and one mask. npcs and
        // npcColors are parallel arrays with the player as their only entry.
        dialogue.texts = new[] { Label("Line", dialogue.transform), Label("Line", dialogue.transform), Label("Line", dialogue.transform) };
        dialogue.selectionImgs = new[] { Img("ChoiceLeft", dialogue.transform, "<"), Img("ChoiceRight", dialogue.transform, ">") };
        dialogue.maskImgs = new[] { Img("Mask", dialogue.transform) };
        dialogue.npcs = new[] { "Player" };
        dialogue.npcColors = new[] { new Color(1f, 1f, 0.8f) };
        dialogue.startY = -60;
        main.dialogueUI = dialogue;

        var mail = Obj("Mail", root.transform).AddComponent<MailUI>();
        // The black mail background is named MailBackground, so Screen reports "(black screen)"
        // while it is fully opaque.
        mail.black = Obj("MailBackground", mail.transform).AddComponent<RawImage>();
        mail.black.color = Color.black;
        mail.monitor = Img("Monitor", mail.transform, "monitor");
        mail.dayText = Label("Mail day", mail.transform);
        // The viewer is 40 high while FitText grows the mail text by 20 per line. The text can
        // therefore outgrow it, and Screen prints its scroll position.
        var viewer = Obj("Mail viewer", mail.transform);
        ((RectTransform)viewer.transform).sizeDelta = new Vector2(400, 40);
        mail.contentText = Label("Mail text", viewer.transform);
        mail.contentText.gameObject.AddComponent<FitText>();
        mail.scrollBar = Img("Mail scroll bar", mail.transform, "scroll bar").gameObject;
        main.mailUI = mail;

        var picture = Obj("Picture", root.transform);
        picture.AddComponent<Image>();
        main.pictureUI = picture.AddComponent<PictureUI>();

        var menu = Obj("Menu", root.transform).AddComponent<EscMenu>();
        var items = new List<EscMenuItem>();
        // Each menu item carries a Highlight image, and Screen shows it as [selected] on the
        // item's line while it is visible.
        foreach (var label in new[] { "Main menu", "Day select", "Quit" })
        {
            var item = Obj("Menu item", menu.transform).AddComponent<EscMenuItem>();
            item.image = Img("Highlight", item.transform);
            item.text = Label(label, item.transform, label);
            items.Add(item);
        }
        menu.itemList = items.ToArray();
        menu.calendar = CalendarUI(menu.transform);
        main.menuUI = menu;
        return root;
    }

    static GameObject BlackOverlayPrefab()
    {
        var root = Obj("BlackOverlay");
        root.tag = "BlackOverlay";
        var overlay = root.AddComponent<BlackOverlay>();
        // The image is named "Black" because Busy and Screen look it up by that name to detect a
        // fade.
        overlay.blackImage = Img("Black", root.transform, null, Color.black);
        overlay.workingImage = Img("Work picture", root.transform);
        return root;
    }

    static GameObject DeltaTextPrefab()
    {
        var root = Obj("Change");
        var delta = root.AddComponent<DeltaTextUI>();
        // The text sits on the root itself, not on a child label.
        delta.text = root.AddComponent<Text>();
        return root;
    }

    static GameObject ReceiptRowPrefab()
    {
        var root = Obj("Receipt row");
        var row = root.AddComponent<ReceiptRow>();
        // Rows are stacked by the receipt list's ListLayout at 20 units each.
        root.AddComponent<LayoutElement>();
        row.typeText = Label("Type", root.transform);
        row.contentText = Label("Item", root.transform);
        row.moneyText = Label("Amount", root.transform);
        return root;
    }

    // ---- scenes ----

    static void StartMenu()
    {
        Camera(false);
        var menu = Obj("Start menu").AddComponent<StartMenuScene>();
        var rows = Obj("Menu", menu.transform);
        menu.selectionTexts = new Text[5];
        for (int i = 0; i < 5; i++) menu.selectionTexts[i] = Label("Row " + i, rows.transform);
        menu.sonImage = Img("Son", menu.transform, "son");
        menu.wifeImage = Img("Wife", menu.transform, "wife");
        // Naming this "Black" makes Busy wait for the start menu's own fade.
        menu.blackOverlay = Obj("Black", menu.transform).AddComponent<RawImage>();
        menu.blackOverlay.color = Color.black;
        menu.calendar = CalendarUI(menu.transform);
        var lang = Obj("Languages", menu.transform).AddComponent<LanguageSelection>();
        // texts and langs are parallel: index 0 is Korean with "kor", index 1 is English with
        // "eng".
        lang.texts = new[] { Label("Korean", lang.transform, "한국어"), Label("English", lang.transform, "English") };
        lang.langs = new[] { "kor", "eng" };
        lang.gameObject.SetActive(false);
        menu.langSelection = lang;
    }

    static void Intro()
    {
        Camera(false);
        var title = Obj("Title");
        title.AddComponent<SpriteRenderer>().sprite = Host.MakeSprite("title", 4, 2);
        var fading = title.AddComponent<TitleFading>();
        fading.contentText1 = Label("Story", null, "", 200);
    }

    static void StartScene()
    {
        // Walkway is used instead of Street, so this scene has no door_map. Its only exit is
        // door_bureau at x 8, beyond the solid blocker at x 6.
        Walkway(new[] { ("Stranger", "Dialogue_start_scene", 3f) });
        var blocker = Obj("Blocker", null, 6, 0);
        blocker.AddComponent<SpriteRenderer>().sprite = Host.MakeSprite("blocker", 1, 2);
        blocker.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
        // The blocker's collider is not a trigger, so it stops the player's solid collider.
        blocker.AddComponent<ColliderForStartScene>().checkId = "startSceneTalked";
        Person<Npc>("door_bureau", "Dialogue_door_start", 8);
    }

    static void Bureau()
    {
        Street(("Clerk", "Dialogue_bureau_clerk", -3f));
        // Find returns the door_map that Street has just built. It is moved to x -7 and hidden,
        // then handed to Tutorial.
        var door = GameObject.Find("door_map");
        door.transform.position = new Vector3(-7, 0, 0);
        door.SetActive(false);
        Person<TutorialServant>("Servant", "Dialogue_bureau_servant", 4);

        var tutorial = Obj("Tutorial").AddComponent<Tutorial>();
        tutorial.door = door;
        tutorial.rightGuide = Guide("Guide right", 3, "tutorial_bureau_0");
        tutorial.leftGuide = Guide("Guide left", -3, "tutorial_bureau_1");
    }

    static GuideText Guide(string name, float x, string firstText)
    {
        var go = Obj(name, null, x, 0);
        var trigger = go.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        // Each guide trigger is 4 by 2 and centred at x +3 or -3, either side of the player's
        // start at 0.
        trigger.size = new Vector2(4, 2);
        var guide = go.AddComponent<GuideText>();
        guide.guideText = Label(name + " text", go.transform);
        guide.firstText = firstText;
        // nextText starts equal to firstText.
        guide.nextText = firstText;
        return guide;
    }

    static void Park()
    {
        Street(("OldMan", "Dialogue_park", 3f));
        Obj("Pigeon", null, 5, 0).AddComponent<SpriteRenderer>().sprite = Host.MakeSprite("pigeon", 0.5f, 0.5f);
    }

    static void MapSelection()
    {
        Camera(false);
        var background = Obj("Background", null, 6.4f, -3.2f);
        // The background at (6.4, -3.2) with size 16 by 9.6 is centred on the grid below. Its
        // columns span x 0 to 12.8 and its rows span y 0 to -6.4.
        background.tag = "Background";
        ((RectTransform)background.transform).sizeDelta = new Vector2(16, 9.6f);
        var scene = Obj("Map").AddComponent<MapSelectScene>();
        scene.gameObject.tag = "MapSelection";
        scene.itemList = new MapItem[15];
        for (int i = 0; i < 15; i++)
        {
            // Fifteen places sit in 5 columns and 3 rows, 3.2 apart. Place 7 is column 2, row 1,
            // so it sits at (6.4, -3.2).
            var item = Obj("Place " + i, null, (i % 5) * 3.2f, -(i / 5) * 3.2f).AddComponent<MapItem>();
            item.iconCanGo = Host.MakeSprite("open", 1, 1);
            item.iconSelected = Host.MakeSprite("selected", 1, 1);
            item.iconClosed = Host.MakeSprite("closed", 1, 1);
            item.iconLocked = Host.MakeSprite("locked", 1, 1);
            item.icon = Obj("Icon", item.transform);
            item.iconRenderer = item.icon.AddComponent<SpriteRenderer>();
            item.newRenderer = Obj("NewMark", item.transform).AddComponent<SpriteRenderer>();
            item.newRenderer.sprite = Host.MakeSprite("new", 1, 1);
            item.titleText = Label("Name", item.transform);
            item.timeText = Label("Cost", item.transform);
            scene.itemList[i] = item;
        }
        scene.messageText = Label("Message", null);
        scene.tipText = Label("Tip", null);
        scene.mapItemSprites = new Sprite[0];
    }

    static void Food(bool halal)
    {
        Camera(false);
        var scene = Obj("Food menu").AddComponent<FoodSelectionScene>();
        scene.gameObject.tag = "FoodSelection";
        scene.selectionRows = new FoodSelectionRow[3];
        for (int i = 0; i < 3; i++)
        {
            var row = Obj("Dish " + (i + 1), scene.transform).AddComponent<FoodSelectionRow>();
            row.foodText = Label("Dish", row.transform);
            row.hungerText = Label("Hunger", row.transform);
            row.moneyText = Label("Price", row.transform);
            scene.selectionRows[i] = row;
        }
        // The dish lists are parallel by index. Halal dish 2, food_feast, gives hunger 50 for
        // price 60 and mental 20. Non-halal dish 0, food_bread, gives 20, 5 and -5.
        scene.foodList = halal ? new[] { "food_rice", "food_stew", "food_feast" } : new[] { "food_bread", "food_burger", "food_kebab" };
        scene.hungerList = new[] { 20, 35, 50 };
        scene.moneyList = halal ? new[] { 15, 30, 60 } : new[] { 5, 12, 20 };
        scene.mentalList = halal ? new[] { 5, 10, 20 } : new[] { -5, 0, 5 };
        scene.messageText = Label("Message", scene.transform);
        scene.exitText = Label("Exit", scene.transform);
        // Color.gray is printed by Screen with the tag " (gray)".
        scene.greyColor = Color.gray;
        scene.isHalal = halal;
    }

    static void Receipt()
    {
        Camera(false);
        var scene = Obj("Receipt").AddComponent<ReceiptScene>();
        scene.gameObject.tag = "ReceiptScene";
        var viewport = Obj("Viewport", scene.transform);
        ((RectTransform)viewport.transform).sizeDelta = new Vector2(400, 100);
        var list = Obj("List", viewport.transform);
        list.AddComponent<ListLayout>();
        scene.listObject = list;
        scene.rowPrefab = Resources.Load<GameObject>("Prefabs/UI/ReceiptRow");
        scene.dayText = Label("Day", scene.transform);
    }

    static void ShowMail()
    {
        Camera(false);
        var scene = Obj("Morning mail").AddComponent<DayStartingText>();
        scene.gameObject.tag = "MailScene";
        scene.dayText = Label("Day", scene.transform);
        var mask = Obj("Mail viewer", scene.transform);
        ((RectTransform)mask.transform).sizeDelta = new Vector2(400, 40);
        scene.contentText = Label("Mail text", mask.transform);
        scene.contentText.gameObject.AddComponent<FitText>();
        scene.scrollBar = Img("Scroll bar", scene.transform, "scroll bar").gameObject;
    }

    static void SubEndingScene()
    {
        Camera(false);
        var ending = Obj("Sub ending").AddComponent<SubEnding>();
        ending.text = Label("Text", ending.transform);
        // Screen lists this source as a sound while it plays.
        ending.typeAudio = ending.gameObject.AddComponent<AudioSource>();
        ending.typeAudio.clip = Resources.Load<AudioClip>("Sounds/Typing");
        ending.endingTexts = new string[0];
    }

    static void EndingFinal()
    {
        Camera(false);
        var go = Obj("Interview");
        // The interview object holds a Text of its own plus a separate Speaker label.
        go.AddComponent<Text>();
        go.AddComponent<InterviewSlide>().userText = Label("Speaker", go.transform);
    }

    static void EndingCredit()
    {
        Camera(false);
        var canvas = Obj("Canvas").AddComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(800, 600);
        var credits = Obj("Credits", canvas.transform);
        var roll = credits.AddComponent<Credits>();
        roll.creditGO = credits;
        // The credit text is as tall as the 600-high canvas that holds it.
        roll.creditText = Label("Credit text", credits.transform, "", 600);
        roll.canvas = canvas;
        roll.animDuration = 8f;
    }

    static void SlideShowScene()
    {
        Camera(false);
        var go = Obj("Slides");
        go.AddComponent<Image>();
        var show = go.AddComponent<SlideShow>();
        // The slide show has three 8-by-6 slides.
        show.imgList = new[] { Host.MakeSprite("slide 1", 8, 6), Host.MakeSprite("slide 2", 8, 6), Host.MakeSprite("slide 3", 8, 6) };
    }

    static void Testing()
    {
        Camera(false);
        var scene = Obj("Testing").AddComponent<TestingScene>();
        // The arrays are copied when the scene is built, so the lists must be filled first; Boot
        // does this before Host.Start.
        scene.statusName = testStatusNames.ToArray();
        scene.statusValue = testStatusValues.ToArray();
        scene.sceneId = testScene;
        scene.mapId = testMap;
        scene.door = testDoor;
    }
}
