namespace TelraTia.AssetDownloader.FileIO
{
	/// <summary>
	/// The two places an asset can be: downloaded (persistent) or shipped with the app (streaming).
	/// A downloaded copy wins.
	/// </summary>
	public static class Files
	{
		private static readonly PersistentAssets m_PersistentAssets = new PersistentAssets();
		private static readonly StreamingAssets m_StreamingAssets = new StreamingAssets();

		public static PersistentAssets PersistentAssets
		{
			get { return m_PersistentAssets; }
		}

		public static StreamingAssets StreamingAssets
		{
			get { return m_StreamingAssets; }
		}

		public static bool Exists(string relativePath)
		{
			return m_PersistentAssets.Exists(relativePath) || m_StreamingAssets.Exists(relativePath);
		}

		/// <summary>
		/// The absolute path of the copy to read, or empty when there is none.
		/// </summary>
		public static string GetLocalPath(string relativePath)
		{
			if (m_PersistentAssets.Exists(relativePath))
			{
				return m_PersistentAssets.RelativeToAbsolutePath(relativePath);
			}
			if (m_StreamingAssets.Exists(relativePath))
			{
				return m_StreamingAssets.RelativeToAbsolutePath(relativePath);
			}
			return string.Empty;
		}
	}
}
