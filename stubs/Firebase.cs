// Stand-in for Firebase Realtime Database and Storage (namespaces Firebase.Database, Firebase.Storage).
// No network: the tree lives in database.json and the files in storage/, both in the folder FIREBASE_DIR
// (default "firebase" under persistentDataPath). The tree is read at start and written after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static FirebaseDatabase current;
        readonly string file;
        readonly JObject root;

        FirebaseDatabase(string file)
        {
            this.file = file;
            root = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        internal static string Folder => Environment.GetEnvironmentVariable("FIREBASE_DIR") ?? Path.Combine(Application.persistentDataPath, "firebase");

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                string file = Path.Combine(Folder, "database.json");
                return current != null && current.file == file ? current : current = new FirebaseDatabase(file);
            }
        }

        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        internal JToken Get(string[] path) => path.Aggregate((JToken)root, (node, key) => (node as JObject)?[key]);

        /// <summary>Writes each path's value (null removes it), then saves the tree once.</summary>
        internal void Set(IEnumerable<KeyValuePair<string[], object>> changes)
        {
            foreach (var change in changes)
            {
                JObject node = root;
                foreach (string key in change.Key.Take(change.Key.Length - 1))
                    node = node[key] as JObject ?? (JObject)(node[key] = new JObject());
                // Removing the last child leaves an empty object, which Exists in this stub
                // reports as present; the real database keeps no empty nodes.
                if (change.Value == null) node.Remove(change.Key.Last());
                else node[change.Key.Last()] = JToken.FromObject(change.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, root.ToString());
        }
    }

    public class Query
    {
        internal FirebaseDatabase db;
        internal string[] path;
        Func<JProperty, JToken> orderBy;
        int limit = int.MaxValue;

        public Query OrderByChild(string child) => With(q => q.orderBy = p => (p.Value as JObject)?[child]);
        public Query OrderByValue() => With(q => q.orderBy = p => p.Value);
        public Query LimitToLast(int count) => With(q => q.limit = count);

        Query With(Action<Query> change)
        {
            var query = (Query)MemberwiseClone();
            change(query);
            return query;
        }

        /// <summary>Children come by the ordered value as the service sorts it (missing first, then false, true,
        /// numbers, strings, objects), ties by key; without an order, by key.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            JToken node = db.Get(path)?.DeepClone();
            var children = (node as JObject)?.Properties().ToList() ?? new List<JProperty>();
            children.Sort((a, b) =>
            {
                int byValue = orderBy == null ? 0 : Compare(orderBy(a), orderBy(b));
                return byValue != 0 ? byValue : string.CompareOrdinal(a.Name, b.Name);
            });
            var kept = children.Skip(Math.Max(0, children.Count - limit)).Select(p => new DataSnapshot(p.Name, p.Value)).ToList();
            return Task.FromResult(new DataSnapshot(path.LastOrDefault(), node, kept));
        }

        static int Rank(JToken t) =>
            t == null || t.Type == JTokenType.Null ? 0 : t.Type == JTokenType.Boolean ? ((bool)t ? 2 : 1)
            : t.Type == JTokenType.Integer || t.Type == JTokenType.Float ? 3 : t.Type == JTokenType.String ? 4 : 5;

        static int Compare(JToken a, JToken b)
        {
            int rank = Rank(a).CompareTo(Rank(b));
            if (rank != 0) return rank;
            if (Rank(a) == 3) return ((double)a).CompareTo((double)b);
            return Rank(a) == 4 ? string.CompareOrdinal((string)a, (string)b) : 0;
        }
    }

    public class DatabaseReference : Query
    {
        const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        static long lastPush;

        internal DatabaseReference(FirebaseDatabase db, string[] path)
        {
            this.db = db;
            this.path = path;
        }

        public string Key => path.LastOrDefault();

        public DatabaseReference Child(string childPath) => new DatabaseReference(db, Join(childPath));

        string[] Join(string childPath) => path.Concat(childPath.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray();

        /// <summary>A new unique key: 8 characters of time in milliseconds, then 12 random ones; later keys sort later.</summary>
        public DatabaseReference Push()
        {
            long time = lastPush = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastPush + 1);
            var key = new char[20];
            for (int i = 7; i >= 0; i--, time /= 64) key[i] = PushChars[(int)(time % 64)];
            for (int i = 8; i < 20; i++) key[i] = PushChars[System.Random.Shared.Next(64)];
            return Child(new string(key));
        }

        public Task SetValueAsync(object value)
        {
            // Completes before returning in this stub; the real SDK finishes the task later.
            db.Set(new[] { new KeyValuePair<string[], object>(path, value) });
            return Task.CompletedTask;
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            db.Set(update.Select(p => new KeyValuePair<string[], object>(Join(p.Key), p.Value)));
            return Task.CompletedTask;
        }
    }

    public class DataSnapshot
    {
        readonly JToken token;
        readonly List<DataSnapshot> children;

        internal DataSnapshot(string key, JToken token, List<DataSnapshot> children = null)
        {
            Key = key;
            this.token = token;
            this.children = children ?? (token as JObject)?.Properties().OrderBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => new DataSnapshot(p.Name, p.Value)).ToList() ?? new List<DataSnapshot>();
        }

        public string Key { get; }
        public bool Exists => token != null && token.Type != JTokenType.Null;
        /// <summary>
        /// An object or array comes back as a JToken in this stub; the real SDK gives dictionaries
        /// and lists.
        /// </summary>
        public object Value => token is JValue value ? value.Value : token;
        public IEnumerable<DataSnapshot> Children => children;
        public long ChildrenCount => children.Count;

        public DataSnapshot Child(string path)
        {
            string[] keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            return new DataSnapshot(keys.Last(), keys.Aggregate(token, (node, key) => (node as JObject)?[key]));
        }
    }
}

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        public static FirebaseStorage DefaultInstance { get; } = new FirebaseStorage();
        public StorageReference RootReference => new StorageReference("");
    }

    public class StorageReference
    {
        readonly string name;

        internal StorageReference(string name) { this.name = name; }

        string File => Path.Combine(Firebase.Database.FirebaseDatabase.Folder, "storage", name);

        public StorageReference Child(string childName) => new StorageReference(Path.Combine(name, childName));

        /// <summary>Writes storage/NAME in chunks of 256 KB, reporting each; a failed write gives a faulted task.</summary>
        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, IProgress<UploadState> progressHandler = null)
        {
            try
            {
                int total = bytes.Length;
                Directory.CreateDirectory(Path.GetDirectoryName(File));
                using (FileStream stream = System.IO.File.Create(File))
                    for (int done = 0; done < total;)
                    {
                        int chunk = Math.Min(256 * 1024, total - done);
                        stream.Write(bytes, done, chunk);
                        done += chunk;
                        progressHandler?.Report(new UploadState { BytesTransferred = done, TotalByteCount = total });
                    }
                return Task.FromResult(new StorageMetadata { Path = name });
            }
            catch (Exception e)
            {
                return Task.FromException<StorageMetadata>(e);
            }
        }

        public Task DeleteAsync()
        {
            // Faults with FileNotFoundException in this stub; the real SDK faults with a
            // StorageException.
            if (!System.IO.File.Exists(File)) return Task.FromException(new FileNotFoundException("Object does not exist at location.", name));
            System.IO.File.Delete(File);
            return Task.CompletedTask;
        }
    }

    public class UploadState
    {
        public long BytesTransferred { get; internal set; }
        public long TotalByteCount { get; internal set; }
    }

    public class StorageMetadata
    {
        public string Path { get; internal set; }
    }

    public class StorageProgress<T> : IProgress<T>
    {
        readonly Action<T> handler;
        public StorageProgress(Action<T> handler) { this.handler = handler; }
        public void Report(T value) => handler(value);
    }
}
