using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TelraTia.CloudStorage
{
    /// <summary>
    /// The player's cloud save. The cloud service is not rebuilt: the cloud copy is a local file
    /// ("Cloud/CloudSave.json" under Application.persistentDataPath), read by Init and written by
    /// Sync. Values keep their type: a key saved as an int reads as the default when asked as a
    /// float or a string.
    /// </summary>
    public class CloudStorage
    {
        #region FIELDS

        private Hashtable m_Values = new Hashtable();

        #endregion

        #region PROPERTIES

        private static string CloudFilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Cloud", "CloudSave.json"); }
        }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Reads the cloud copy.
        /// </summary>
        public void Init()
        {
            m_Values = new Hashtable();
            if (File.Exists(CloudFilePath))
            {
                foreach (JProperty property in JObject.Parse(File.ReadAllText(CloudFilePath)).Properties())
                {
                    m_Values[property.Name] = ((JValue)property.Value).Value;
                }
            }
        }

        /// <summary>
        /// Sends the values saved since the last sync to the cloud copy.
        /// </summary>
        public void Sync()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CloudFilePath));
            File.WriteAllText(CloudFilePath, JsonConvert.SerializeObject(m_Values));
        }

        public void Save(string key, int value)
        {
            m_Values[key] = (long)value;
        }

        public void Save(string key, float value)
        {
            m_Values[key] = (double)value;
        }

        public void Save(string key, string value)
        {
            m_Values[key] = value;
        }

        public int Load(string key, int defaultValue)
        {
            object value = m_Values[key];
            return value is long ? (int)(long)value : defaultValue;
        }

        public float Load(string key, float defaultValue)
        {
            object value = m_Values[key];
            return value is double ? (float)(double)value : defaultValue;
        }

        public string Load(string key, string defaultValue)
        {
            string value = m_Values[key] as string;
            return value ?? defaultValue;
        }

        /// <summary>
        /// Deletes every value of the player's cloud account.
        /// </summary>
        public void ClearCloudAccount()
        {
            m_Values.Clear();
            File.Delete(CloudFilePath);
        }

        #endregion
    }
}
