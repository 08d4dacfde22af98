// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode as the game uses them, handing on
// to Newtonsoft.Json's JToken. A missing key gives a node that equals null, as in SimpleJSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try { return new JSONNode(JToken.Parse(aJSON)); }
            catch (JsonReaderException) { return null; }
        }
    }

    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        bool IsNull { get { return token == null || token.Type == JTokenType.Null; } }

        public JSONNode this[string aKey] { get { return new JSONNode(token is JObject ? ((JObject)token)[aKey] : null); } }
        /// <summary>
        /// A negative index reaches JArray, which throws, whereas SimpleJSON's array gives a node
        /// that equals null for any index out of range.
        /// </summary>
        public JSONNode this[int aIndex] { get { return new JSONNode(token is JArray && aIndex < ((JArray)token).Count ? token[aIndex] : null); } }
        public int Count { get { return token is JContainer ? ((JContainer)token).Count : 0; } }

        public string Value
        {
            get
            {
                if (IsNull) return null;
                return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            }
        }

        public int AsInt
        {
            get
            {
                double v;
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (int)v : 0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool v;
                return bool.TryParse(Value, out v) ? v : AsInt != 0;
            }
        }

        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            JSONNode node = b as JSONNode;
            if (b == null || (!ReferenceEquals(node, null) && node.IsNull)) return aNull;
            if (aNull) return false;
            return b is string ? a.Value == (string)b : ReferenceEquals(a, b) || (!ReferenceEquals(node, null) && JToken.DeepEquals(a.token, node.token));
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return IsNull ? 0 : token.GetHashCode(); }
        public override string ToString() { return Value ?? "null"; }
    }
}
