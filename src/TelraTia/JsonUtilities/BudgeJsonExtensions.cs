using System;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// JSON for the game's Hashtables: objects read back as Hashtable, arrays as ArrayList, numbers as
    /// double, as the game's JSON reader gives them. A table read enumerates its keys in one order on every
    /// run: it hashes a text key by its characters (a string's own hash code changes with each process).
    /// </summary>
    public static class BudgeJsonExtensions
    {
        private static readonly IEqualityComparer KEY_COMPARER = new StableKeyComparer();

        #region FUNCTIONS

        public static string toJson(this Hashtable table, bool prettyPrint = false)
        {
            return JsonConvert.SerializeObject(table, prettyPrint ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Text that is not a JSON object gives null.
        /// </summary>
        public static Hashtable hashtableFromJson(this string json)
        {
            try
            {
                return FromToken(JToken.Parse(json)) as Hashtable;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the value to the entry under the key converted to T and returns true; a missing key or
        /// an entry that does not convert leaves the value as it was and returns false.
        /// </summary>
        public static bool TryGetValue<T>(this Hashtable table, object key, ref T value)
        {
            if (table == null || key == null || !table.ContainsKey(key))
            {
                return false;
            }
            object entry = table[key];
            if (entry is T)
            {
                value = (T)entry;
                return true;
            }
            try
            {
                value = (T)Convert.ChangeType(entry, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception x) when (x is InvalidCastException || x is FormatException || x is OverflowException)
            {
                return false;
            }
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable table = new Hashtable(KEY_COMPARER);
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        table[property.Name] = FromToken(property.Value);
                    }
                    return table;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(FromToken(item));
                    }
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                    return null;
                case JTokenType.Boolean:
                    return token.Value<bool>();
                default:
                    return token.ToString();
            }
        }

        #endregion

        private sealed class StableKeyComparer : IEqualityComparer
        {
            public new bool Equals(object x, object y)
            {
                return object.Equals(x, y);
            }

            public int GetHashCode(object key)
            {
                string text = key as string;
                if (text == null)
                {
                    return key.GetHashCode();
                }
                int hash = 17;
                foreach (char c in text)
                {
                    hash = unchecked(hash * 31 + c);
                }
                return hash;
            }
        }
    }
}
