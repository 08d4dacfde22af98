// Stand-in for Firebase Cloud Storage: a bucket is a folder on this machine; object "a/b" of
// gs://BUCKET lives at FirebaseStorage.BucketFolder/BUCKET/a/b. Copies run on the thread pool.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        public static FirebaseStorage DefaultInstance { get; } = new FirebaseStorage();

        // Control member: where the buckets live.
        public static string BucketFolder { get; set; } = Path.Combine(Path.GetTempPath(), "firebase-storage");

        public StorageReference GetReferenceFromUrl(string url)
        {
            string[] parts = url.Substring(5).Split('/');
            return new StorageReference(parts[0], string.Join("/", parts.Skip(1)));
        }
    }

    public class StorageReference
    {
        readonly string bucket;
        readonly string[] path;

        internal StorageReference(string bucket, string path)
        {
            this.bucket = bucket;
            this.path = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public StorageReference Child(string path)
        {
            return new StorageReference(bucket, string.Join("/", this.path) + "/" + path);
        }

        public Task GetFileAsync(string localPath)
        {
            return Task.Run(() => Copy(ObjectFile(), localPath, "No such object: "));
        }

        public Task<StorageMetadata> PutFileAsync(string localPath)
        {
            return Task.Run(() =>
            {
                Copy(localPath, ObjectFile(), "No such local file: ");
                return new StorageMetadata { Path = string.Join("/", path), SizeBytes = new FileInfo(localPath).Length };
            });
        }

        string ObjectFile()
        {
            return Path.Combine(new[] { FirebaseStorage.BucketFolder, bucket }.Concat(path).ToArray());
        }

        static void Copy(string source, string target, string missing)
        {
            if (!File.Exists(source)) throw new StorageException(missing + source);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            File.Copy(source, target, true);
        }
    }

    public class StorageMetadata
    {
        public string Path { get; internal set; }
        public long SizeBytes { get; internal set; }
    }

    public class StorageException : Exception
    {
        public StorageException(string message) : base(message) { }
    }
}
