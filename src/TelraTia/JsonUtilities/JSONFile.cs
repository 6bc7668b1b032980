using System.Collections;
using UnityEngine;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// A JSON config file as a ScriptableObject: Initialize reads Resources/&lt;path&gt;.json into
    /// Values (numbers come as double); ParseFromString replaces them with another text.
    /// </summary>
    public class JSONFile : ScriptableObject
    {
        private const string RESOURCES_FOLDER = "Configs/";

        private Hashtable m_Values = new Hashtable();

        public Hashtable Values { get { return m_Values; } }

        /// <summary>
        /// The Resources path of the config named key; the readable flag only chose the file format
        /// the editor wrote.
        /// </summary>
        public static string DefaultPathWithKey(string key, bool isHumanReadable = false)
        {
            return RESOURCES_FOLDER + key;
        }

        public void Initialize(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            m_Values = new Hashtable();
            if (asset != null)
            {
                ParseFromString(asset.text);
            }
        }

        /// <summary>
        /// Text that is not a JSON object leaves the file empty.
        /// </summary>
        public void ParseFromString(string json)
        {
            m_Values = json.hashtableFromJson() ?? new Hashtable();
        }

        public bool ContainsKey(string key)
        {
            return m_Values.ContainsKey(key);
        }

        public ICollection GetAllKeys()
        {
            return m_Values.Keys;
        }

        public int GetIntValue(string key, int defaultValue = 0)
        {
            m_Values.TryGetValue(key, ref defaultValue);
            return defaultValue;
        }

        public string GetStringValue(string key, string defaultValue = null)
        {
            m_Values.TryGetValue(key, ref defaultValue);
            return defaultValue;
        }

        public object GetObjectValue(string key, object defaultValue = null)
        {
            return m_Values.ContainsKey(key) ? m_Values[key] : defaultValue;
        }
    }
}
