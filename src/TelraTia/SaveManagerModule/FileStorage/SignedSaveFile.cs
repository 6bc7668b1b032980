using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelraTia.SaveManagerModule.FileStorage
{
    /// <summary>
    /// A save file in plain JSON signed with HMAC-SHA256 under a key (SaveManager passes the device
    /// id). The first line holds the signature, the rest the data; Load throws
    /// InvalidSignatureException when they do not match. Values keep their type: ints, floats and
    /// strings read back only as what they were saved as.
    /// </summary>
    public class SignedSaveFile : ISaveFile
    {
        #region FIELDS

        private readonly string m_Path;
        private readonly byte[] m_Key;
        private Hashtable m_Data = new Hashtable();

        #endregion

        #region FUNCTIONS

        public SignedSaveFile(string path, string key)
        {
            m_Path = path;
            m_Key = Encoding.UTF8.GetBytes(key ?? string.Empty);
        }

        /// <summary>
        /// Reads the file; a missing file is an empty save.
        /// </summary>
        public void Load()
        {
            m_Data = new Hashtable();
            if (!File.Exists(m_Path))
            {
                return;
            }

            string text = File.ReadAllText(m_Path);
            int lineEnd = text.IndexOf('\n');
            string signature = lineEnd < 0 ? text : text.Substring(0, lineEnd);
            string json = lineEnd < 0 ? string.Empty : text.Substring(lineEnd + 1);
            if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(signature), Encoding.ASCII.GetBytes(Sign(json))))
            {
                throw new InvalidSignatureException("The signature of " + m_Path + " does not match its content.");
            }

            foreach (JProperty property in JObject.Parse(json).Properties())
            {
                m_Data[property.Name] = ((JValue)property.Value).Value;
            }
        }

        public void Save()
        {
            string json = JsonConvert.SerializeObject(m_Data);
            Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
            File.WriteAllText(m_Path, Sign(json) + "\n" + json);
        }

        public void Save(string key, object value)
        {
            m_Data[key] = value;
        }

        /// <summary>
        /// Takes every entry of the given data into this file (written on the next Save).
        /// </summary>
        public void SetSignedData(Hashtable data)
        {
            foreach (DictionaryEntry entry in data)
            {
                m_Data[entry.Key] = entry.Value;
            }
        }

        public T Load<T>(string key, T defaultValue)
        {
            object value = m_Data[key];
            if (value is T)
            {
                return (T)value;
            }
            // JSON gives back ints as long and floats as double.
            if (typeof(T) == typeof(int) && value is long)
            {
                return (T)(object)(int)(long)value;
            }
            if (typeof(T) == typeof(float) && value is double)
            {
                return (T)(object)(float)(double)value;
            }
            return defaultValue;
        }

        public bool ContainsKey(string key)
        {
            return key != null && m_Data.ContainsKey(key);
        }

        public void Remove(string key)
        {
            m_Data.Remove(key);
        }

        private string Sign(string json)
        {
            using (HMACSHA256 hmac = new HMACSHA256(m_Key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
            }
        }

        #endregion
    }
}
