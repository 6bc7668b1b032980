using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// Reads JSON text as Hashtables (objects), ArrayLists (arrays) and plain values.
	/// </summary>
	public static class BudgeJsonExtensions
	{
		/// <summary>
		/// The object the text holds, or null when it is not a JSON object.
		/// </summary>
		public static Hashtable hashtableFromJson(this string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			return ToValue(JToken.Parse(json)) as Hashtable;
		}

		private static object ToValue(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var table = new Hashtable();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						table[property.Name] = ToValue(property.Value);
					}
					return table;
				case JTokenType.Array:
					return new ArrayList(token.Select(ToValue).ToList());
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
