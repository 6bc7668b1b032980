namespace TelraTia.JsonUtilities
{
	/// <summary>
	/// Reads JSON text; text that is not a JSON object gives null.
	/// </summary>
	public static class SolnoLin
	{
		public static object jsonDecode(string json)
		{
			return json.hashtableFromJson();
		}
	}
}
