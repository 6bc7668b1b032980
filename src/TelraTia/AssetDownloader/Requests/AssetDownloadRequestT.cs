namespace TelraTia.AssetDownloader.Requests
{
	/// <summary>
	/// A download request whose finished file is read back as a T.
	/// </summary>
	public abstract class AssetDownloadRequest<T> : AssetDownloadRequest
	{
		protected AssetDownloadRequest(string relativePath) : base(relativePath)
		{
		}

		public abstract T GetRequestContents();
	}
}
