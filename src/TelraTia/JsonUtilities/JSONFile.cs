using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// A JSON object read from a file or a bundled config, with typed lookups that fall back to a
	/// default. Numbers come as double.
	/// </summary>
	public class JSONFile : ScriptableObject
	{
		private const string RESOURCES_FOLDER = "Configs/";

		private Hashtable m_Content = new Hashtable();

		public Hashtable Values { get { return m_Content; } }

		/// <summary>
		/// The Resources path of the config named key; the readable flag only chose the file format
		/// the editor wrote.
		/// </summary>
		public static string DefaultPathWithKey(string key, bool isHumanReadable = false)
		{
			return RESOURCES_FOLDER + key;
		}

		/// <summary>
		/// Reads the file, else the bundled config (Resources) at that path; a missing or unreadable
		/// one leaves the content empty.
		/// </summary>
		public void Initialize(string path)
		{
			TextAsset asset = File.Exists(path) ? null : Resources.Load<TextAsset>(path);
			ParseFromString(File.Exists(path) ? File.ReadAllText(path) : asset != null ? asset.text : null);
		}

		/// <summary>
		/// Text that is not a JSON object leaves the content empty.
		/// </summary>
		public void ParseFromString(string json)
		{
			m_Content = (json != null ? json.hashtableFromJson() : null) ?? new Hashtable();
		}

		public bool ContainsKey(string key)
		{
			return m_Content.ContainsKey(key);
		}

		public int GetIntValue(string key, int defaultValue = 0)
		{
			m_Content.TryGetValue(key, ref defaultValue);
			return defaultValue;
		}

		public string GetStringValue(string key, string defaultValue)
		{
			return m_Content.ContainsKey(key) && m_Content[key] != null ? m_Content[key].ToString() : defaultValue;
		}

		public object GetObjectValue(string key, object defaultValue = null)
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
