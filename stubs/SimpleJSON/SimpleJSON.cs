// Stand-in for the SimpleJSON library, over Newtonsoft.Json: the members that the game's scripts
// call. A missing key reads as Value "", AsInt 0, AsBool false and an empty AsArray.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        internal readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string key] => new JSONNode((token as JObject)?[key]);
        /// <summary>
        /// A negative index throws here, where SimpleJSON returns an empty node as it does past the
        /// end.
        /// </summary>
        public JSONNode this[int index] => new JSONNode(token is JArray array && index < array.Count ? array[index] : null);

        public string Value => token == null || token.Type == JTokenType.Null ? ""
            : token is JValue value ? System.Convert.ToString(value.Value, CultureInfo.InvariantCulture)
            : token.ToString(Formatting.None);

        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? (int)number : 0;
        /// <summary>
        /// Only "true" or "false" parse here and anything else is false; SimpleJSON reads other
        /// non-empty text, such as "1", as true.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool flag) && flag;
        public JSONObject AsObject => new JSONObject(token as JObject ?? new JObject());
        public JSONArray AsArray => new JSONArray(token as JArray ?? new JArray());
        public int Count => token is JContainer container ? container.Count : 0;

        /// <summary>Compact JSON.</summary>
        public override string ToString() => token == null ? "" : token.ToString(Formatting.None);

        public static implicit operator JSONNode(string text) => new JSONNode(new JValue(text));
        public static implicit operator JSONNode(bool flag) => new JSONNode(new JValue(flag));
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JObject()) { }
        internal JSONObject(JObject json) : base(json) { }
        public void Add(string key, JSONNode item) => ((JObject)token)[key] = item.token;
    }

    public class JSONArray : JSONNode
    {
        public JSONArray() : base(new JArray()) { }
        internal JSONArray(JArray json) : base(json) { }
        public void Add(JSONNode item) => ((JArray)token).Add(item.token);
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return new JSONNode(JToken.ReadFrom(reader));
        }
    }
}
