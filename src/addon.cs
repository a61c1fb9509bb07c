/*
 * Builds the layer of platform services. Awake publishes addon.ins and adds every service as a
 * component of this one GameObject, so they share its lifetime. Main.Start reaches them through
 * addon.ins once Awake has run. The Play Games and AdMob objects are plain instances, made
 * together with the addon.
 */
using UnityEngine;
using Candlelight.UI;

public class addon : MonoBehaviour {
    public static addon ins;

    public addon_android android;
    public addon_eu_gdpr eu_gdpr;
    public addon_fontchanger fontchanger;
    public addon_gc gc;
    public addon_iap iap;
    public addon_ralvaren ralvaren;
    public addon_ads ads;
    public addon_setting setting;
    public addon_www www;

    public GooglePlayGames.PlayGamesSocial social = new GooglePlayGames.PlayGamesSocial();
    public GoogleMobileAds.AdMobInterstitial admob_interstitial = new GoogleMobileAds.AdMobInterstitial();

    void Awake() {
        ins = this;
        android = gameObject.AddComponent<addon_android>();
        eu_gdpr = gameObject.AddComponent<addon_eu_gdpr>();
        fontchanger = gameObject.AddComponent<addon_fontchanger>();
        // The font changer's fonts and styles are filled in right after it is added, before
        // Main.Start calls set_font.
        fontchanger.arial = new Font("Arial");
        fontchanger.nanumgothic = new Font("NanumGothic");
        fontchanger.defaultStyle = new HyperTextStyles { name = "default" };
        fontchanger.numberStyle = new HyperTextStyles { name = "number" };
        gc = gameObject.AddComponent<addon_gc>();
        iap = gameObject.AddComponent<addon_iap>();
        ralvaren = gameObject.AddComponent<addon_ralvaren>();
        ads = gameObject.AddComponent<addon_ads>();
        setting = gameObject.AddComponent<addon_setting>();
        www = gameObject.AddComponent<addon_www>();
    }
}
