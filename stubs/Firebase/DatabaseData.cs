// Stand-in for Firebase Realtime Database data: DataSnapshot (a private copy of a node),
// MutableData and TransactionResult, and the tree rules they share (keys, what is stored, ordering).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class DataSnapshot
    {
        readonly JToken data;
        readonly List<DataSnapshot> ordered;

        internal DataSnapshot(string key, JToken data, List<DataSnapshot> ordered) { Key = key; this.data = data; this.ordered = ordered; }

        public string Key { get; }
        public object Value => JsonTree.ToObject(data);

        // A query result keeps the query's order; otherwise children come by key.
        public IEnumerable<DataSnapshot> Children => ordered ?? (data as JObject)?.Properties()
            .OrderBy(p => p.Name, Comparer<string>.Create(JsonTree.CompareKeys)).Select(p => new DataSnapshot(p.Name, p.Value, null)).ToList()
            ?? new List<DataSnapshot>();

        public string GetRawJsonValue() => data == null ? null : JsonConvert.SerializeObject(JsonTree.ToObject(data));
    }

    public class MutableData
    {
        internal sealed class Holder { internal JToken Root; }

        internal readonly Holder Tx;
        readonly string[] path;

        internal MutableData(Holder tx, string[] path) { Tx = tx; this.path = path; }

        // Setting null removes the node.
        public object Value
        {
            get => JsonTree.ToObject(JsonTree.Get(Tx.Root, path));
            set => Tx.Root = JsonTree.Set(Tx.Root, path, value == null ? null : JToken.FromObject(value));
        }

        public MutableData Child(string path) => new MutableData(Tx, this.path.Concat(JsonTree.SplitPath(path)).ToArray());
    }

    public class TransactionResult
    {
        internal MutableData Data;
        internal bool IsSuccess;

        public static TransactionResult Success(MutableData data) => new TransactionResult { Data = data, IsSuccess = data != null };
        public static TransactionResult Abort() => new TransactionResult();
    }

    static class JsonTree
    {
        internal static string[] SplitPath(string path)
        {
            return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        internal static JToken Get(JToken node, string[] path)
        {
            foreach (string key in path) node = (node as JObject)?[key];
            return node;
        }

        // Returns the new root. Nulls and empty objects are not stored, so a null removes the node
        // and any parent it leaves empty.
        internal static JToken Set(JToken root, string[] path, JToken value) => SetAt(root, path, 0, Normalize(value));

        static JToken SetAt(JToken node, string[] path, int i, JToken value)
        {
            if (i == path.Length) return value;
            JObject obj = node as JObject;
            if (obj == null && value == null) return node;
            obj = obj ?? new JObject();
            JToken old = obj[path[i]];
            JToken now = SetAt(old, path, i + 1, value);
            if (now == null) obj.Remove(path[i]);
            else if (now != old) obj[path[i]] = now;
            return obj.Count == 0 ? null : obj;
        }

        // A fresh copy as the database keeps it: arrays become objects keyed "0", "1", ...; numbers
        // are doubles, kept as integers when whole.
        static JToken Normalize(JToken t)
        {
            if (t is JContainer container)
            {
                JObject obj = new JObject();
                int index = 0;
                foreach (JToken item in container.Children())
                {
                    JProperty prop = item as JProperty;
                    string key = prop?.Name ?? (index++).ToString(CultureInfo.InvariantCulture);
                    JToken value = Normalize(prop?.Value ?? item);
                    if (value != null) obj[key] = value;
                }
                return obj.Count == 0 ? null : obj;
            }
            switch (t?.Type)
            {
                case null:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Boolean:
                case JTokenType.String:
                    return new JValue((JValue)t);
                case JTokenType.Integer:
                case JTokenType.Float:
                    double d = (double)t;
                    return Math.Floor(d) == d && Math.Abs(d) <= 9007199254740992.0 ? new JValue((long)d) : new JValue(d);
                default:
                    return new JValue(t.ToString());
            }
        }

        // long, double, bool, string, Dictionary<string, object>, or List<object> for an object whose
        // keys are all indexes with at least half of them used (as the database does).
        internal static object ToObject(JToken t)
        {
            if (!(t is JObject obj)) return (t as JValue)?.Value;
            int max = obj.Properties().Select(p => IsIndex(p.Name, out int i) && i >= 0 ? i : int.MaxValue).DefaultIfEmpty(int.MaxValue).Max();
            if (max < 2 * obj.Count)
            {
                List<object> list = new List<object>(new object[max + 1]);
                foreach (JProperty p in obj.Properties()) list[int.Parse(p.Name, CultureInfo.InvariantCulture)] = ToObject(p.Value);
                return list;
            }
            return obj.Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
        }

        // Ordering by child: missing first, then false, true, numbers, strings, objects.
        static int Rank(JToken t)
        {
            switch (t?.Type)
            {
                case null: case JTokenType.Null: return 0;
                case JTokenType.Boolean: return (bool)t ? 2 : 1;
                case JTokenType.Integer: case JTokenType.Float: return 3;
                case JTokenType.String: return 4;
                default: return 5;
            }
        }

        internal static int CompareValues(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            if (ra == 3) return a.Type == JTokenType.Integer && b.Type == JTokenType.Integer ? ((long)a).CompareTo((long)b) : ((double)a).CompareTo((double)b);
            return ra == 4 ? string.CompareOrdinal((string)a, (string)b) : 0;
        }

        // Keys that are 32-bit integers come first, numerically; then the rest, ordinally.
        internal static int CompareKeys(string a, string b)
        {
            bool ia = IsIndex(a, out int na), ib = IsIndex(b, out int nb);
            return ia && ib ? na.CompareTo(nb) : ia != ib ? (ia ? -1 : 1) : string.CompareOrdinal(a, b);
        }

        static bool IsIndex(string key, out int n) => int.TryParse(key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n) && n.ToString(CultureInfo.InvariantCulture) == key;
    }
}
