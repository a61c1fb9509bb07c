/*
 * Periodically saves the player and unloads unused Unity assets. Two countdowns and a fish
 * counter, raised by other code, decide when this happens. With a memory logger attached, the
 * unload instead runs in a coroutine that writes memory snapshots one second before and one second
 * after it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Runtime;
using System.Collections.Generic;
using UnityEngine.Profiling;

public class addon_gc : MonoBehaviour
{
    private const float TIME_REFRESH_MAX = SEC.MIN * 15;
    private const float time_refresh_min = SEC.MIN * 5;
    public GarlicMemoryLogger memoryLogger;
    [HideInInspector]
    public int fish_num;
    float time_now;
    float time_min;

    void Update()
    {
        // Fires when the short timer has expired and more than 20 fish have been counted, or when
        // both timers have expired. Fields start at 0, so the first frame fires at once. After
        // that, the next run comes no sooner than time_refresh_min, and with 20 or fewer fish only
        // after TIME_REFRESH_MAX.
        if ((time_min <= 0 && fish_num > 20) || (time_now <= 0 && time_min <= 0))
        {
            GC();
            time_now = TIME_REFRESH_MAX;
            time_min = time_refresh_min;
            fish_num = 0;
        }
        else
        {
            time_now -= Time.deltaTime;
            time_min -= Time.deltaTime;
        }
    }
    
    public void GC()
    {
        if (memoryLogger != null) {
            // The logger path unloads assets but does not call player.ins.Save.
            StartCoroutine(GCCoroutine());
        }
        else {
            player.ins.Save();
            Resources.UnloadUnusedAssets();            
        }
    }
    private IEnumerator GCCoroutine() {
        memoryLogger.SaveTextureMemoryProfilerFile("texMemoryBeforeGC");
        memoryLogger.SaveUnityObjectProfilerFile("unityObjectMemoryBeforeGC");
        yield return new WaitForSeconds(1);

        Resources.UnloadUnusedAssets();

        yield return new WaitForSeconds(1);

        memoryLogger.SaveTextureMemoryProfilerFile("texMemoryAfterGC");
        memoryLogger.SaveUnityObjectProfilerFile("unityObjectMemoryAfterGC");
    }
}
