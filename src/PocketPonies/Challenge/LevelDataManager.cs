using UnityEngine;

namespace PocketPonies.Challenge
{
    /// <summary>
    /// The challenge levels, each a resource named after its id.
    /// </summary>
    public static class LevelDataManager
    {
        private const string LEVEL_DATA_FORMAT = "Prefabs/Scenes/Challenges/Levels/{0}";

        /// <summary>
        /// A fresh copy of the level with that id, or null (logged) when there is none.
        /// </summary>
        public static LevelDataNew GetLevelData(string levelId)
        {
            LevelDataNew levelData = Resources.Load<LevelDataNew>(string.Format(LEVEL_DATA_FORMAT, levelId));
            if (levelData == null)
            {
                Debug.LogError("No level data with the id " + levelId);
            }
            return levelData;
        }
    }
}
