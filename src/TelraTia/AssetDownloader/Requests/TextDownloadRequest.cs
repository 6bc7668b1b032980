using System.IO;

namespace TelraTia.AssetDownloader.Requests
{
	[AssetRequest(".json")]
	[System.Diagnostics.DebuggerDisplay("Text Request: {m_RelativePath}")]
	public class TextDownloadRequest : AssetDownloadRequest<string>
	{
		public TextDownloadRequest(string relativePath) : base(relativePath)
		{
		}

		/// <summary>
		/// The text of the downloaded file, or null while there is none.
		/// </summary>
		public override string GetRequestContents()
		{
			string localPath = GetPersistentUri();
			return File.Exists(localPath) ? File.ReadAllText(localPath) : null;
		}

		public override AssetDownloadRequest Clone(string relativePath)
		{
			return new TextDownloadRequest(relativePath);
		}
	}
}
