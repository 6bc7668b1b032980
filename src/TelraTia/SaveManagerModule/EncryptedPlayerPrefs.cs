using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace TelraTia.SaveManagerModule
{
    /// <summary>
    /// String values kept encrypted (SaveEncryption) in PlayerPrefs, under a hash of their key.
    /// </summary>
    public static class EncryptedPlayerPrefs
    {
        #region FUNCTIONS

        public static void SetValue(string key, string value)
        {
            PlayerPrefs.SetString(StoredKey(key), Convert.ToBase64String(SaveEncryption.Encrypt(value ?? string.Empty)));
        }

        /// <summary>
        /// Null when the key holds no value, or one that does not decrypt on this device.
        /// </summary>
        public static string GetValue(string key)
        {
            string stored = PlayerPrefs.GetString(StoredKey(key), null);
            if (stored == null)
            {
                return null;
            }
            try
            {
                return SaveEncryption.Decrypt(Convert.FromBase64String(stored));
            }
            catch (Exception x) when (x is FormatException || x is CryptographicException || x is ArgumentException)
            {
                return null;
            }
        }

        public static void RemoveKey(string key)
        {
            PlayerPrefs.DeleteKey(StoredKey(key));
        }

        private static string StoredKey(string key)
        {
            return "EPP_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
        }

        #endregion
    }
}
