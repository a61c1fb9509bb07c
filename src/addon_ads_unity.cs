/*
 * Plays a Unity Ads placement as an interstitial. Show saves the three callbacks and starts
 * Advertisement.Show with OnShown as the result callback. OnShown dispatches on the result, then
 * clears addon.ins.ads.showing and refreshes the UI. Initialize does nothing, and IsAdReady
 * reports false.
 */
using UnityEngine;

using UnityEngine.Advertisements;
using System;

public class addon_ads_unity : IGarlicInterstitialAdInterface
{
    private const string UNITYADS_ID = "UNITYADS_GAME_ID_PLACEHOLDER";
    private const string UNITYADS_ZONE = "rewardedshow";

    private Action OnShowSuccess;
    private Action OnShowSkipped;
    private Action OnShowFailed;

    #region][ Instance Field Init ]========================================================================
    public void Initialize()
    {

    }

    public bool IsAdReady
    {
        // Always false; Show does not consult it.
        get { return false; }
    }
    #endregion
    #region][ Callback Function ]==========================================================================
    public bool Show(Action OnShowSuccess, Action OnShowSkipped, Action OnShowFailed)
    {
        this.OnShowSuccess = OnShowSuccess;
        this.OnShowSkipped = OnShowSkipped;
        this.OnShowFailed = OnShowFailed;
        // Show returns true without checking readiness; the outcome is reported only later,
        // through OnShown.
        ShowOptions options = new ShowOptions { resultCallback = OnShown };
        Advertisement.Show(UNITYADS_ZONE, options);
        return true;
    }

    private void OnShown(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                MyDebug.Log("The ad was successfully shown.");
                if (OnShowSuccess != null)
                    OnShowSuccess();
                break;
            case ShowResult.Skipped:
                // A skip also shows the ad-fail alert before the skipped callback runs.
                MyDebug.Log("The ad was skipped before reaching the end.");
                ui.ins.alert.alert("alert_ad_fail", true);
                if (OnShowSkipped != null)
                    OnShowSkipped();
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                if (OnShowFailed != null) OnShowFailed();
                break;
        }
        // Runs after every result case, so the showing flag clears whether the ad finished, was
        // skipped or failed.
        addon.ins.ads.showing = false;
        Refresher.UI();
    }
    #endregion
}
