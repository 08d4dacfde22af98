// Stand-in for the Unity engine's platform services: PlayerPrefs in memory, Application and
// SceneManager recording what they were asked, SystemInfo, QualitySettings, Screen, Random,
// Social, Resources (blank placeholders for prefabs and art; text assets read from
// Application.dataPath/Resources), and the engine's value and asset types.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class Texture2D : Object { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip lastPlayed;
        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") { lock (values) return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { lock (values) return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
        public static bool HasKey(string key) { lock (values) return values.ContainsKey(key); }
        public static void SetString(string key, string value) { lock (values) values[key] = value; }
        public static void SetInt(string key, int value) { lock (values) values[key] = value; }
        public static void DeleteAll() { lock (values) values.Clear(); }
        public static void Save() { }
    }

    public static class Application
    {
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "Persistent");
        public static string version = "1.0.0";
        // Reachable unless the start or a test says not.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> openedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
        public static string deviceModel = "Stand-in Device";
        public static string operatingSystem = "Android OS (stand-in)";
        public static DeviceType deviceType = DeviceType.Handheld;
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        /// <summary>
        /// The size changes at once and fullscreen is ignored, while Unity switches only after the
        /// current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { lock (random) return random.Next(min, max); }
        /// <summary>
        /// max itself is never returned here, whereas Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) { lock (random) return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load<GameObject>(path); }

        /// <summary>
        /// Any path gives an asset here, even one naming nothing, whereas Unity returns null for a
        /// missing resource; only a text asset can be null, and only a .txt file is read for it.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string name = Path.GetFileName(path);
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
                return File.Exists(file) ? (T)(Object)new TextAsset { name = name, text = File.ReadAllText(file) } : null;
            }
            if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                // A prefab is an asset, not an object of the scene.
                GameObject blank = new GameObject(name) { blank = true };
                lock (GameObject.all) GameObject.all.Remove(blank);
                return typeof(T) == typeof(GameObject) ? (T)(Object)blank : (T)(Object)blank.AddComponent(typeof(T));
            }
            T asset = (T)Activator.CreateInstance(typeof(T));
            asset.name = name;
            return asset;
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly List<string> scenes = new List<string> { "MainScene" };
        static int active;

        public static Scene GetActiveScene() { lock (scenes) return new Scene { name = scenes[active], buildIndex = active }; }

        /// <summary>
        /// Any name is accepted and made active at once; Unity loads only scenes in the build and
        /// switches in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            lock (scenes)
            {
                if (!scenes.Contains(sceneName)) scenes.Add(sceneName);
                active = scenes.IndexOf(sceneName);
            }
            Debug.Log("LoadScene " + sceneName);
        }
    }
}
