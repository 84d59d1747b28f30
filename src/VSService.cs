/// <summary>
/// Holds the JSON codec of the VS server layer (MiniJSON: objects come back as
/// Dictionary&lt;string,object&gt;, arrays as List&lt;object&gt;, integers as long, other numbers as double).
/// </summary>
public static class VSService
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return FLIP.MiniJSON.Json.Serialize(obj);
		}

		public static object Deserialize(string json)
		{
			return FLIP.MiniJSON.Json.Deserialize(json);
		}
	}
}
