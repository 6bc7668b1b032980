/// <summary>
/// Whether a screen (the dioramas, the challenge prep) shows the rainbow ponies rather than the classic
/// ones; kept in the save data.
/// </summary>
public static class RainbowMode
{
    private const string SAVE_KEY_FORMAT = "RainbowMode_{0}";

    public enum eLocation
    {
        DIORAMA,
        CHALLENGE_PREP
    }

    public static bool IsEnabled(eLocation location)
    {
        return SaveManager.Instance.Load(string.Format(SAVE_KEY_FORMAT, location), false);
    }

    public static void ToggleMode(eLocation location, bool isEnabled)
    {
        SaveManager.Instance.Save(string.Format(SAVE_KEY_FORMAT, location), isEnabled);
    }
}
