/*
 * Serializes any object to JSON with Newtonsoft.Json, choosing indentation and non-ASCII escaping
 * from the two flags.
 */
using Newtonsoft.Json;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// Writes Hashtables, lists and values as JSON.
	/// </summary>
	public static class BudgeJson
	{
		public static string jsonEncode(object json, bool prettyPrint, bool escapeNonAscii)
		{
			var settings = new JsonSerializerSettings
			{
				Formatting = prettyPrint ? Formatting.Indented : Formatting.None,
				StringEscapeHandling = escapeNonAscii ? StringEscapeHandling.EscapeNonAscii : StringEscapeHandling.Default
			};
			// A null object is written as the text null.
			return JsonConvert.SerializeObject(json, settings);
		}
	}
}
