// Stand-in for the OneWay ad SDK: a plain ad service, no reward of its own.
using System;
using UnityEngine;

public static class OneWaySDK
{
    private static bool ready;

    // What the next ads report at their finish; a test may set it. "ERROR" is reported through the error event.
    public static string result = "COMPLETED";

    public static event Action<string> onOneWaySDKReadyEvent;
    public static event Action<string> onOneWaySDKDidStartEvent;
    public static event Action<string, string> onOneWaySDKDidFinishEvent;
    public static event Action<string, string> onOneWaySDKDidErrorEvent;

    // (Re)starts the SDK: ready, and the ready event is raised at the end of the frame.
    public static void init(string publishId, string placementId, bool testMode)
    {
        onOneWaySDKReadyEvent = null;
        onOneWaySDKDidStartEvent = null;
        onOneWaySDKDidFinishEvent = null;
        onOneWaySDKDidErrorEvent = null;
        ready = true;
        Host.Post(() => { if (onOneWaySDKReadyEvent != null) onOneWaySDKReadyEvent(placementId); });
    }

    public static bool IsReady() { return ready; }

    public static void showPlacementID(string placementId)
    {
        if (onOneWaySDKDidStartEvent != null) onOneWaySDKDidStartEvent(placementId);
        string shown = result;
        Host.Post(() =>
        {
            if (shown == "ERROR") { if (onOneWaySDKDidErrorEvent != null) onOneWaySDKDidErrorEvent(shown, placementId); }
            else if (onOneWaySDKDidFinishEvent != null) onOneWaySDKDidFinishEvent(placementId, shown);
        });
    }
}
