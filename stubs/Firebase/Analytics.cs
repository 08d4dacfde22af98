// Stand-in for Firebase Analytics: events are only recorded in FirebaseAnalytics.Logged, as
// "name:parameterName=parameterValue" strings (lock the list to read it while others log).
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<string> Logged = new List<string>();

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            lock (Logged)
            {
                Logged.Add(name + ":" + parameterName + "=" + parameterValue);
            }
        }
    }
}
