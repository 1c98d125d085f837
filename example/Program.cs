/*
 * Runs the game from a console. Boot registers the scenes, resets Host with a seed, starts the
 * first scene and lets it run. Main then reads one command a line, hands it to Command and prints
 * Screen after each. Command turns words into key presses, holds or waits on Host's clock, and
 * Settle then runs extra frames until fades and dialogue animations end. Screen walks Host's
 * objects to describe the scene as text. The static settle and logsShown fields are shared by
 * these steps; Boot resets both, so it must run before Command or Screen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scenes of Scenes.cs, runs the frames, reads one command a line
/// from standard input and prints the scene's name and its visible texts after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds that Settle runs after each key command. Boot also uses it to choose between a
    /// 2.5-second start and a single frame. Zero turns off the extra wait loop.
    /// </summary>
    static float settle = 1f;
    /// <summary>
    /// Index into Host.Logs of the first log line not yet printed. Screen advances it, so each log
    /// line is printed once.
    /// </summary>
    static int logsShown;

    public static int Main(string[] args)
    {
        // UTF-8 output lets non-ASCII texts, such as the Korean language label, print intact.
        Console.OutputEncoding = Encoding.UTF8;
        // The help check runs before Boot, so printing usage never starts the game.
        if (args.Contains("--help") || args.Contains("-h"))
        {
            Console.WriteLine("usage: Example [SCENE] [NAME=VALUE ...] [--scene S | --map M --door D] [--saves DIR] [--settle SECONDS]");
            Console.WriteLine("commands, one a line: up down left right space enter esc m | hold KEY[+KEY] SECONDS | wait SECONDS");
            return 0;
        }
        Boot(args, Environment.TickCount);
        Console.Write(Screen());

        string line;
        // QuitRequested is checked before each read. A quit caused by the previous command ends
        // the session without waiting for more input; end of input ends it too.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            // An unknown command makes no Host call, so no frames run and no screen is printed.
            if (!Command(line)) { Console.WriteLine("? unknown command: " + line.Trim()); continue; }
            Console.Write(Screen());
        }
        if (Host.QuitRequested) Console.WriteLine("(the game quit)");
        return 0;
    }

    /// <summary>
    /// Registers the scenes, then starts at start_menu, at the scene named in args, or, with
    /// NAME=VALUE statuses or --scene/--map/--door, at the testing scene that opens it.
    /// </summary>
    public static void Boot(string[] args, int seed)
    {
        // Every test field is reset on each call. The Scenes fields are static and would otherwise
        // carry values over from an earlier Boot.
        string scene = "start_menu";
        string saves = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "21days");
        bool testing = false;
        settle = 1f;
        Scenes.testStatusNames.Clear();
        Scenes.testStatusValues.Clear();
        Scenes.testScene = "";
        Scenes.testMap = "dorm_room";
        Scenes.testDoor = "bed";
        // A flag that takes a value consumes the next argument through ++i. A flag left without a
        // value falls through the chain and becomes the scene name. Any other word without '=' is
        // the scene, and the last one wins.
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            if (a == "--saves" && i + 1 < args.Length) saves = args[++i];
            else if (a == "--settle" && i + 1 < args.Length) settle = float.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (a == "--scene" && i + 1 < args.Length) { Scenes.testScene = args[++i]; testing = true; }
            else if (a == "--map" && i + 1 < args.Length) { Scenes.testMap = args[++i]; testing = true; }
            else if (a == "--door" && i + 1 < args.Length) { Scenes.testDoor = args[++i]; testing = true; }
            else if (a.Contains('='))
            {
                Scenes.testStatusNames.Add(a.Substring(0, a.IndexOf('=')));
                Scenes.testStatusValues.Add(a.Substring(a.IndexOf('=') + 1));
                testing = true;
            }
            else scene = a;
        }

        // Scenes must be registered and Host reset before Start, so that the starting scene name
        // resolves.
        Scenes.Register();
        Host.PersistentDataPath = saves;
        Host.Reset(seed);
        logsShown = 0;
        // Any testing argument overrides a plain scene name.
        Host.Start(testing ? "testing" : scene);
        // 2.5 seconds lets the opening fades finish. With --settle 0 only one frame step runs.
        Host.RunSeconds(settle > 0 ? 2.5f : Host.FrameStep);
    }

    /// <summary>
    /// Returns null for any word outside this list, and Command relies on that to reject the line.
    /// </summary>
    static KeyCode? Key(string word)
    {
        switch (word)
        {
            case "up": return KeyCode.UpArrow;
            case "down": return KeyCode.DownArrow;
            case "left": return KeyCode.LeftArrow;
            case "right": return KeyCode.RightArrow;
            case "space": return KeyCode.Space;
            case "enter": return KeyCode.Return;
            case "esc": return KeyCode.Escape;
            case "m": return KeyCode.M;
        }
        return null;
    }

    /// <summary>One command line: a key, "hold KEY[+KEY] SECONDS" or "wait SECONDS"; false if unknown.</summary>
    public static bool Command(string line)
    {
        // Lowercasing makes "Up" and "UP" both work. Dropping empty entries means repeated spaces
        // are ignored.
        string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return false;
        float seconds;
        // "wait 0.5" runs half a second of frames with no Settle afterwards.
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            Host.RunSeconds(seconds);
            return true;
        }
        // Keys are built only for three-word lines. "hold left+space 2" gives UpArrow-free
        // [LeftArrow, Space]; "hold left+x 2" yields a null, which the All check rejects.
        var keys = words.Length == 3 ? words[1].Split('+').Select(Key).ToList() : null;
        if (words[0] == "hold" && keys != null && keys.All(k => k != null) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // All keys go down together, the time runs, then they are released in the same order,
            // before settling.
            foreach (var key in keys) Host.Hold(key.Value);
            Host.RunSeconds(seconds);
            foreach (var key in keys) Host.Release(key.Value);
            Settle();
            return true;
        }
        if (words.Length == 1 && Key(words[0]) != null)
        {
            Host.Press(Key(words[0]).Value);
            Host.Frame();
            Settle();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs a second, then on while a fade or a dialogue animation lasts, or a scene has just
    /// loaded (ten seconds at most); with --settle 0, not at all.
    /// </summary>
    static void Settle()
    {
        // After the fixed settle time, frames continue while Busy is true or less than 0.5 seconds
        // have passed since the last scene load. t counts frame steps, so the cap is 10 seconds of
        // game time.
        Host.RunSeconds(settle);
        if (settle > 0)
            for (float t = 0; t < 10 && (Busy() || Time.unscaledTime - Host.SceneLoadedAt < 0.5f); t += Host.FrameStep) Host.Frame();
    }

    static GameManager Manager()
    {
        // Returns null in scenes with no object tagged GameController, such as the menus, which
        // only build a camera and their own objects.
        var controller = GameObject.FindGameObjectWithTag("GameController");
        return controller == null ? null : controller.GetComponent<GameManager>();
    }

    static bool Busy()
    {
        // A black cover (the overlay, the start menu's) is up only while a transition runs.
        foreach (var black in Host.Objects().Where(o => o.name == "Black" && o.activeInHierarchy).Select(o => o.GetComponent<Graphic>()))
            if (black.color.a * black.canvasRenderer.GetAlpha() > 0.01f) return true;
        var manager = Manager();
        // The manager lookup is skipped once a quit is requested, and Busy then depends only on
        // the black covers.
        if (manager == null || Host.QuitRequested) return false;
        var dialogue = manager.GetComponent<DialogueManager>();
        return dialogue != null && dialogue.isInAnimation;
    }

    /// <summary>
    /// Red and yellow are tested first. Any other colour whose channels differ by more than 0.05
    /// gets no tag, and near-white gray gets none either. Color.gray (0.5) gives " (gray)", 0.8
    /// gives " (light)" and 0.2 gives " (dim)".
    /// </summary>
    static string Tone(Color c)
    {
        if (c.r > 0.9f && c.g < 0.3f && c.b < 0.3f) return " (red)";
        if (c.r > 0.9f && c.g > 0.8f && c.b < 0.3f) return " (yellow)";
        if (Math.Abs(c.r - c.g) > 0.05f || Math.Abs(c.g - c.b) > 0.05f) return "";
        if (c.r >= 0.95f) return "";
        if (c.r < 0.05f) return " (black)";
        if (c.r >= 0.7f) return " (light)";
        if (c.r >= 0.4f) return " (gray)";
        return " (dim)";
    }

    /// <summary>
    /// Visible means active and enabled, with the colour alpha times the renderer alpha above 0.05.
    /// </summary>
    static bool Visible(Graphic g) { return g.isActiveAndEnabled && g.color.a * g.canvasRenderer.GetAlpha() > 0.05f; }

    /// <summary>The scene's name and state, the people, pictures and visible texts.</summary>
    public static string Screen()
    {
        var output = new StringWriter();
        var manager = Manager();
        // The manager's state appears in brackets only when the scene has a GameController.
        output.WriteLine("=== " + Host.SceneName + (manager != null ? " [" + manager.state + "]" : "") + " ===");
        // Prints one "(black screen)" line for each fully opaque Black or MailBackground graphic,
        // where both alphas are above 0.95.
        foreach (var image in Host.Objects().Where(o => o.name == "Black" || o.name == "MailBackground").Select(o => o.GetComponent<Graphic>()))
            if (image != null && image.isActiveAndEnabled && image.canvasRenderer.GetAlpha() > 0.95f && image.color.a > 0.95f)
                output.WriteLine("(black screen)");
        // Player derives from Npc, so the player is listed here too; only the player gets a
        // facing, taken from the sign of dir.
        foreach (var npc in Host.Objects().Select(o => o.GetComponent<Npc>()).Where(n => n != null && n.gameObject.activeInHierarchy))
        {
            var marks = "";
            if (npc.newMark != null && npc.newMark.activeInHierarchy) marks += " [new]";
            if (npc.talkingBalloon != null && npc.talkingBalloon.activeInHierarchy) marks += " [talking]";
            string facing = npc is Player ? (npc.dir < 0 ? ", facing left" : ", facing right") : "";
            output.WriteLine("  " + npc.name + " at x=" + npc.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture) + facing + marks);
        }
        // Only root objects that are not people are checked, so sprites on child objects, such as
        // map icons, are not listed here.
        foreach (var go in Host.Objects().Where(o => o.transform.parent == null && o.GetComponent<Npc>() == null))
        {
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && go.activeInHierarchy && sprite.color.a > 0.05f)
                output.WriteLine("  " + go.name + " at x=" + go.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture));
        }
        foreach (var go in Host.Objects())
        {
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null && Visible(image))
                output.WriteLine("  [picture: " + image.sprite.name + "]");
            foreach (var audio in go.GetComponents<AudioSource>().Where(a => a.isPlaying && a.clip != null))
                output.WriteLine("  [sound: " + audio.clip.name + "]");
            var list = go.GetComponent<ListLayout>();
            var fit = go.GetComponent<FitText>();
            var rect = (RectTransform)go.transform;
            // A ListLayout's scroll position is always printed; a FitText's only while its text is
            // visible.
            if (list != null || (fit != null && go.activeInHierarchy && Visible(go.GetComponent<Text>())))
                output.WriteLine("  (" + go.name + " scrolled to y=" + rect.anchoredPosition.y.ToString("0", CultureInfo.InvariantCulture) + ")");
        }
        // Texts of one parent share a line, as the rows of a list or a panel.
        foreach (var group in Host.VisibleTexts().Where(t => t.color.a * t.canvasRenderer.GetAlpha() > 0.35f).GroupBy(t => t.transform.parent == null ? t.gameObject : t.transform.parent.gameObject))
        {
            // Texts are ordered top to bottom by anchored y, line breaks are shown as " / ", and
            // the colour tone is appended.
            var parts = group.OrderByDescending(t => t.rectTransform.anchoredPosition.y).Select(t => t.text.Replace("\n", " / ") + Tone(t.color));
            // Marks come from enabled "new" or "selected" sprites under the group's parent, plus
            // any visible Highlight image, such as a menu item's.
            var marks = group.Key.GetComponentsInChildren<SpriteRenderer>()
                .Where(r => r.enabled && r.gameObject.activeInHierarchy && r.sprite != null && (r.sprite.name == "new" || r.sprite.name == "selected"))
                .Select(r => " [" + r.sprite.name + "]")
                .Concat(group.Key.GetComponentsInChildren<Image>().Where(i => i.name == "Highlight" && Visible(i)).Select(i => " [selected]"));
            output.WriteLine("  " + group.Key.name + ": " + string.Join(" | ", parts) + string.Concat(marks));
        }
        // What the game printed (Debug.Log, print) since the last screen.
        for (; logsShown < Host.Logs.Count; logsShown++) output.WriteLine("  log: " + Host.Logs[logsShown]);
        return output.ToString();
    }
}
