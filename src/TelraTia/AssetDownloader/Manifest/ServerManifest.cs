/*
 * Manifest whose local file name is fixed to Manifest.json.
 */
using System;

namespace TelraTia.AssetDownloader.Manifest
{
	[Serializable]
	public class ServerManifest : Manifest
	{
		public const string FILENAME = "Manifest.json";

		protected override string LocalFileName
		{
			get
			{
				return FILENAME;
			}
		}
	}
}
