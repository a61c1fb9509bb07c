/*
 * Wraps the OneWay SDK as an interstitial ad provider. Initialize starts the SDK and subscribes
 * handlers to its events. Show stores the caller's three callbacks in fields before asking the SDK
 * to play, and the event handlers later read those fields, so the callbacks from the most recent
 * Show are the ones that run. Every finish or error event clears addon.ins.ads.showing and
 * refreshes the UI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class addon_ads_oneway : IGarlicInterstitialAdInterface 
{
    private const string publish_id = "ONEWAY_PUBLISH_ID_PLACEHOLDER";

    private Action OnShowSuccess;
    private Action OnShowSkipped;
    private Action OnShowFailed;

    public bool IsAdReady
    {
        get
        {
            return OneWaySDK.IsReady();
        }
    }


    /// <summary>
    /// Each call adds another set of handlers to the SDK events, so calling it twice makes every
    /// event run its handlers twice.
    /// </summary>
    public void Initialize()
    {
        OneWaySDK.init(publish_id, publish_id, false);
        SetCallbacks();
    }
    
    private void SetCallbacks()
    {
        OneWaySDK.onOneWaySDKReadyEvent += placement =>
        {
            Debug.Log("OneWaySDK is Ready for placement: " + placement);
        };
        OneWaySDK.onOneWaySDKDidStartEvent += placement =>
        {
            Debug.Log("OneWaySDK start to show placement: " + placement);
        };
        OneWaySDK.onOneWaySDKDidFinishEvent += (placement, state) =>
        {
            Debug.Log("OneWaySDK Finished placement " + placement + "finish state is :" + state);
            // The finish state string decides the callback: "COMPLETED" runs success, "SKIPPED"
            // runs skipped, and any other state runs failed.
            if (state == "COMPLETED") { if (OnShowSuccess != null) OnShowSuccess(); }
            else if (state == "SKIPPED") { if (OnShowSkipped != null) OnShowSkipped(); }
            else if (OnShowFailed != null) OnShowFailed();
            addon.ins.ads.showing = false;
            Refresher.UI();
        };
        OneWaySDK.onOneWaySDKDidErrorEvent += (err, msg) =>
        {
            Debug.Log("OneWaySDK is err: " + err + ",message:" + msg);
            if (OnShowFailed != null) OnShowFailed();
            addon.ins.ads.showing = false;
            Refresher.UI();
        };
    }

    public bool Show(Action OnShowSuccess, Action OnShowSkipped, Action OnShowFailed)
    {
        // The callbacks are stored before the readiness check, so the event handlers see these
        // even if an earlier ad is still reporting.
        this.OnShowSuccess = OnShowSuccess;
        this.OnShowSkipped = OnShowSkipped;
        this.OnShowFailed = OnShowFailed;

        if (IsAdReady)
        {
            Debug.Log("IsAdReady true, showing oneway ad...");
            OneWaySDK.showPlacementID("1");
            return true;
        }

        // When no ad is ready, the failed callback runs at once and false is returned; the showing
        // flag is not touched on this path.
        Debug.Log("IsAdReady false...");
        if (OnShowFailed != null) 
        {
            Debug.Log("Invoking onshowfailed");
            OnShowFailed();
        }

        return false;
    }
}
