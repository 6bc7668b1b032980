using System;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// Seeds for the game's random draws. A seed mixes the player's id (made once, kept in the save
    /// data) with an attempt number, so the same attempt always draws the same for this player.
    /// </summary>
    public static class GameSeed
    {
        #region CONST

        private const string SAVE_KEY_UNIQUE_ID = "GameSeed_UniqueId";

        #endregion

        #region FUNCTIONS

        public static int GetSeed(int attempt)
        {
            string uniqueId = SaveManager.Instance.Load(SAVE_KEY_UNIQUE_ID, string.Empty);
            if (string.IsNullOrEmpty(uniqueId))
            {
                uniqueId = Guid.NewGuid().ToString("N");
                SaveManager.Instance.Save(SAVE_KEY_UNIQUE_ID, uniqueId);
            }

            // A fixed hash (string.GetHashCode differs from run to run).
            int seed = attempt;
            foreach (char character in uniqueId)
            {
                seed = unchecked(seed * 31 + character);
            }
            return seed;
        }

        #endregion
    }
}
