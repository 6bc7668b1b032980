using System.Collections.Generic;
using System.Globalization;
using PocketPonies.Overworld;
using PocketPonies.Overworld.Utilities;
using UnityEngine;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// Turns lists and vectors into the strings the save data holds, and back; resets the save or the
    /// player's progression.
    /// </summary>
    public static class SaveUtilities
    {
        #region CONST

        private const char LIST_SEPARATOR = ':';
        private const char VECTOR_SEPARATOR = ',';
        private const string GO_TO_MAIN_MENU = "GO_TO_MAIN_MENU";

        #endregion

        #region FUNCTIONS

        public static string ListToString<T>(List<T> list)
        {
            return string.Join(LIST_SEPARATOR.ToString(), list);
        }

        /// <summary>
        /// An empty string gives a list holding one empty entry, which callers drop.
        /// </summary>
        public static List<string> StringToList(string value)
        {
            return new List<string>(StringToArray(value));
        }

        public static string ArrayToString(string[] array)
        {
            return string.Join(LIST_SEPARATOR.ToString(), array);
        }

        public static string[] StringToArray(string value)
        {
            return (value ?? string.Empty).Split(LIST_SEPARATOR);
        }

        public static string CreateVector3String(Vector3 vector)
        {
            return string.Join(VECTOR_SEPARATOR.ToString(), vector.x.ToString("R", CultureInfo.InvariantCulture),
                vector.y.ToString("R", CultureInfo.InvariantCulture), vector.z.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A string that does not hold three numbers gives the default.
        /// </summary>
        public static Vector3 ParseVector3(string value, Vector3 defaultValue)
        {
            string[] parts = (value ?? string.Empty).Split(VECTOR_SEPARATOR);
            float x, y, z;
            if (parts.Length == 3
                && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                return new Vector3(x, y, z);
            }
            return defaultValue;
        }

        /// <summary>
        /// Wipes the local save (PlayerPrefs) and loads again; the cloud copy is left to its own reset.
        /// </summary>
        public static void ResetGame()
        {
            SaveManager.Instance.Reset();
        }

        /// <summary>
        /// Wipes the player's progression (character and location, completed missions, FTUX, dialog
        /// and door reveal flags), each reset saved as it goes, and starts again at the main menu as a
        /// new game. Currencies and ponies, which may have been bought, stay.
        /// </summary>
        public static void ResetProgression()
        {
            foreach (MissionData mission in MissionDataManager.Instance.MissionDatas)
            {
                MissionProgressionManager.Instance.GetMissionProgression(mission.MissionId).IsCompleted = false;
            }
            SaveManager.Instance.ResetFTUX();
            SaveManager.Instance.ResetDoorRevealStates();
            OverworldUtilities.ResetDialogs();
            Singleton<AvatarProgression>.Instance.ResetProgression();

            FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU);
        }

        #endregion
    }
}
