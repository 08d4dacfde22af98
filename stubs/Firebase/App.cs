// Stand-in for Firebase App and its Unity extensions: the default app only keeps the database URL
// it was given; ContinueWithOnMainThread runs a continuation in the engine's next frame.
using System;
using System.Threading.Tasks;
using UnityEngine;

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

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static void ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            task.ContinueWith(t => FrameLoop.Post(() => continuation(t)));
        }

        public static void ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            task.ContinueWith(t => FrameLoop.Post(() => continuation(t)));
        }
    }
}
