/*
 * Plays the game through Program.Boot and Program.Command, one xUnit test per player action, and
 * checks Program.Screen text, Host.SceneName and the managers' singletons. Each test boots with
 * command-line style arguments such as "--map", "--door", "--scene" and Name=value statuses, then
 * sends key, hold and wait commands and asserts on the screen lines. Saves go to GameTest's
 * per-test folder, so a test sees only the saves it wrote itself. The asserted numbers fit a start
 * of 100 siri, 09:00 (540 minutes), 70% mental, 60% hunger and a goal of 1000 siri, since "short"
 * is always 1000 minus the money.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the player does, played through the example's commands.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void StartMenuDimsSaveRowsWithoutSavesAndQuits()
    {
        // A fresh folder has no saves, so Continue and Day select are dim and a press on them does
        // nothing: the scene stays start_menu and the day grid never opens.
        Boot();
        Assert.Contains("Menu: Continue (dim) | New game | Day select (dim) | Language (gray) | Quit (gray)", Program.Screen());
        Do("up", "space");
        Assert.Equal("start_menu", Host.SceneName);
        Assert.DoesNotContain("Week 1", Do("down", "down", "space"));
        // Two rows down from Day select is Quit, which only sets Host.QuitRequested.
        Do("down", "down", "space");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void NewGameDeletesSavesAndStartsDayZeroAtTheBureau()
    {
        // Days 1 and 2 are saved first so the test can see New game delete both the status file
        // and another manager's file; D-22 and 900 short come from day 0 with 100 siri.
        SaveDays(2);
        Boot();
        Assert.Contains("D-day: D-22: 900 siri short", Do("down", "space"));
        Assert.Equal("bureau", Host.SceneName);
        Assert.Equal(0, Status.day);
        Assert.False(File.Exists(SavePath(1)));
        Assert.False(File.Exists(Path.Combine(saves, "Saves", "2_map.xml")));
        NoErrors();
    }

    [Fact]
    public void ContinueLoadsTheNewestSaveAtTheBed()
    {
        // SaveDays gives day n 100*n siri, so the newest save, day 3, must bring back 300.
        SaveDays(3);
        Boot();
        Do("space");
        Assert.Equal("dorm_room", Host.SceneName);
        Assert.Equal(3, Status.day);
        Assert.Equal(300, Status.money);
        Assert.Equal(GameObject.Find("bed").transform.position.x, GameObject.FindGameObjectWithTag("Player").transform.position.x);
        NoErrors();
    }

    [Fact]
    public void DaySelectMovesOverSavedDaysAndLoadsOne()
    {
        // Days 1..9 are saved, so day 10 has no file and is dim, as is day 0 in week 1.
        SaveDays(9);
        Boot();
        Assert.Contains("Week 2: 7 (gray) | 8 (gray) | 9 | 10 (dim)", Do("down", "down", "space"));
        // The cursor stays off dim days: from 9, "right" stays put and "up" lands on 2, the same
        // column in week 1.
        Assert.Contains("Week 1: 0 (dim) | 1 (gray) | 2 | 3 (gray)", Do("right", "up"));
        Assert.DoesNotContain("Week 1", Do("esc"));
        // Space reopens the grid on 9; up, left, left and down end on 8, since the second left
        // cannot reach the dim 0.
        Assert.Contains("Week 2: 7 (gray) | 8 | 9 (gray)", Do("space", "up", "left", "left", "down"));
        Do("space");
        Assert.Equal("dorm_room", Host.SceneName);
        Assert.Equal(8, Status.day);
        // Loading day 8 deletes the later save of day 9, so a loaded day becomes the newest.
        Assert.True(File.Exists(SavePath(8)));
        Assert.False(File.Exists(SavePath(9)));
        NoErrors();
    }

    [Fact]
    public void LanguageChoiceChangesTextsAndLasts()
    {
        Boot();
        // The language row opens a list of languages; picking the Korean one changes the menu
        // texts at once.
        Assert.Contains("Languages: 한국어 (gray) | English", Do("down", "down", "space"));
        Assert.Contains("새 게임", Do("up", "space"));
        // The second Boot keeps the Korean menu because GameTest.Boot sets English only when no
        // language key exists yet.
        Boot();
        Assert.Contains("Menu: 이어하기 (dim) | 새 게임", Program.Screen());
    }

    [Fact]
    public void IntroFadesStoryAndSpaceOpensTheFirstStreet()
    {
        Boot("intro");
        // A press before the story has faded in does not leave the intro; only the prompt shown
        // after 25 seconds accepts space.
        Do("space");
        Assert.Equal("intro", Host.SceneName);
        Assert.Contains("space키를 누르세요", Do("wait 25"));
        Do("space");
        Assert.Equal("start_scene_1", Host.SceneName);
    }

    [Fact]
    public void ArrowsWalkBothStandAndSpaceTalks()
    {
        // "door_map" places the player at x=-6.
        Boot("--map", "factory", "--door", "door_map");
        var player = GameObject.FindGameObjectWithTag("Player").transform;
        Assert.Equal(-6f, player.position.x);
        Do("hold right 1");
        // One second of right arrow moves about 3 units, from -6 to near -3.
        Assert.InRange(player.position.x, -3.1f, -2.9f);
        Do("hold left+right 1");
        // Both arrows held together cancel out, so the player does not move.
        Assert.InRange(player.position.x, -3.1f, -2.9f);
        // Two more seconds reach the factory NPC, and space opens its dialogue.
        Assert.Contains("Need work? Four hours, 80 siri.", Do("hold right 2", "space"));
        Assert.Equal(GameManager.State.IsInDialogue, GameManager.instance.state);
    }

    [Fact]
    public void DialogueChoicesAreMovedAndOnlyAPressPicksOne()
    {
        Boot("--map", "factory", "--door", "door_map", "Money=55");
        Do("hold right 3", "space");
        // Holding space for 3 seconds shows the choices without picking one, so the money stays at
        // 55.
        Assert.Contains("| Work", Do("hold space 3"));
        Assert.Equal(55, Status.money);
        Assert.Contains("| Leave", Do("right"));
        Assert.Contains("| Work", Do("left"));
        // Only a fresh press picks Work: 55 + 80 wage = 135.
        Assert.Contains("Good work. You have 135 siri now.", Do("space", "wait 2"));
        NoErrors();
    }

    [Fact]
    public void WorkCoversTheScreenWithItsPictureAndPaysBesideTheNpc()
    {
        Boot("--map", "factory", "--door", "door_map", "Money=55", "--settle", "0");
        string screen = Do("wait 2.5", "hold right 3", "space", "wait 1", "space", "wait 1", "space", "wait 1", "space", "wait 1");
        Assert.Contains("(black screen)", screen);
        Assert.Contains("[picture: Factory]", screen);
        Assert.Contains("[sound: Factory]", screen);
        Do("wait 3");
        // After the work picture the player stands at x=2, beside the NPC.
        Assert.Equal(2f, GameObject.FindGameObjectWithTag("Player").transform.position.x, 3);
        // Four hours of work: 55 + 80 = 135 siri, mental 70 - 10 = 60, hunger 60 - 20 = 40, and
        // time 540 + 240 = 780.
        Assert.Equal(new[] { 135, 60, 40, 780 }, new[] { Status.money, Status.mental, Status.hunger, Status.time });
        Assert.Equal(80, ReceiptManager.instance.typeDic["receipt_type_work"].Single().money);
        NoErrors();
    }

    [Fact]
    public void MapChargesTimeAndFareAndGoesThere()
    {
        Boot("--scene", "map_selection");
        string screen = Do("right");
        // The classroom costs 30 minutes and 15 siri and is marked new before the first visit.
        Assert.Contains("Place 2: Classroom | 30 min / 15 siri [selected] [new]", screen);
        Assert.Contains("Message: Language lessons for newcomers.", screen);
        Assert.Contains("D-day: D-22: 915 siri short", Do("space"));
        Assert.Equal("classroom", Host.SceneName);
        // Paying the fare: time 540 + 30 = 570, money 100 - 15 = 85 (915 short), curMap 2 and
        // transportMoney 15 for the receipt.
        Assert.Equal(new[] { 570, 85, 2, 15 }, new[] { Status.time, Status.money, MapManager.instance.curMap, MapManager.instance.transportMoney });
        NoErrors();
    }

    [Fact]
    public void FoodIsBoughtOrRefusedAndExitReturnsToTheMap()
    {
        Boot("--scene", "food_selection", "Money=10", "Hunger=50");
        // The first dish is shown selected when the scene opens.
        Assert.Contains("Dish 1: Bread | Hunger 20 recovered | 5 siri", Program.Screen());
        string screen = Do("space");
        Assert.Contains("Food menu: That did not taste like home. | Exit (gray)", screen);
        Assert.Contains("D-day: D-22: 995 siri short", screen);
        // Bread: money 10 - 5 = 5, hunger 50 + 20 = 70, mental 70 - 5 = 65, and a -5 food receipt.
        Assert.Equal(new[] { 5, 70, 65 }, new[] { Status.money, Status.hunger, Status.mental });
        Assert.Equal(-5, ReceiptManager.instance.typeDic["receipt_type_food"].Single().money);
        // Two rows down is a dish dearer than the 5 siri left, so the purchase is refused.
        Assert.Contains("Food menu: You do not have enough money.", Do("down", "down", "space"));
        Assert.Contains("Exit (red)", Do("down"));
        Do("space");
        Assert.Equal("map_selection", Host.SceneName);
        NoErrors();
    }

    [Fact]
    public void ReceiptListsTheDayScrollsAndStartsTheNextDay()
    {
        Boot("--map", "dorm_room", "--door", "bed", "Day=3", "Money=200");
        ReceiptManager.instance.AddReceipt("receipt_type_work", "receipt_factory_wage", 80);
        MapManager.instance.transportMoney = 30;
        // Day 3 at the bed with a work receipt of 80 and a fare of 30 shows a total of 80 - 30 =
        // 50; "Money left" is the current 200, not reduced again.
        string screen = Do("space", "space", "space");
        Assert.Contains("Receipt row(Clone): Work | Factory wage | 80", screen);
        Assert.Contains("Receipt row(Clone): Transport | -30 (red)", screen);
        Assert.Contains("Receipt row(Clone): Total | 50", screen);
        Assert.Contains("Receipt row(Clone): Money left | 200", screen);
        // Down scrolls the receipt list by 10.
        Assert.Contains("(List scrolled to y=10)", Do("down"));
        Do("space");
        Assert.Equal("show_mail", Host.SceneName);
        // Closing the receipt starts day 4, saves it and opens the morning mail.
        Assert.Equal(4, Status.day);
        Assert.True(File.Exists(SavePath(4)));
        NoErrors();
    }

    [Fact]
    public void MorningMailShowsTheDayAndScrollsThenWakesInTheDorm()
    {
        // Day 5 has its own mail.
        Boot("--scene", "show_mail", "Day=5");
        string screen = Program.Screen();
        Assert.Contains("Morning mail: Day 5", screen);
        Assert.Contains("Abdul has a cold", screen);
        // Down scrolls the mail text by 5.
        Assert.Contains("(Mail text scrolled to y=-5)", Do("down"));
        Do("space");
        Assert.Equal("dorm_room", Host.SceneName);
        NoErrors();
    }

    [Fact]
    public void MailInADialogueScrollsAndClosesBackIntoTheDialogue()
    {
        // The computer's dialogue opens on the first space; the second space enters the mail
        // viewer.
        Boot("--map", "dorm_room", "--door", "computer");
        Do("space");
        string screen = Do("space");
        Assert.Equal(GameManager.State.IsInMailView, GameManager.instance.state);
        Assert.Contains("Mail viewer: Dear Mohammed, we arrived at the camp.", screen);
        Assert.Contains("(Mail text scrolled to y=-5)", Do("down"));
        // Closing the mail returns to the dialogue's next line rather than to Idle.
        Assert.Contains("I miss them.", Do("space"));
        Assert.Equal(GameManager.State.IsInDialogue, GameManager.instance.state);
        NoErrors();

        // A line whose speaker is not in the scene is shown all the same.
        string data = Path.Combine(saves, "data"), real = Host.DataPath;
        // The Resources tree is copied to a temporary data folder so that the edit below never
        // touches the real files.
        foreach (var file in Directory.GetFiles(Path.Combine(real, "Resources"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(real, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string computer = Path.Combine(data, "Resources/XMLs/Dialogue/Dialogue_computer.xml");
        // Line m2's speaker is changed from the player to the wife, who is not in the dorm scene.
        File.WriteAllText(computer, File.ReadAllText(computer).Replace("<Npc>Player</Npc><Text0>m2", "<Npc>Wife</Npc><Text0>m2"));
        // The finally block restores Host.DataPath so later tests read the real data again.
        Host.DataPath = data;
        try
        {
            Boot("--map", "dorm_room", "--door", "computer");
            Assert.Contains("I miss them.", Do("space", "space", "space"));
        }
        finally { Host.DataPath = real; }
        NoErrors();
    }

    [Fact]
    public void EscMenuStopsTimeClosesAndGoesToTheMainMenu()
    {
        Boot("--map", "factory", "--door", "door_map");
        // Esc opens the pause menu on "Main menu" and sets Time.timeScale to 0.
        Assert.Contains("Menu item: Main menu (black) [selected]", Do("esc"));
        Assert.Equal(0f, Time.timeScale);
        // With time stopped, a second of right arrow leaves the player at x=-6.
        Do("hold right 1");
        Assert.Equal(-6f, GameObject.FindGameObjectWithTag("Player").transform.position.x);
        Do("esc");
        Assert.Equal(GameManager.State.Idle, GameManager.instance.state);
        Assert.Equal(1f, Time.timeScale);
        // Esc pressed during a dialogue opens the menu, and the next esc closes it without ending
        // the dialogue.
        Do("hold right 3", "space", "esc", "esc");
        Assert.Equal(GameManager.State.IsInDialogue, GameManager.instance.state);
        Do("esc", "space");
        Assert.Equal("start_menu", Host.SceneName);
        // Going to the main menu also removes the GameController object.
        Assert.Null(GameObject.FindGameObjectWithTag("GameController"));
        NoErrors();
    }

    [Fact]
    public void EscMenuDaySelectLoadsADayAndQuitEnds()
    {
        SaveDays(2);
        Boot("--scene", "food_selection");
        // Leaves the food menu to the map and travels to the classroom.
        Do("space", "down", "down", "down", "space", "right", "space");
        Assert.Equal("classroom", Host.SceneName);
        Assert.Contains("| 1 (gray) | 2 |", Do("esc", "down", "space"));
        // Loading day 1 from the pause menu clears the fare and the receipts and deletes the later
        // day-2 save.
        Do("left", "space");
        Assert.Equal("dorm_room", Host.SceneName);
        Assert.Equal(1, Status.day);
        Assert.Equal(0, MapManager.instance.transportMoney);
        Assert.Empty(ReceiptManager.instance.typeDic);
        Assert.False(File.Exists(SavePath(2)));
        // Two rows below Main menu is Quit.
        Do("esc", "down", "down", "space");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void StatusPanelShowsChangesAndRedMoney()
    {
        // Negative money is shown red and counts toward the shortfall: 1000 - (-5) = 1005.
        Boot("--map", "dorm_room", "Money=-5");
        Assert.Contains("Status: 0 | 09:00 | -5 (red) | 70% | 60%", Program.Screen());
        Assert.Contains("D-day: D-22: 1005 siri short", Program.Screen());
        Boot("--scene", "food_selection", "Money=100", "Hunger=50", "--settle", "0");
        // Shortly after buying bread the panel shows values between old and new (98, 68%, 58%) and
        // a "-5" change.
        string screen = Do("wait 2.5", "space", "wait 0.2");
        Assert.Contains("Money change: -5", screen);
        Assert.Contains("Status: 0 | 09:00 | 98 | 68% | 58%", screen);
        // A second later it shows the final 95 siri, 65% mental and 70% hunger.
        Assert.Contains("Status: 0 | 09:00 | 95 | 65% | 70%", Do("wait 1"));
    }

    [Fact]
    public void ADaySavedByEveryManagerLoadsBackAndLaterDaysGo()
    {
        // One value is changed in each of the status, map, achievement and dialogue managers, then
        // saved under days 1 to 3.
        Boot("--map", "dorm_room");
        Status.money = 321;
        Status.statusDic["tentOpen"].boolValue = true;
        MapManager.instance.canVisit[2] = false;
        MapManager.instance.curMap = 4;
        MapManager.instance.isFirstVisit[MapClass.Park] = false;
        AchievementManager.instance.achVisitGas = true;
        DialogueManager.instance.SetDialogueNew("Dialogue_classroom", "l0", false);
        foreach (var day in new[] { "1", "2", "3" }) GameManager.instance.SaveData(day);

        // A new Boot throws away the changes; only LoadData("1") can bring them back.
        Boot("--map", "dorm_room");
        GameManager.instance.LoadData("1");
        Assert.Equal(321, Status.money);
        Assert.True(Status.statusDic["tentOpen"].boolValue);
        Assert.False(MapManager.instance.canVisit[2]);
        Assert.Equal(4, MapManager.instance.curMap);
        Assert.False(MapManager.instance.isFirstVisit[MapClass.Park]);
        Assert.True(AchievementManager.instance.achVisitGas);
        Assert.False(DialogueManager.instance.IsDialogueNodeNew("Dialogue_classroom", "l0"));
        // Loading day 1 deletes days 2 and 3, leaving the four files day 1 was saved in.
        Assert.Equal(new[] { "1_achievement.xml", "1_dialogue.xml", "1_map.xml", "1_status.xml" },
            Directory.GetFiles(Path.Combine(saves, "Saves")).Select(Path.GetFileName).OrderBy(f => f, System.StringComparer.Ordinal));
        NoErrors();
    }

    [Fact]
    public void CrimeEndsInTheCrimeEndingAndTheStartMenuWithoutTheFamily()
    {
        Boot("--map", "back_street", "--door", "door_map");
        // Walking to the back street's NPC and choosing twice commits the crime.
        Do("hold right 3", "space", "space", "space");
        Assert.Equal("subEnding", Host.SceneName);
        Assert.Contains("Sub ending: The police stopped him in the back street.", Do("wait 2.5"));
        Do("wait 20");
        Assert.Equal("start_menu", Host.SceneName);
        // After the crime ending the start menu shows no picture of the son.
        Assert.DoesNotContain("[picture: son]", Do("wait 4"));
        NoErrors();
    }

    [Fact]
    public void FinalEndingRunsInterviewAndCreditsToTheStartMenu()
    {
        Boot("--map", "dorm_room", "--door", "bed", "Day=23");
        // At day 23 the bed opens the final ending instead of the receipt.
        Do("space", "space");
        Assert.Equal("ending_final", Host.SceneName);
        Assert.Contains("\"When I came, I had nothing but a phone.\"", Do("wait 3"));
        Do("wait 32");
        // The credits come about 35 seconds after the interview begins, and end 8 seconds later in
        // the start menu.
        Assert.Contains("Programmer", Do("wait 3"));
        Assert.Equal("Ending_Credit", Host.SceneName);
        Do("wait 8");
        Assert.Equal("start_menu", Host.SceneName);
        NoErrors();
    }

    [Fact]
    public void SlideShowFadesItsPicturesThenQuits()
    {
        Boot("slide_show", "--settle", "0");
        // The second slide has faded in by 1.6 seconds; 3 seconds more end the show and request a
        // quit.
        Assert.Contains("[picture: slide 1]", Program.Screen());
        Assert.Contains("[picture: slide 2]", Do("wait 1.6"));
        Do("wait 3");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void TutorialGuidesChangeAndTheDoorOpensAfterTheServant()
    {
        Boot("bureau");
        // The bureau's door does not exist until the tutorial dialogue with the servant is over.
        Assert.Null(GameObject.Find("door_map"));
        Assert.Contains("Guide right: Walk right with the arrow keys and press Space to talk.", Do("hold right 1.2", "wait 1"));
        // Four presses finish the dialogue; the guide text then changes and the door appears.
        string screen = Do("space", "space", "space", "space", "wait 2");
        Assert.Contains("Guide right: Well done. Now go left to the door.", screen);
        Assert.NotNull(GameObject.Find("door_map"));
        Assert.Contains("Guide left: The door leads to the city map.", Do("hold left 2", "wait 2"));
        NoErrors();
    }

    [Fact]
    public void StartSceneBlockerHidesOnceItsFlagIsSet()
    {
        Boot("start_scene_1");
        // The blocker stops the player at x=5 whatever the hold time.
        Assert.Contains("Player at x=5.0", Do("hold right 3"));
        string screen = Do("hold left 0.7", "space", "space", "space");
        // Talking to the NPC sets startSceneTalked, and the blocker goes away.
        Assert.True(Status.statusDic["startSceneTalked"].boolValue);
        Assert.DoesNotContain("Blocker", screen);
        // With the blocker gone, walking right reaches the exit to the bureau.
        Do("hold right 1.5", "space", "space");
        Assert.Equal("bureau", Host.SceneName);
        NoErrors();
    }

    [Fact]
    public void DebugLoaderSetsStatusesAndOpensTheMap()
    {
        // Statuses given as Name=value are set before the map opens, and "door_map" places the
        // player at x=-6.
        Boot("Money=777", "tentOpen=true", "--map", "park", "--door", "door_map");
        Assert.Equal("park", Host.SceneName);
        Assert.Equal(777, Status.money);
        Assert.True(Status.statusDic["tentOpen"].boolValue);
        Assert.Equal(-6f, GameObject.FindGameObjectWithTag("Player").transform.position.x);

        // A scene without a Player, such as the intro, takes keys in Idle.
        Boot("Day=3", "--scene", "intro");
        Do("space");
        NoErrors();
    }

    [Fact]
    public void DialogueCheckParsesEveryDialogueInBothLanguages()
    {
        // dialogue_check logs each dialogue file name it parses, so the logged names must equal
        // the files on disk.
        Boot("dialogue_check");
        NoErrors();
        var files = Directory.GetFiles(Path.Combine(Application.dataPath, "Resources/XMLs/Dialogue"), "Dialogue*.xml");
        Assert.Equal(files.Select(Path.GetFileName).OrderBy(f => f), Host.Logs.Where(l => l.StartsWith("Dialogue")).OrderBy(f => f));

        // XML comments in a result and in the translations are skipped; a dialogue without its
        // Korean translation is reported.
        string data = Path.Combine(saves, "data"), real = Host.DataPath, dir = Path.Combine(data, "Resources/XMLs/Dialogue/");
        // Both languages get a translation for Dialogue_b whose XML comment must be skipped.
        foreach (var lang in new[] { "eng/", "kor/" })
        {
            Directory.CreateDirectory(dir + lang);
            File.WriteAllText(dir + lang + "Dialogue_b.xml", "<Translation><!-- note --><Text id='b'>b</Text></Translation>");
        }
        File.WriteAllText(dir + "Dialogue_b.xml", "<Dialogue start='b'><EventResult id='b'><!-- pay the rent --><Money>1</Money></EventResult></Dialogue>");
        Host.DataPath = data;
        try
        {
            Boot("dialogue_check");
            NoErrors();
            // Dialogue_a has an English translation but no Korean one, which is reported as a
            // NullReference error after the last Boot.
            File.WriteAllText(dir + "Dialogue_a.xml", "<Dialogue start='a'/>");
            File.WriteAllText(dir + "eng/Dialogue_a.xml", "<Translation/>");
            Boot("dialogue_check");
        }
        finally { Host.DataPath = real; }
        Assert.Contains(Host.Errors, e => e.Contains("NullReference"));
    }
}
