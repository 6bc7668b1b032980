using System.Collections.Generic;
using TelraTia.Telemetry;

namespace TelraTia.AssetDownloader.Telemetry
{
	/// <summary>
	/// Reports downloader issues to the analytics service (EllaRix).
	/// </summary>
	public static class AssetDownloaderTelemetry
	{
		public static void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			EllaRix.LogEvent(eventName, parameters, true);
		}
	}
}
