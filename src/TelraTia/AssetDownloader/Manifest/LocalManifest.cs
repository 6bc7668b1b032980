using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Utilities;
using System.Collections.Generic;
using System.IO;

namespace TelraTia.AssetDownloader.Manifest
{
	public class LocalManifest : Manifest
	{
		#region Class Members

		#region Constants

		private const string FILENAME = "Local.json";

		private const string DEBUDGE_TAG = "LocalManifest";

		#endregion

		#region Statics

		/// <summary>
		/// Dirty flag: Save writes to disk only after Add, Remove or Update has changed the cache.
		/// </summary>
		private bool m_CacheChanged;

		#endregion

		protected override string LocalFileName { get { return FILENAME; } }

		protected string DebudgeTag { get { return DEBUDGE_TAG; } }

		/// <summary>
		/// Gets the <see cref="TelraTia.AssetDownloader.Manifest.LocalManifest"/> with the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public LocalManifestData this[string path]
		{
			get
			{
				LocalManifestData data = null;

				if (m_ManifestInternal.ContainsKey(path))
				{
					data = (LocalManifestData)m_ManifestInternal[path];
				}

				return data;
			}
		}

		/// <summary>
		/// Gets the active download count.
		/// </summary>
		/// <value>The active download count.</value>
		public int ActiveDownloadCount { get { return GetActiveDownloads().Count; } }

		/// <summary>
		/// Add the specified path and data.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="data">Data.</param>
		/// <param name="saveImmediate">If set to <c>true</c> save immediate.</param>
		public void Add(string path, LocalManifestData data, bool saveImmediate = false)
		{
			Log("Adding " + path);

			// Dictionary.Add throws if the path is already present; use Update to replace an
			// entry.
			m_ManifestInternal.Add(path, data);
			m_CacheChanged = true;

			if (saveImmediate)
			{
				Save();
			}
		}

		/// <summary>
		/// Add the specified path and data.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="data">Data.</param>
		/// <param name="saveImmediate">If set to <c>true</c> save immediate.</param>
		public void Add(string path, ManifestData data, bool saveImmediate = false)
		{
			LocalManifestData local = new LocalManifestData();
			local.Update(data);

			Add(path, local, saveImmediate);
		}

		/// <summary>
		/// Adds from server manifest.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="saveImmediate">If set to <c>true</c> save immediate.</param>
		public void AddFromServerManifest(string path, bool saveImmediate = false)
		{
			if (ManifestManager.ServerManifest.Contains(path))
			{
				ManifestData serverManifestData = ManifestManager.ServerManifest[path];

				if (serverManifestData != null)
				{
					Add(path, serverManifestData, saveImmediate);
				}
			}
		}

		/// <summary>
		/// Remove the specified file located at path.
		/// </summary>
		/// <param name="path">Path.</param>
		public void Remove(string path, bool saveImmediate = false)
		{
			Log("Removing " + path);

			if (m_ManifestInternal.ContainsKey(path))
			{
				m_ManifestInternal.Remove(path);
			}

			// Deletes the downloaded file from disk even when the path was not in the manifest.
			Files.PersistentAssets.Delete(path);

			m_CacheChanged = true;

			if (saveImmediate)
			{
				Save();
			}
		}

		/// <summary>
		/// Update the specified path and data.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="data">Data.</param>
		public void Update(string path, LocalManifestData data, bool saveImmediate = false)
		{
			if (data != null)
			{
				m_ManifestInternal[path] = data;
				// Storing an entry marks it as present on disk, whatever its flag was before.
				data.Exists = true;
				m_CacheChanged = true;

				if (saveImmediate)
				{
					Save();
				}
			}
		}

		/// <summary>
		/// Marks the cache changed after an entry's flags were set in place, so Save writes them.
		/// </summary>
		public void SetChanged()
		{
			m_CacheChanged = true;
		}

		/// <summary>
		/// Save this instance.
		/// </summary>
		public void Save()
		{
			if (m_CacheChanged)
			{
				string fullPath = Files.PersistentAssets.RelativeToAbsolutePath(this.LocalFileName);
				EnsureDirectoryExists(fullPath);
				File.WriteAllText(fullPath, ToJSON());

				Log("Saving");

				m_CacheChanged = false;
			}
		}

		#region Internal

		/// <summary>
		/// Creates the <see cref="TelraTia.AssetDownloader.Manifest.ManifestData"/>.
		/// </summary>
		/// <returns>The data.</returns>
		protected override ManifestData CreateData()
		{
			return new LocalManifestData();
		}

		/// <summary>
		/// Ensures the directory exists.
		/// </summary>
		/// <param name="filename">Filename.</param>
		private static void EnsureDirectoryExists(string filename)
		{
			FileInfo info = new FileInfo(filename);
			// Without this step, WriteAllText would throw on first run if the persistent folder
			// does not exist yet.
			if (!Directory.Exists(info.Directory.FullName))
			{
				Directory.CreateDirectory(info.Directory.FullName);
			}
		}

		/// <summary>
		/// Gets the active downloads.
		/// </summary>
		/// <returns>The active downloads.</returns>
		private List<LocalManifestData> GetActiveDownloads()
		{
			List<LocalManifestData> downloads = new List<LocalManifestData>();

			foreach (var path in this)
			{
				var data = this[path];

				if (data != null)
				{
					if (data.Downloading)
					{
						downloads.Add(data);
					}
				}
			}

			return downloads;
		}

		#endregion

		#region Debug

		private void Log(string message)
		{
			Debudge.Log(DebudgeTag, message);
		}

		#endregion

		#endregion
	}
}
