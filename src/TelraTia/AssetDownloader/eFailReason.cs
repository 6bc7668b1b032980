namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Why a download request failed; NONE while it has not.
	/// </summary>
	public enum eFailReason
	{
		NONE,
		CANCELLED,
		CANNOT_CONNECT_TO_INTERNET,
		DISK_FULL,
		INVALID_RESPONSE,
		INVALID_REQUEST,
		TIME_OUT,
		MANIFEST_OFFLINE_REQUIRES_DOWNLOAD
	}
}
