using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// A JSON object read from a file, with typed lookups that fall back to a default.
	/// </summary>
	public class JSONFile : ScriptableObject
	{
		private Hashtable m_Content = new Hashtable();

		/// <summary>
		/// Reads the file; a missing or unreadable file leaves the content empty.
		/// </summary>
		public void Initialize(string path)
		{
			m_Content = (File.Exists(path) ? File.ReadAllText(path).hashtableFromJson() : null) ?? new Hashtable();
		}

		public string GetStringValue(string key, string defaultValue)
		{
			return m_Content.ContainsKey(key) && m_Content[key] != null ? m_Content[key].ToString() : defaultValue;
		}

		public object GetObjectValue(string key, object defaultValue)
		{
			return m_Content.ContainsKey(key) ? m_Content[key] : defaultValue;
		}

		public IEnumerable<string> GetAllKeys()
		{
			foreach (object key in m_Content.Keys)
			{
				yield return key.ToString();
			}
		}
	}
}
