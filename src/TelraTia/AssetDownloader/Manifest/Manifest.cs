using TelraTia.JsonUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TelraTia.AssetDownloader.Manifest
{
	[Serializable]
	public abstract class Manifest : IEnumerable<string>
	{
		#region Static Members

		protected Dictionary<string, ManifestData> m_ManifestInternal;

		#endregion

		#region Constructors

		protected Manifest()
		{
		}

		#endregion

		#region Class Members

		#region Properties

		protected abstract string LocalFileName { get; }

		#endregion

		#region Indexers

		/// <summary>
		/// Gets the <see cref="TelraTia.AssetDownloader.Manifest.Manifest"/> with the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public ManifestData this[string path]
		{
			get
			{
				// Returns null, not an exception, for an unknown path; callers must check for
				// null.
				return m_ManifestInternal.ContainsKey(path) ? m_ManifestInternal[path] : null;
			}
		}

		#endregion

		/// <summary>
		/// Gets the file path.
		/// </summary>
		/// <value>The file path.</value>
		public string FilePath { get { return Path.Combine(ManifestManager.PersistentDataPath, LocalFileName); } }

		#region Public

		#region Static

		/// <summary>
		/// Froms the JSON.
		/// </summary>
		/// <returns>The JSON.</returns>
		/// <param name="json">Json.</param>
		public static T FromJSON<T>(string json) where T : Manifest, new()
		{
			T instance = new T();
			instance.ParseJSON(json);

			return instance;
		}

		/// <summary>
		/// Create this instance.
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T Create<T>() where T : Manifest, new()
		{
			T instance = new T();
			instance.m_ManifestInternal = new Dictionary<string, ManifestData>();

			return instance;
		}

		/// <summary>
		/// Creates the or load.
		/// </summary>
		/// <returns>The or load.</returns>
		public static T CreateOrLoad<T>() where T : Manifest, new()
		{
			T instance = Create<T>();

			// A missing or empty file gives an empty manifest rather than an error.
			if (File.Exists(instance.FilePath))
			{
				string json = File.ReadAllText(instance.FilePath);

				if (!string.IsNullOrEmpty(json))
				{
					// Replaces the instance made by Create; ParseJSON sets up its own dictionary,
					// so the one from Create is dropped.
					instance = FromJSON<T>(json);
				}
			}

			return instance;
		}

		#endregion

		/// <summary>
		/// To the JSON.
		/// </summary>
		/// <returns>The JSON.</returns>
		public string ToJSON()
		{
			Hashtable ht = new Hashtable();

			foreach (KeyValuePair<string, ManifestData> pair in m_ManifestInternal)
			{
				ManifestData data = pair.Value;

				if (data != null)
				{
					ht.Add(pair.Key, data.ToHashtable());
				}
				else
				{
					Debug.Log("ManifestData is null!");
				}
			}

			return BudgeJson.jsonEncode(ht, true, true);
		}

		/// <summary>
		/// Gets the hash.
		/// </summary>
		/// <returns>The hash.</returns>
		/// <param name="path">Path.</param>
		public string GetHash(string path)
		{
			string hash = string.Empty;

			if (m_ManifestInternal != null && m_ManifestInternal.Keys.Contains(path))
			{
				ManifestData data = m_ManifestInternal[path];

				if (data != null)
				{
					hash = data.Hash;
				}
			}

			return hash;
		}

		/// <summary>
		/// Contains the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public bool Contains(string path)
		{
			return m_ManifestInternal != null && m_ManifestInternal.ContainsKey(path);
		}

		#region Internal

		/// <summary>
		/// Creates the <see cref="TelraTia.AssetDownloader.Manifest.ManifestData"/>.
		/// </summary>
		/// <returns>The data.</returns>
		protected virtual ManifestData CreateData()
		{
			return new ManifestData();
		}

		#endregion

		#endregion

		#endregion

		#region Internal

		private void ParseJSON(string json)
		{
			m_ManifestInternal = new Dictionary<string, ManifestData>();

			var ht = BudgeJsonExtensions.hashtableFromJson(json);

			foreach (DictionaryEntry entry in ht)
			{
				var data = entry.Value as Hashtable;

				if (data != null)
				{
					// CreateData lets subclasses supply their own entry type, so the local
					// manifest parses into LocalManifestData.
					var manifestData = this.CreateData();
					manifestData.ParseHashtable(data);
					m_ManifestInternal.Add(entry.Key.ToString(), manifestData);
				}
			}
		}

		#endregion

		#region IEnumerable implementation

		public IEnumerator<string> GetEnumerator()
		{
			// Takes a sorted snapshot of the keys, which gives a stable order and lets callers add
			// or remove entries while they iterate.
			var keys = m_ManifestInternal.Keys.ToList();
			keys.Sort();

			for (int i = 0; keys.Count > i; i++)
			{
				yield return keys[i];
			}
		}

		#endregion

		#region IEnumerable implementation

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
