// Stand-in for Firebase Realtime Database: one in-memory JSON tree per process, guarded by a lock.
// References, immutable queries with the database's ordering rules, push ids and transactions.
// Tasks come back already completed (or faulted).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        internal readonly object Gate = new object();
        internal JToken Root;

        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);
        public DatabaseReference GetReference(string path) => new DatabaseReference(this, JsonTree.SplitPath(path));

        // Control member for tests and the start: forget everything stored.
        public void Reset() { lock (Gate) Root = null; }
    }

    public class Query
    {
        internal readonly FirebaseDatabase Db;
        internal readonly string[] Path;
        // Set only on a fresh copy before it is handed out, so a Query never changes.
        bool byKey;
        string[] orderChild;
        JToken start, equal;
        int limit;
        bool fromLast;

        internal Query(FirebaseDatabase db, string[] path) { Db = db; Path = path; }

        public Query OrderByChild(string path) => Change(q => q.orderChild = JsonTree.SplitPath(path));
        public Query OrderByKey() => Change(q => q.byKey = true);
        public Query StartAt(string value) => Change(q => q.start = new JValue(value));
        public Query StartAt(double value) => Change(q => q.start = new JValue(value));
        public Query EqualTo(string value) => Change(q => q.equal = new JValue(value));
        public Query EqualTo(double value) => Change(q => q.equal = new JValue(value));
        public Query EqualTo(bool value) => Change(q => q.equal = new JValue(value));
        public Query LimitToFirst(int n) => Change(q => { q.limit = n; q.fromLast = false; });
        public Query LimitToLast(int n) => Change(q => { q.limit = n; q.fromLast = true; });

        public Task<DataSnapshot> GetValueAsync()
        {
            lock (Db.Gate)
            {
                JToken node = JsonTree.Get(Db.Root, Path);
                string key = Path.LastOrDefault();
                if (!byKey && orderChild == null && start == null && equal == null && limit == 0)
                {
                    return Task.FromResult(new DataSnapshot(key, node?.DeepClone(), null));
                }
                List<JProperty> kids = node is JObject obj ? obj.Properties().ToList() : new List<JProperty>();
                kids.Sort((a, b) =>
                {
                    int c = orderChild != null ? JsonTree.CompareValues(ValueOf(a), ValueOf(b)) : 0;
                    return c != 0 ? c : JsonTree.CompareKeys(a.Name, b.Name);
                });
                kids = kids.Where(p => (start == null || Against(p, start) >= 0) && (equal == null || Against(p, equal) == 0)).ToList();
                if (limit > 0) kids = fromLast ? kids.Skip(Math.Max(0, kids.Count - limit)).ToList() : kids.Take(limit).ToList();
                JObject result = new JObject(kids.Select(p => new JProperty(p.Name, p.Value.DeepClone())));
                List<DataSnapshot> children = result.Properties().Select(p => new DataSnapshot(p.Name, p.Value, null)).ToList();
                return Task.FromResult(new DataSnapshot(key, result.Count == 0 ? null : result, children));
            }
        }

        JToken ValueOf(JProperty p) => JsonTree.Get(p.Value, orderChild);

        // StartAt/EqualTo bound the ordered child value, or the key when not ordering by child.
        int Against(JProperty p, JToken bound) =>
            orderChild != null ? JsonTree.CompareValues(ValueOf(p), bound) : JsonTree.CompareKeys(p.Name, (string)bound);

        Query Change(Action<Query> edit)
        {
            Query q = new Query(Db, Path)
            {
                byKey = byKey, orderChild = orderChild, start = start, equal = equal, limit = limit, fromLast = fromLast
            };
            edit(q);
            return q;
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path) { }

        public string Key => Path.Length == 0 ? null : Path[Path.Length - 1];
        public DatabaseReference Child(string path) => new DatabaseReference(Db, Path.Concat(JsonTree.SplitPath(path)).ToArray());
        public DatabaseReference Push() => Child(PushId.Next());

        public Task SetRawJsonValueAsync(string json)
        {
            try
            {
                JToken value = JsonTree.Parse(json);
                lock (Db.Gate) Db.Root = JsonTree.Set(Db.Root, Path, value);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        // Runs under the lock on a copy of the node; Success writes the copy back. Abort, or an
        // exception from the function, leaves the node and faults the task.
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            lock (Db.Gate)
            {
                try
                {
                    MutableData data = new MutableData(new MutableData.Holder { Root = JsonTree.Get(Db.Root, Path)?.DeepClone() }, new string[0]);
                    TransactionResult result = transaction(data);
                    if (result == null || !result.IsSuccess) throw new InvalidOperationException("The transaction was aborted");
                    Db.Root = JsonTree.Set(Db.Root, Path, result.Data.Tx.Root);
                    return Task.FromResult(new DataSnapshot(Key, JsonTree.Get(Db.Root, Path)?.DeepClone(), null));
                }
                catch (Exception e)
                {
                    return Task.FromException<DataSnapshot>(e);
                }
            }
        }
    }

    // 8 chars of millisecond time, then 12 of a process-wide counter (random start), in an alphabet
    // that sorts like ASCII: each id sorts after the ones made before it.
    static class PushId
    {
        const string Chars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        static readonly object gate = new object();
        static long lastTime, counter = Random.Shared.NextInt64(1L << 48);

        internal static string Next()
        {
            long time, count;
            lock (gate)
            {
                time = lastTime = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastTime);
                count = ++counter;
            }
            char[] id = new char[20];
            for (int i = 7; i >= 0; i--, time >>= 6) id[i] = Chars[(int)(time & 63)];
            for (int i = 19; i >= 8; i--, count >>= 6) id[i] = Chars[(int)(count & 63)];
            return new string(id);
        }
    }
}
