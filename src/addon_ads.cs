using System;
using UnityEngine;

public class addon_ads : MonoBehaviour {
    public bool showing;

    // The first one that is ready shows the ad; Unity Ads, last, shows it when none is.
    private IGarlicInterstitialAdInterface[] ads = { new addon_ads_oneway(), new addon_ads_unity() };

    public void Initialize() {
        foreach (IGarlicInterstitialAdInterface ad in ads)
            ad.Initialize();
    }

    public void Show(Action success) {
        showing = true;
        IGarlicInterstitialAdInterface shown = Array.Find(ads, ad => ad.IsAdReady) ?? ads[ads.Length - 1];
        shown.Show(success, null, null);
    }
}
