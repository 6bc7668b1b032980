namespace TelraTia.AssetDownloader
{
	/// <summary>
	/// Where development builds take their bundles from (PlayerPrefs "BundleLocation").
	/// </summary>
	public enum eBundleLocation
	{
		ASK,
		CONFIG,
		SERVER
	}
}
