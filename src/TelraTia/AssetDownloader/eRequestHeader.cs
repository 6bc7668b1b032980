namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Response headers the downloader reads; RequestHeaderHelper gives their names.
	/// </summary>
	public enum eRequestHeader
	{
		AcceptRanges,
		CacheControl,
		Connection,
		ContentLength,
		ContentType,
		Date,
		ETag,
		LastModified,
		Server,
		Via,
		XAmzCfId,
		XCache
	}
}
