using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PocketPonies.Utilities
{
    /// <summary>
    /// Turns lists and vectors into the strings the save data holds, and back; resets the save.
    /// </summary>
    public static class SaveUtilities
    {
        #region CONST

        private const char LIST_SEPARATOR = ':';
        private const char VECTOR_SEPARATOR = ',';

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

        #endregion
    }
}
