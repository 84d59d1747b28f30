// Stand-in for FLIP.MiniJSON, on Newtonsoft.Json: Serialize writes IDictionary as objects and IList as arrays;
// Deserialize gives objects as Dictionary<string,object>, arrays as List<object>, whole numbers as long, other
// numbers as double (MiniJSON's types), null for text that is not JSON.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FLIP.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
				return Plain(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Plain(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)t).Properties()) d[p.Name] = Plain(p.Value);
					return d;
				case JTokenType.Array:
					List<object> l = new List<object>();
					foreach (JToken e in (JArray)t) l.Add(Plain(e));
					return l;
				case JTokenType.Integer:
					return t.ToObject<long>();
				case JTokenType.Float:
					return t.ToObject<double>();
				case JTokenType.Null:
					return null;
				default:
					return ((JValue)t).Value;
			}
		}
	}
}
