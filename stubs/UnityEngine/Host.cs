// Stand-in for the Unity player: loads the scene, runs frames, coroutines and the main-thread queue,
// and turns each line on standard input into a tap: "<GameObject name> <method> [args...]".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static int frameCount;
        static ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        public static bool quit;

        static void Main()
        {
            Load();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string tap = line;
                    Post(() => Tap(tap));
                }
                Post(Application.Quit);
            }) { IsBackground = true }.Start();
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!quit)
            {
                Thread.Sleep(15);
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
            }
        }

        // Loads the scene anew: the Main object, whose Awake creates the rest.
        public static void Load()
        {
            foreach (GameObject o in objects.ToList()) Object.Destroy(o);
            routines.Clear();
            while (queue.TryDequeue(out _)) { }
            quit = false;
            new GameObject("Main").AddComponent<global::Main>();
        }

        // Runs an action on the main thread at the end of a frame.
        public static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour c in Live().Where(c => !c.started))
            {
                c.started = true;
                if (Call(c, "Start") is System.Collections.IEnumerator routine) c.StartCoroutine(routine);
            }
            // The Unity player also calls LateUpdate each frame; this host calls only Start and
            // Update.
            foreach (MonoBehaviour c in Live()) Call(c, "Update");
            foreach (Coroutine r in routines.ToArray()) r.Step(deltaTime);
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out Action action); n--) Run(action);
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
        }

        internal static object Call(Component c, string method, params object[] args)
        {
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            object result = null;
            if (m != null) Run(() => result = m.Invoke(c, args));
            return result;
        }

        public static void Tap(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2) return;
            bool found = false;
            foreach (GameObject o in objects.Where(o => o.name == words[0] && o.activeSelf).ToList())
                foreach (Component c in o.components.ToList())
                {
                    MethodInfo m = c.GetType().GetMethod(words[1], BindingFlags.Instance | BindingFlags.Public);
                    if (m == null) continue;
                    found = true;
                    object[] args = m.GetParameters().Select((p, i) => i + 2 < words.Length ? Word(words[i + 2], p.ParameterType) : Missing(p)).ToArray();
                    Run(() => m.Invoke(c, args));
                }
            if (!found) Debug.Log("Nothing to tap: " + line);
        }

        static object Word(string word, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, word) : Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        static object Missing(ParameterInfo p)
        {
            if (p.HasDefaultValue) return p.DefaultValue;
            if (p.IsDefined(typeof(ParamArrayAttribute))) return Array.CreateInstance(p.ParameterType.GetElementType(), 0);
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }
    }
}
