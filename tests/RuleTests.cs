/*
 * Checks the rules that play depends on: expression parsing and evaluation over statuses,
 * condition and result nodes, dialogue newness, day changes, endings, map costs and refusals, save
 * gaps, mail fallback and text lookup. Most tests boot the dorm room with set statuses and call
 * the game's classes directly, parsing XML fragments built with the Xml helper instead of reading
 * dialogue files. Others play a scene through Program commands, as PlayTests does, and read
 * Host.SceneName or the save files. A fixed seed (7, or 1 where set) decides the Prob draws.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that play rests on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Parses an XML fragment and returns its root element, the node that the ParseXml methods
    /// take.
    /// </summary>
    static XmlNode Xml(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }

    [Theory]
    [InlineData("1 + 2 * 3 == 7", "True")]
    [InlineData("(1 + 2) * 3", "9")]
    [InlineData("-Money + 200", "50")]
    [InlineData("10 / 4", "2.5")]
    [InlineData("Money >= 100 && !tentOpen", "True")]
    [InlineData("tentOpen || Money < 100", "False")]
    // Relational operators do not chain: parsing stops at the second "<".
    [InlineData("1 < 2 < 0", "True")]
    // The right operand picks the comparison: booleans here, numbers (false is 0) below.
    [InlineData("Money == tentOpen", "True")]
    [InlineData("!tentOpen == 0", "True")]
    public void ExpressionsFollowPrecedenceOverStatuses(string text, string expected)
    {
        // Money is 150; tentOpen keeps its default of false, as the "&&" and "||" cases show.
        Boot("--map", "dorm_room", "Money=150");
        Expression e = Expression.ParseString(text);
        // Boolean expressions are read through GetResult and numeric ones through GetValue with
        // the invariant culture, so 10 / 4 prints "2.5" whatever the machine's locale.
        string value = e.GetEType() == EType.Boolean ? e.GetResult().ToString() : e.GetValue().ToString(System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(expected, value);
    }

    [Fact]
    public void ConditionTakesTheFirstMatchThenTheFallback()
    {
        Boot("--map", "dorm_room");
        // Conditions are tried in order, and the first true one gives the next id; the Next after
        // them is the fallback.
        var node = ConditionNode.ParseXml(Xml("<Condition id='c'><Cond><If>Money &gt; 100</If><Next>a</Next></Cond>"
            + "<Cond><If>Money &gt; 0</If><Next>b</Next></Cond><Next>z</Next></Condition>"));
        var results = new string[3];
        int i = 0;
        foreach (var money in new[] { 150, 50, 0 })
        {
            Status.money = money;
            // 150 passes "> 100" and gives a; 50 passes only "> 0" and gives b; 0 passes neither
            // and gives z.
            results[i++] = node.GetNextId();
        }
        Assert.Equal(new[] { "a", "b", "z" }, results);
        // Without a fallback and with no condition true, GetNextId returns null.
        Assert.Null(ConditionNode.ParseXml(Xml("<Condition id='d'><Cond><If>Money &lt; 0</If><Next>a</Next></Cond></Condition>")).GetNextId());
    }

    [Fact]
    public void ResultsAddClampSetFlagsAndWriteTheReceipt()
    {
        Boot("--map", "dorm_room", "Money=150", "Hunger=85");
        // One result node changes several statuses, sets a flag from an expression and writes a
        // receipt.
        ResultNode.ParseXml(Xml("<EventResult id='r'><Hunger>30</Hunger><Mental>-2.7</Mental><Money>-20</Money>"
            + "<tentOpen>1 == 1</tentOpen><Receipt>food_bread</Receipt><ReceiptType>receipt_type_food</ReceiptType></EventResult>")).Execute();
        // Hunger 85 + 30 is clamped to 100; mental 70 - 2.7 ends at 68; money 150 - 20 = 130.
        Assert.Equal(new[] { 100, 68, 130 }, new[] { Status.hunger, Status.mental, Status.money });
        ResultNode.ParseXml(Xml("<EventResult id='m'><Mental>-90</Mental></EventResult>")).Execute();
        // A drop larger than the value clamps mental at 0.
        Assert.Equal(0, Status.mental);
        Assert.True(Status.statusDic["tentOpen"].boolValue);
        var receipt = ReceiptManager.instance.typeDic["receipt_type_food"][0];
        // The receipt takes its name from Receipt and its amount from the money change, -20.
        Assert.Equal(("food_bread", -20), (receipt.name, receipt.money));
    }

    [Fact]
    public void NewDialogueWalksResultsRestoresStatusesAndForgetsSeenLines()
    {
        // The test dialogue runs r and s (150 - 100 - 30 = 20 siri), then the condition Money <
        // 100 chooses t; with 250 siri it ends at 120 and chooses u.
        Boot("--map", "dorm_room", "Money=150");
        var d = new Dialogue { startId = "r", fileName = "Test" };
        d.nodeDic["r"] = ResultNode.ParseXml(Xml("<EventResult id='r'><Money>-100</Money><tentOpen>1 == 1</tentOpen><Next>s</Next></EventResult>"));
        d.nodeDic["s"] = ResultNode.ParseXml(Xml("<EventResult id='s'><Money>-30</Money><Next>c</Next></EventResult>"));
        d.nodeDic["c"] = ConditionNode.ParseXml(Xml("<Condition id='c'><Cond><If>Money &lt; 100</If><Next>t</Next></Cond><Next>u</Next></Condition>"));
        d.nodeDic["t"] = TalkingNode.ParseXml(Xml("<Talking id='t' important='1'><Text0>x</Text0></Talking>"));
        d.nodeDic["u"] = TalkingNode.ParseXml(Xml("<Talking id='u' important='-1'><Text0>y</Text0></Talking>"));
        var manager = DialogueManager.instance;
        Assert.True(manager.IsDialogueNew(d));
        // Checking newness runs the results only for the test: money and tentOpen are back as they
        // were.
        Assert.Equal(150, Status.money);
        Assert.False(Status.statusDic["tentOpen"].boolValue);
        manager.SetDialogueNew("Test", "t", false);
        // Once line t is marked seen, the path through t is no longer new.
        Assert.False(manager.IsDialogueNew(d));
        Status.money = 250;
        manager.SetDialogueNew("Test", "u", false);
        // With 250 siri the path leads to u instead, and even after u is marked seen the dialogue
        // still counts as new.
        Assert.True(manager.IsDialogueNew(d));
    }

    [Fact]
    public void DialogueTurnsToTheNpcShowsAndHidesAPictureAndHidesAnObject()
    {
        seed = 1; // with seed 1 the park's Prob draw is below 50, so the pigeon flies off
        Boot("--map", "park", "--door", "door_map");
        // Talking to the NPC turns the player to face left, toward the NPC.
        Assert.Contains("Player at x=3.6, facing left", Do("hold right 3.2", "space"));
        // A dialogue line can show a picture.
        Assert.Contains("[picture: village]", Do("space"));
        Assert.Contains("Ha, the pigeon flew away.", Do("space"));
        // Two seconds after the dialogue the picture is hidden, the pigeon object is gone and
        // pigeonFlown is set.
        string screen = Do("wait 2");
        Assert.DoesNotContain("[picture: village]", screen);
        Assert.DoesNotContain("Pigeon", screen);
        Assert.True(Status.statusDic["pigeonFlown"].boolValue);
    }

    [Fact]
    public void ClassroomLinesFollowLanguageLevelAndTheNewMarkGoes()
    {
        Boot("--map", "classroom", "--door", "door_map", "LanguageLevel=1");
        // The teacher is marked new before the talk.
        Assert.Contains("Teacher at x=3.0 [new]", Program.Screen());
        Assert.Contains("Good to see you. Today we read the bus map.", Do("hold right 3", "space"));
        Assert.Contains("You speak like a local.", Do("space"));
        // After the last line the new mark is gone and LanguageLevel has risen from 1 to 2.
        Assert.DoesNotContain("[new]", Do("space"));
        Assert.Equal(2, Status.statusDic["LanguageLevel"].intValue);
        Assert.True(Status.statusDic["restaurantOpen"].boolValue);
        Assert.False(Status.statusDic["tentOpen"].boolValue);

        // A line without a text for the level falls back to the highest level below it.
        Boot("--map", "factory", "--door", "door_map", "LanguageLevel=2");
        // The factory line has no text for level 2 and shows the level below it.
        Assert.Contains("Need work? Four hours, 80 siri.", Do("hold right 3", "space"));
    }

    [Fact]
    public void NewDayResetsTheMorningAndChecksTheMoneyOnDay22()
    {
        Boot("--map", "dorm_room", "Day=21", "Money=500", "Time=1000", "mosquePrayed=true");
        // SetNewDay moves day 21 to 22 and resets the time to 480 (08:00).
        Status.SetNewDay();
        Assert.Equal(new[] { 22, 480 }, new[] { Status.day, Status.time });
        // On day 22, 500 siri is below the 1000 goal, so moneyPassFail is set.
        Assert.True(Status.statusDic["moneyPassFail"].boolValue);
        // The mosquePrayed flag is cleared for the new day.
        Assert.False(Status.statusDic["mosquePrayed"].boolValue);
        // At day 22 the countdown reads D-0, and 1000 - 500 = 500 short.
        Assert.Contains("D-day: D-0: 500 siri short", Do("wait 0.1"));
    }

    [Theory]
    [InlineData(1200, "subEnding", true)]
    [InlineData(500, "show_mail", false)]
    public void Day22SavesAndEndsOnlyWhenTheMoneySuffices(int money, string scene, bool saved)
    {
        // Closing the day-21 receipt starts day 22: 1200 siri goes to the sub ending with day 22
        // saved, 500 goes to the mail with no day-22 save.
        Boot("--scene", "receipt", "Day=21", "Money=" + money);
        Do("space");
        Assert.Equal(scene, Host.SceneName);
        Assert.Equal(saved, File.Exists(SavePath(22)));
    }

    [Theory]
    [InlineData(520, 200, 100, 200, "20")]
    [InlineData(100, 100, 50, 100, "-150 (red)")]
    public void FamilyCostsFollowTheMoneyFromDay22WithAFloor(int money, int food, int school, int rent, string left)
    {
        // Day-22 family costs, food + school + rent: 200 + 100 + 200 = 500 leaves 520 - 500 = 20;
        // at 100 siri they are 100 + 50 + 100 = 250, leaving 100 - 250 = -150 in red.
        Boot("--map", "dorm_room", "--door", "bed", "Day=22", "Money=" + money);
        string screen = Do("space", "space", "space");
        Assert.Contains("Family (yellow) | Family food (yellow) | -" + food + " (yellow)", screen);
        Assert.Contains("Language school (yellow) | -" + school + " (yellow)", screen);
        Assert.Contains("Rent (yellow) | -" + rent + " (yellow)", screen);
        Assert.Contains("Money left | " + left, screen);
        Do("space");
        // After the receipt the player wakes on day 23 in the dorm, not at the mail.
        Assert.Equal(new object[] { "dorm_room", 23 }, new object[] { Host.SceneName, Status.day });
    }

    [Theory]
    [InlineData("Day=5", "The money reached them early.")]
    [InlineData("Day=14", "The money reached them in time.")]
    [InlineData("Day=18", "The money came late.")]
    [InlineData("moneyPassFail=true", "The money was not enough.")]
    [InlineData("moneyPassFail=false", "The money was sent.")]
    public void SubEndingFollowsTheDayAndTheMoneyCheck(string status, string firstLine)
    {
        Boot("--scene", "subEnding", "Day=22", status);
        // The extra status argument chooses the first line of the sub ending.
        Assert.Equal(firstLine, GameObject.Find("Sub ending").GetComponent<SubEnding>().endingTexts[0]);
    }

    [Fact]
    public void RealEndingGoesOnInTheDorm()
    {
        Boot("--scene", "subEnding", "Day=22");
        // Twenty seconds after the sub ending the game goes on in the dorm with the GameController
        // present.
        Do("wait 20");
        Assert.Equal("dorm_room", Host.SceneName);
        Assert.NotNull(GameObject.FindGameObjectWithTag("GameController"));
    }

    [Fact]
    public void AMistakeAtWorkAddsTheSirenForCrimeAndAShakeOtherwise()
    {
        var heard = new System.Collections.Generic.HashSet<string>();
        bool shaken = false;
        // Boots the map, picks the work choice and records for 300 frames the clips heard on the
        // second AudioSource and whether the work picture moved sideways.
        void Work(string map)
        {
            Boot("--map", map, "--door", "door_map");
            Do("hold right 3", "space", "space");
            var effects = AudioManager.instance.gameObject.GetComponentsInChildren<AudioSource>()[1];
            Host.Press(KeyCode.Space);
            for (int frame = 0; frame < 300; frame++)
            {
                Host.Frame();
                if (effects.isPlaying) heard.Add(effects.clip.name);
                shaken |= BlackOverlay.instance != null && BlackOverlay.instance.workingImage.rectTransform.anchoredPosition.x != 0;
            }
        }
        Work("back_street");
        // Crime at work plays its own sound and then a siren, without a shake.
        Assert.Equal(new[] { "Crime", "Siren" }, heard);
        Assert.False(shaken);
        heard.Clear();
        seed = 1; // with seed 1 the cafe's Prob draw is below 30, so a plate breaks
        Work("cafe");
        // A mistake at the cafe adds the mistake sound and shakes the work picture.
        Assert.Equal(new[] { "Cafe", "Mistake" }, heard);
        Assert.True(shaken);
    }

    [Fact]
    public void MapSaysWhyAPlaceCannotBeVisited()
    {
        Boot("--scene", "map_selection", "Money=10");
        // With 10 siri the 15-siri fare cannot be paid, so the cost shows walking: 60 minutes, 0
        // siri, in red.
        Assert.Contains("Place 2: Classroom | 60 min / 0 siri (red) [selected] [new]", Do("right"));
        Assert.Contains("Message: No money for the fare: you will have to walk.", Program.Screen());
        Assert.Contains("Message: This place is not open to you yet.", Do("right"));
        // A place that is not open refuses the press.
        Assert.Contains("Message: You cannot go there.", Do("space"));

        Boot("--scene", "map_selection", "Time=1150");
        Assert.Contains("Place 0: Dorm | 30 min / 15 siri [new]", Program.Screen()); // home never closes
        // At time 1150 the factory would close before the player arrives; the dorm stays open.
        Assert.Contains("Message: Factory is closed by the time you arrive.", Do("right", "right", "right"));
        Assert.Contains("Message: It will be closed when you get there.", Do("space"));

        Boot("--scene", "map_selection", "Mental=10");
        // Low mental refuses travel with one of several messages, so the match accepts any of
        // them.
        Assert.Matches("Message: You (feel too low|cannot face|need some rest)", Do("right", "space"));

        Boot("--scene", "map_selection", "Day=4");
        // On day 4 the mosque must be visited first, and the scene stays on the map.
        Assert.Contains("Message: Today is the day of prayer. Go to the mosque first.", Do("right", "space"));
        Assert.Equal("map_selection", Host.SceneName);
    }

    [Fact]
    public void MapCostsHaveFloorsAndWalkingTakesDoubleTimeWithoutFare()
    {
        Boot("--scene", "map_selection", "Money=10");
        // The example's icons stand 3.2 apart; a place moved next to the bureau gets the floors.
        GameObject.Find("Place 2").transform.position = GameObject.Find("Place 1").transform.position + new Vector3(0.2f, 0, 0);
        var map = GameObject.Find("Map").GetComponent<MapSelectScene>();
        // Start is run again through reflection so the costs are worked out anew from the moved
        // icon.
        typeof(MapSelectScene).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, null);
        string screen = Program.Screen();
        Assert.Contains("Place 1: Bureau | 0 min / 0 siri", screen);
        // The bureau to itself costs 0 minutes and 0 siri, but a place 0.2 away gets the floors of
        // 5 minutes and 1 siri.
        Assert.Contains("Place 2: Classroom | 5 min / 1 siri", screen);
        Assert.Contains("Place 0: Dorm | 60 min / 0 siri (red)", screen);
        Do("left", "space");
        Assert.Equal("dorm_room", Host.SceneName);
        // Walking to the dorm takes 540 + 60 = 600, leaves the 10 siri unspent and adds no fare.
        Assert.Equal(new[] { 600, 10, 0 }, new[] { Status.time, Status.money, MapManager.instance.transportMoney });
    }

    [Fact]
    public void FoodIsRefusedWhenFull()
    {
        Boot("--scene", "food_selection", "Hunger=100");
        // Food is refused at 100% hunger and the 100 siri stay unspent.
        Assert.Contains("Food menu: You are already full.", Do("space"));
        Assert.Equal(100, Status.money);
    }

    [Fact]
    public void SavesAfterAGapAreNotContinued()
    {
        SaveDays(2);
        // A day-4 save after days 1 and 2 leaves day 3 missing.
        Status.day = 4;
        GameManager.instance.SaveData("4");
        Boot();
        Do("space");
        // Continue stops at day 2, the end of the unbroken run from day 1.
        Assert.Equal(2, Status.day);
    }

    [Fact]
    public void MailFallsBackToTheLatestEarlierDay()
    {
        Boot("--scene", "show_mail", "Day=7");
        // Day 7 has no mail of its own and shows day 5's.
        Assert.Contains("Abdul has a cold", Program.Screen());
    }

    [Fact]
    public void TextsWithoutAnEntryStayAndStatusesFillTheirPlaces()
    {
        Boot("--map", "dorm_room", "Money=150");
        // A key with an entry is translated; a text with none is returned as it is.
        Assert.Equal(new[] { "Quit", "Already shown." }, new[] { "startmenu_quit".Localized(), "Already shown.".Localized() });
        // {Money} is filled with the status value; {Nope} names no status and stays as written.
        Assert.Equal("You have 150 siri, {Nope}.", "You have {Money} siri, {Nope}.".EscapeStatus());
    }
}
