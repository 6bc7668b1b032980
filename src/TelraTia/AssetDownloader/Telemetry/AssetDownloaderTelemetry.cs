using System.Collections.Generic;
using System.Linq;

namespace TelraTia.AssetDownloader.Telemetry
{
	/// <summary>
	/// Reports downloader issues; here they go to the log.
	/// </summary>
	public static class AssetDownloaderTelemetry
	{
		private const string DEBUDGE_TAG = "AssetDownloaderTelemetry";

		public static void LogEvent(string eventName, IDictionary<string, string> parameters)
		{
			string details = parameters == null ? string.Empty : string.Join(", ", parameters.Select(pair => pair.Key + "=" + pair.Value));
			Debudge.LogFormat(DEBUDGE_TAG, "{0} {1}", eventName, details);
		}
	}
}
