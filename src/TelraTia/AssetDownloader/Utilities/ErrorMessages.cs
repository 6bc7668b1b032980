/*
 * Maps download failure reasons to localization keys and returns the localized text from
 * LocalizationManager. The table is built once in the static constructor. Any reason without its
 * own entry uses the key for NONE.
 */
using System.Collections.Generic;
using TelraTia.AssetDownloader;

namespace TelraTia.AssetDownloader.Utilities
{
	static class ErrorMessages
	{
		private static readonly IDictionary<eFailReason, string> ERROR_MESSAGES;

		internal static string GetDownloadFailureErrorMessage(eFailReason reason)
		{
			string errorMsgKey = GetErrorMessageKey(reason);
			return LocalizationManager.Instance.GetLocalizedString(errorMsgKey);
		}

		internal static string GetErrorMessageKey(eFailReason reason)
		{
			// Any reason that has no entry, such as a value added to the enum later, resolves to
			// "ERROR_UNEXPECTED".
			if (ERROR_MESSAGES.ContainsKey(reason))
			{
				return ERROR_MESSAGES[reason];
			}

			return ERROR_MESSAGES[eFailReason.NONE];
		}

		static ErrorMessages()
		{
			var dict = new Dictionary<eFailReason, string>();

			dict.Add(eFailReason.NONE, "ERROR_UNEXPECTED");
			dict.Add(eFailReason.CANCELLED, "ERROR_DOWNLOAD_CANCELLED");
			dict.Add(eFailReason.CANNOT_CONNECT_TO_INTERNET, "ERROR_NO_INTERNET");
			dict.Add(eFailReason.DISK_FULL, "ERROR_DISK_FULL");
			dict.Add(eFailReason.INVALID_RESPONSE, "ERROR_RETRIEVE_CONTENT");
			dict.Add(eFailReason.TIME_OUT, "ERROR_DOWNLOAD_TIMEOUT");

			// The field is assigned only after the table is fully filled, so readers never see a
			// partial map.
			ERROR_MESSAGES = dict;
		}
	}
}
