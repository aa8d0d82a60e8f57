// Stand-in for Prime31's Json helper (Json.decode, JsonObject). Decoding is handed on to
// Newtonsoft.Json and its tokens are turned into the plain values the game casts to: objects as
// JsonObject (a Dictionary<string, object>), arrays as List<object>, whole numbers as long, other
// numbers as double, and bool, string or null. Text that is not JSON decodes to null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prime31
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public static class Json
	{
		public static object decode(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					return plain(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new JsonObject();
					foreach (JProperty p in ((JObject)token).Properties())
						obj[p.Name] = plain(p.Value);
					return obj;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken t in (JArray)token)
						list.Add(plain(t));
					return list;
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					return v is long ? v : (object)(double)token;
				case JTokenType.Float:
					return (double)token;
				case JTokenType.Boolean:
					return (bool)token;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return (string)token;
			}
		}
	}
}
