/*
 * Creates download requests by cloning one prototype per file extension. The prototypes are found
 * once, by scanning this assembly for concrete types marked with AssetRequestAttribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TelraTia.AssetDownloader.Requests
{
	/// <summary>
	/// Makes the request for a path from the prototype registered for its extension with
	/// [AssetRequest]; null for an extension no request supports.
	/// </summary>
	public static class RequestFactory
	{
		private static Dictionary<string, AssetDownloadRequest> m_Prototypes;

		public static AssetDownloadRequest CreateRequest(string relativePath)
		{
			AssetDownloadRequest prototype;
			// The extension is lowercased, so only lowercase registrations can ever match. A path
			// with no extension looks up an empty string.
			if (Prototypes.TryGetValue(Path.GetExtension(relativePath).ToLowerInvariant(), out prototype))
			{
				return prototype.Clone(relativePath);
			}
			return null;
		}

		public static T CreateRequest<T>(string relativePath) where T : AssetDownloadRequest
		{
			return CreateRequest(relativePath) as T;
		}

		private static Dictionary<string, AssetDownloadRequest> Prototypes
		{
			get
			{
				if (m_Prototypes == null)
				{
					m_Prototypes = new Dictionary<string, AssetDownloadRequest>();
					foreach (Type type in typeof(RequestFactory).Assembly.GetTypes())
					{
						var attribute = type.GetCustomAttribute<AssetRequestAttribute>();
						if (attribute != null && !type.IsAbstract)
						{
							// Each marked type needs a constructor that takes one string. The
							// prototype gets an empty one, and real paths come in through Clone.
							var prototype = (AssetDownloadRequest)Activator.CreateInstance(type, string.Empty);
							foreach (string extension in attribute.SupportedExtensions)
							{
								// An extension claimed by two types goes to whichever one GetTypes
								// lists last.
								m_Prototypes[extension] = prototype;
							}
						}
					}
				}
				return m_Prototypes;
			}
		}
	}
}
