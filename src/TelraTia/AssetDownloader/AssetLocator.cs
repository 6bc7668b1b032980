/*
 * Builds remote download URLs and local bundle paths for asset files. The static constructor
 * resolves the current platform's name once and forms the prefix "Bundles/<platform>".
 * GetBundlePath, IsBundle and BundleIsForCurrentPlatform test paths against that prefix or against
 * "Bundles". GetRemoteUri forms an https URL from the configured host, the application version and
 * a fixed revision segment.
 */
using System;
using System.IO;
using UnityEngine;

namespace TelraTia.AssetDownloader
{
	public static class AssetLocator
	{
		private const string BUILD_REVISION = "dev";

		private static readonly string PLATFORM_NAME;
		private static readonly string PLATFORM_BUNDLE_DIRECTORY_PREFIX;
		private const string BUNDLE_DIRECTORY = "Bundles";
		private const string PLATFORM_BUNDLE_FORMAT = "Bundles/{0}";

		private const char CHARACTER_PERIOD = '.';

		private static class ConfigKeys
		{
			public const string ROOT = "WEB_REQUEST_PATHS";
			public const string REMOTE_HOST = "remote_host";
		}

		private static class UriScheme
		{
			public const string FILE = "file";
			public const string HTTP = "http";
			public const string HTTPS = "https";
		}

		static AssetLocator()
		{
			PLATFORM_NAME = PlatformDirectoryResolver.GetPlatformName(UnityEngine.Application.platform);
			// For a resolved platform name P, the prefix is "Bundles/P".
			PLATFORM_BUNDLE_DIRECTORY_PREFIX = string.Format(PLATFORM_BUNDLE_FORMAT, PLATFORM_NAME);
		}

		private static string RemoteHost
		{
			get { return AssetDownloaderConfiguration.Instance.RemoteHost; }
		}

		public static string GetRemoteUri(string path)
		{
			string appVersion = Application.version;

			Uri assetUri = new UriBuilder
			{
				Host = RemoteHost,
				Path = string.Format("{0}/{1}/{2}",appVersion, BUILD_REVISION, path),
				Scheme = UriScheme.HTTPS
			}.Uri;

			return assetUri.ToString();
		}

		public static string GetBundlePath(string path)
		{
			// The test uses Contains rather than StartsWith, so the prefix is added only when it
			// appears nowhere in the path. Otherwise it is joined with the platform's path
			// separator.
			if (!path.Contains(PLATFORM_BUNDLE_DIRECTORY_PREFIX))
			{
				path = System.IO.Path.Combine(PLATFORM_BUNDLE_DIRECTORY_PREFIX, path);
			}

			return path;
		}

		public static bool IsBundle(string filePath)
		{
			bool value = false;

			if (!string.IsNullOrEmpty(filePath))
			{
				// Only the leading "Bundles" is checked, so bundles for any platform count, and an
				// empty or null path gives false.
				value = filePath.StartsWith(BUNDLE_DIRECTORY);
			}

			return value;
		}

		public static bool BundleIsForCurrentPlatform(string filename)
		{
			bool value = false;

			if (!string.IsNullOrEmpty(filename))
			{
				value = filename.StartsWith(PLATFORM_BUNDLE_DIRECTORY_PREFIX);
			}

			return value;
		}
	}
}
