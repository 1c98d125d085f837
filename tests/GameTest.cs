using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the README's start command does: the example's scenes, its command lines and
/// its screen, each test with a fresh save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saves = Path.Combine(Path.GetTempPath(), "21days-test-" + Guid.NewGuid().ToString("N"));
    protected int seed = 7;

    protected void Boot(params string[] args)
    {
        // A new process would set the default language for a fresh folder; the helper is created
        // only once per process.
        Host.PersistentDataPath = saves;
        if (!PlayerPrefs.HasKey("language")) PlayerPrefs.SetString("language", "eng");
        Program.Boot(args.Concat(new[] { "--saves", saves }).ToArray(), seed);
    }

    /// <summary>Runs the command lines and returns the screen after the last.</summary>
    protected string Do(params string[] commands)
    {
        foreach (var command in commands) Assert.True(Program.Command(command), command);
        return Program.Screen();
    }

    protected static StatusManager Status { get { return StatusManager.instance; } }

    protected string SavePath(int day) { return Path.Combine(saves, "Saves", day + "_status.xml"); }

    /// <summary>Writes the saves of days 1..days through the game's own SaveData.</summary>
    protected void SaveDays(int days)
    {
        Boot("--map", "dorm_room");
        for (int day = 1; day <= days; day++)
        {
            Status.day = day;
            Status.money = 100 * day;
            GameManager.instance.SaveData(day.ToString());
        }
    }

    protected static void NoErrors() { Assert.Empty(Host.Errors); }

    public void Dispose()
    {
        SessionPrefs.shouldHideFamily = false;
        PlayerPrefs.SetString("language", "eng");
        LocalizationHelper.instance.UpdateLang();
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }
}
