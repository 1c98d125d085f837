/// <summary>
/// Static values shared across scenes for the current run; Credits resets shouldHideFamily.
/// </summary>
public class SessionPrefs
{
    public static bool shouldHideFamily;
    public static int afternoonTime = 1020;
    public static int nightTime = 1140;
}
