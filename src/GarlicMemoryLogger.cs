/*
 * Writes memory snapshots to text files. Each public method reads two Profiler figures into a
 * two-line report and passes it to Write. Write makes the persistent data folder if it is missing,
 * overwrites <name>.txt there and logs the full path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Profiling;

public class GarlicMemoryLogger : MonoBehaviour {
    public void SaveTextureMemoryProfilerFile(string name) {
        Write(name, "allocated: " + Profiler.GetTotalAllocatedMemoryLong() + "\nreserved: " + Profiler.GetTotalReservedMemoryLong());
    }

    public void SaveUnityObjectProfilerFile(string name) {
        Write(name, "mono used: " + Profiler.GetMonoUsedSizeLong() + "\nmono heap: " + Profiler.GetMonoHeapSizeLong());
    }

    private void Write(string name, string report) {
        string path = Path.Combine(Application.persistentDataPath, name + ".txt");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(path, report + "\n");
        Debug.Log("Memory report: " + path);
    }
}
