/*
 * Keeps HTTP request headers as a name-to-values map and flattens it into one string per name for
 * a web request. The constructor first loads the configured signed cookie pairs under the Cookie
 * name. Add, Remove and Clear then edit the map, and Add keeps each value at most once per name.
 * Each read of Headers builds a new dictionary, joining Cookie values with ";" and other values
 * with ",".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelraTia.AssetDownloader
{
	internal class AssetDownloadRequestHeaders
	{
		private const string COOKIE_VALUE_DELIMITER = ";";
		private const string HEADER_VALUE_DELIMITER = ",";

		/// <summary>
		/// Values keep their insertion order, which is the order they appear in the joined header
		/// string.
		/// </summary>
		private readonly IDictionary<string, List<string>> m_Headers = new Dictionary<string, List<string>>();

		internal class Keys
		{
			public const string COOKIE = "Cookie";
		}

		public AssetDownloadRequestHeaders()
		{
			// This runs before any caller can add values, so the configured cookie pairs always
			// come first in the Cookie header.
			AddCloudFrontCookie();
		}

		public IDictionary<string, string> Headers
		{
			// A new dictionary is built on every read, so changes made to the returned dictionary
			// do not reach the stored headers.
			get { return GetHeaders();}
		}

		public void Add(string name, string value)
		{
			if (m_Headers.ContainsKey(name))
			{
				List<string> values = m_Headers[name];

				// The default string comparison is ordinal and case-sensitive, so "a=1" added
				// twice is kept once, while "A=1" is kept as a separate value.
				if (!values.Contains(value))
				{
					values.Add(value);
				}
			}
			else
			{
				m_Headers[name] = new List<string> { value };
			}
		}

		public void Clear()
		{
			foreach (List<string> valuesList in m_Headers.Values)
			{
				valuesList.Clear();
			}

			m_Headers.Clear();
		}

		public void Remove(string name)
		{
			if (m_Headers.ContainsKey(name))
			{
				m_Headers.Remove(name);
			}
		}

		public void Remove(string name, string value)
		{
			if (m_Headers.ContainsKey(name))
			{
				List<string> values = m_Headers[name];
				values.Remove(value);

				// Removing the last value also drops the name, so Headers never emits a name with
				// an empty string.
				if (values.Count == 0)
				{
					m_Headers.Remove(name);
				}
			}
		}

		// Private Methods
		private void AddCloudFrontCookie()
		{
			string[] signedCookiePairs = AssetDownloaderConfiguration.Instance.SignedCookiePairs;

			// A null configuration array leaves the headers with no Cookie entry.
			if (signedCookiePairs != null)
			{
				for (int i = 0; i < signedCookiePairs.Length; i++)
				{
					this.Add(Keys.COOKIE, signedCookiePairs[i]);
				}
			}
		}

		private IDictionary<string, string> GetHeaders()
		{
			IDictionary<string, string> headers = new Dictionary<string, string>();

			foreach (var kvp in m_Headers)
			{
				string key = kvp.Key;
				List<string> values = kvp.Value;

				// For the values "a=1" and "b=2", a Cookie header becomes "a=1;b=2" and any other
				// header becomes "a=1,b=2", with no spaces in either.
				if (key == Keys.COOKIE)
				{
					headers[key] = GetCookieValueString(values);
				}
				else
				{
					headers[key] = GetHeaderValueString(values);
				}
			}

			return headers;
		}

		private static string GetHeaderValueString(List<string> values)
		{
			return string.Join(HEADER_VALUE_DELIMITER, values.ToArray());
		}

		/// <summary>
		/// Gives the same result as joining with ";": there is no separator after the last value,
		/// and an empty list gives an empty string.
		/// </summary>
		private static string GetCookieValueString(List<string> values)
		{
			StringBuilder stringBuilder = new StringBuilder();

			for (int i = 0; i < values.Count; i++)
			{
				stringBuilder.Append(values[i]);

				if (i < values.Count - 1)
				{
					stringBuilder.Append(COOKIE_VALUE_DELIMITER);
				}
			}

			return stringBuilder.ToString();
		}
	}
}
