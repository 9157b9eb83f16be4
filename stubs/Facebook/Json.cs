// Stand-in for Facebook.MiniJSON, the small JSON reader shipped with the Facebook Unity SDK.
// Deserialize gives Dictionary<string, object> for objects, List<object> for arrays, and
// string, long, double, bool or null for values; Newtonsoft.Json does the parsing.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return ToPlainObject(JToken.Parse(json));
        }

        private static object ToPlainObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject) token).Properties().ToDictionary(p => p.Name, p => ToPlainObject(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlainObject).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
