using System;

/// <summary>
/// Seeds for the game's repeatable draws: one player's unique id (made once and saved) with an
/// attempt number always gives the same seed, on every run and device.
/// </summary>
public static class GameSeed
{
    private const string SAVE_KEY_UNIQUE_ID = "GameSeedUniqueId";

    public static int GetSeed(int attempt)
    {
        // FNV-1a over the id and the attempt; string.GetHashCode would change with each process.
        uint hash = 2166136261;
        foreach (char character in GetUniqueId() + ":" + attempt)
        {
            hash = (hash ^ character) * 16777619;
        }
        return (int)hash;
    }

    public static string GetUniqueId()
    {
        string uniqueId = SaveManager.Instance.Load(SAVE_KEY_UNIQUE_ID, string.Empty);
        if (string.IsNullOrEmpty(uniqueId))
        {
            uniqueId = Guid.NewGuid().ToString("N");
            SetUniqueId(uniqueId);
        }
        return uniqueId;
    }

    public static void SetUniqueId(string uniqueId)
    {
        SaveManager.Instance.Save(SAVE_KEY_UNIQUE_ID, uniqueId);
    }

    /// <summary>
    /// Forgets the id; the next seed makes a new one.
    /// </summary>
    public static void ResetUniqueId()
    {
        SaveManager.Instance.Remove(SAVE_KEY_UNIQUE_ID);
    }
}
