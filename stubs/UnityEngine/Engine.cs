// Stand-in for the engine's services that the scripts call: log, preferences, time, resources,
// application, profiler and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public class HideInInspector : Attribute { }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3();
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Reads Resources/<path>.json beside the program.
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new T { name = path, text = File.ReadAllText(file) } : null;
        }

        public static void UnloadUnusedAssets()
        {
            GC.Collect();
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// In this stub this is a settable folder named addon_layer under local application data;
        /// Unity's is a read-only path chosen per platform and product.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "addon_layer");
        /// <summary>
        /// A fixed value that code may set in this stub; Unity reports the device's current network
        /// state.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit()
        {
            if (Host.quit) return;
            Host.quit = true;
            Debug.Log("Application.Quit");
            foreach (Component c in Host.objects.SelectMany(o => o.components).ToList()) Host.Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            // Only logs in this stub; Unity opens the URL.
            Debug.Log("OpenURL: " + url);
        }
    }

    // Kept as JSON in a file under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> prefs;
        private static string loadedFrom;

        private static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (loadedFrom != File_)
                {
                    loadedFrom = File_;
                    prefs = File.Exists(File_) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(File_)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? Convert.ToInt32(Prefs[key]) : defaultValue; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return HasKey(key) ? Convert.ToString(Prefs[key]) : defaultValue; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(File_, JsonConvert.SerializeObject(Prefs));
        }
    }
}

namespace UnityEngine.Profiling
{
    // Memory figures from the .NET runtime.
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemoryLong() { return GC.GetGCMemoryInfo().TotalCommittedBytes; }
        public static long GetMonoUsedSizeLong() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
        /// <summary>
        /// Gives the whole process working set in this stub, where Unity reports the Mono heap
        /// size.
        /// </summary>
        public static long GetMonoHeapSizeLong() { return Environment.WorkingSet; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction listeners;
        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { if (listeners != null) listeners(); }
    }
}

namespace UnityEngine.UI { }
