/*
 * What each interstitial source offers; addon_ads shows through the first one whose IsAdReady is
 * true.
 */
using System;

public interface IGarlicInterstitialAdInterface {
    bool IsAdReady { get; }
    void Initialize();
    bool Show(Action OnShowSuccess, Action OnShowSkipped, Action OnShowFailed);
}
