using System.Collections;
using TelraTia.AssetDownloader.FileIO;
using TelraTia.AssetDownloader.Manifest;
using TelraTia.JsonUtilities;

namespace TelraTia.AssetDownloader.Requests
{
	/// <summary>
	/// A downloaded ".manifest" file: it names one content file and the MD5 that file must have,
	/// as JSON: {"path": "Data/pack.json", "hash": "md5hex"}.
	/// </summary>
	public class ManifestEntry
	{
		#region Fields

		private const string PATH_KEY = "path";
		private const string HASH_KEY = "hash";

		private readonly string m_RelativePath;
		private readonly string m_Hash;

		#endregion

		#region Properties

		public string RelativePath
		{
			get { return m_RelativePath; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The entry in the downloaded file at the relative path, or null when there is no such file
		/// or it names no content.
		/// </summary>
		public static ManifestEntry LoadFromDisk(string relativePath)
		{
			if (!Files.PersistentAssets.Exists(relativePath))
			{
				return null;
			}

			Hashtable json = Files.PersistentAssets.ReadAllText(relativePath).hashtableFromJson();
			return json != null && json[PATH_KEY] != null ? new ManifestEntry((string)json[PATH_KEY], (string)json[HASH_KEY]) : null;
		}

		/// <summary>
		/// The content has to be fetched when its downloaded copy is missing or has another hash.
		/// </summary>
		public bool RequiresContentDownload()
		{
			return CryptographyHelper.MD5(Files.PersistentAssets.RelativeToAbsolutePath(m_RelativePath)) != m_Hash;
		}

		/// <summary>
		/// Records the content in Local.json with this entry's hash, as not on disk.
		/// </summary>
		public void OverwriteAssetManifest()
		{
			LocalManifestData data = new LocalManifestData();
			data.ParseHashtable(new Hashtable { { HASH_KEY, m_Hash } });
			ManifestManager.LocalManifest.Remove(m_RelativePath);
			ManifestManager.LocalManifest.Add(m_RelativePath, data, true);
		}

		public static bool operator ==(ManifestEntry lhs, ManifestEntry rhs)
		{
			if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
			{
				return ReferenceEquals(lhs, rhs);
			}

			return lhs.m_RelativePath == rhs.m_RelativePath && lhs.m_Hash == rhs.m_Hash;
		}

		public static bool operator !=(ManifestEntry lhs, ManifestEntry rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			return this == obj as ManifestEntry;
		}

		public override int GetHashCode()
		{
			return (m_RelativePath + m_Hash).GetHashCode();
		}

		#endregion

		#region Constructors

		private ManifestEntry(string relativePath, string hash)
		{
			m_RelativePath = relativePath;
			m_Hash = hash;
		}

		#endregion
	}
}
