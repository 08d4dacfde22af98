// Stand-in for Firebase App and its Unity editor extension: the default app only keeps the
// database URL it was given.
using System;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public string DatabaseUrl { get; internal set; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            app.DatabaseUrl = url;
        }
    }
}
