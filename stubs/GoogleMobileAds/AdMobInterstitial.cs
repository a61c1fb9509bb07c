// Stand-in for the AdMob interstitial (addon.admob_interstitial).
using UnityEngine;

namespace GoogleMobileAds
{
    public class AdMobInterstitial
    {
        public void ShowInterstitial()
        {
            Debug.Log("AdMob interstitial shown");
        }
    }
}
