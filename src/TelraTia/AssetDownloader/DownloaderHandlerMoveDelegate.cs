namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Moves a finished download from its working path to its final path.
	/// </summary>
	public delegate void DownloaderHandlerMoveDelegate(string source, string destination);
}
