// Stand-in for the engine's Android bridge (AndroidJavaClass/AndroidJavaObject) on a device whose
// installed packages are the ones the start or a test adds to installedPackages (none by default).
// It answers the package-manager calls the game makes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        public static readonly List<string> installedPackages = new List<string>();
        readonly object target;

        public AndroidJavaObject(object target) { this.target = target; }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getPackageManager": return (T)(object)new AndroidJavaObject("packageManager");
                case "getInstalledPackages": return (T)(object)new AndroidJavaObject(new List<string>(installedPackages));
                case "size": return (T)(object)((List<string>)target).Count;
                case "get": return (T)(object)new AndroidJavaObject(((List<string>)target)[(int)args[0]]);
            }
            throw new System.MissingMethodException(methodName);
        }

        public T Get<T>(string fieldName) { return fieldName == "packageName" ? (T)target : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(fieldName); }
    }
}
