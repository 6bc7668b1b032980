using System;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// The player's unique id that seeds the game's random draws; it is made and saved when first
    /// asked for, and can be set or reset (debugging).
    /// </summary>
    public static class GameSeed
    {
        private const string SAVE_KEY_UNIQUE_ID = "GameSeed_UniqueId";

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
        /// Forgets the id; the next one asked for is new.
        /// </summary>
        public static void ResetUniqueId()
        {
            SaveManager.Instance.Remove(SAVE_KEY_UNIQUE_ID);
        }
    }
}
