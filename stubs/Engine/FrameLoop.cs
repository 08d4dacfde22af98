// Stand-in for the Unity engine's player loop: the start and the tests drive frames. Each frame
// calls Start once on new MonoBehaviours, then Update, then resumes coroutines that yielded null,
// a WaitForSeconds whose time has passed on the scaled clock, a finished WWW, a nested IEnumerator
// or a finished Coroutine, and runs what other threads posted to the main thread. Debug.Log writes
// to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float until;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 30f;
        public static float timeScale = 1f;
    }

    public static class Debug
    {
        static readonly List<string> lines = new List<string>();

        public static void Log(object message)
        {
            lock (lines) lines.Add(message + "");
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        // What has been logged so far, for the start and the tests.
        public static List<string> Lines() { lock (lines) return new List<string>(lines); }
        public static int Count { get { lock (lines) return lines.Count; } }
    }

    public static class FrameLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Queue<Action> posted = new Queue<Action>();

        // Runs the action on the main thread in the next frame, as the engine's dispatchers do
        public static void Post(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        internal static void Register(MonoBehaviour b)
        {
            lock (behaviours) { behaviours.Add(b); starting.Add(b); }
            Call(b, "Awake");
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (m == null) return;
            try
            {
                IEnumerator routine = m.Invoke(b, null) as IEnumerator;
                if (routine != null) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Debug.Log("Exception: " + e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            lock (coroutines) coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait == null) return true;
            if (c.wait is WaitForSeconds) return Time.time >= c.until;
            if (c.wait is WWW) return ((WWW)c.wait).isDone;
            if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
            return true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    if (top.Current is IEnumerator) { c.stack.Push((IEnumerator)top.Current); continue; }
                    c.wait = top.Current;
                    if (c.wait is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)c.wait).seconds;
                    return;
                }
            }
            catch (Exception e) { Debug.Log("Exception: " + e); }
            c.done = true;
            lock (coroutines) coroutines.Remove(c);
        }

        public static void Frame()
        {
            List<MonoBehaviour> start, update;
            lock (behaviours)
            {
                start = new List<MonoBehaviour>(starting);
                starting.Clear();
                behaviours.RemoveAll(b => b.gameObject.destroyed);
                update = new List<MonoBehaviour>(behaviours);
            }
            foreach (MonoBehaviour b in start) Call(b, "Start");
            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (Action a in actions)
            {
                try { a(); }
                catch (Exception e) { Debug.Log("Exception: " + e); }
            }
            Time.time += Time.deltaTime * Time.timeScale;
            foreach (MonoBehaviour b in update)
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
            List<Coroutine> running;
            lock (coroutines) running = new List<Coroutine>(coroutines);
            foreach (Coroutine c in running)
            {
                if (c.owner.gameObject.destroyed) { lock (coroutines) coroutines.Remove(c); }
                else if (Ready(c)) Advance(c);
            }
        }

        // Stops every coroutine and forgets every object, as a fresh start of the engine does.
        public static void Reset()
        {
            lock (coroutines) coroutines.Clear();
            lock (posted) posted.Clear();
            lock (behaviours) { behaviours.Clear(); starting.Clear(); }
            foreach (GameObject go in GameObject.All()) Object.Destroy(go);
        }

        // Runs frames until the condition holds; false if it did not within the real time given.
        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        // Runs frames until no coroutine waits on time or the network, nothing new is logged and
        // background callbacks had time to land. Coroutines polling every frame count as resting.
        public static void RunUntilIdle(float seconds = 20f)
        {
            Stopwatch watch = Stopwatch.StartNew();
            int calm = 0;
            while (calm < 100 && watch.Elapsed.TotalSeconds < seconds)
            {
                int logged = Debug.Count;
                Frame();
                bool busy;
                lock (coroutines) busy = starting.Count > 0 || coroutines.Exists(c => c.wait != null);
                lock (posted) busy |= posted.Count > 0;
                calm = busy || logged != Debug.Count ? 0 : calm + 1;
                Thread.Sleep(1);
            }
        }
    }
}
