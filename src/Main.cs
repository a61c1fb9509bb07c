/*
 * Starts the game. Awake sets the static instances, then makes the ui and addon objects, whose own
 * Awake runs as they are added. Start is a coroutine: it waits for the Android check and, only in
 * the EU region, for the GDPR check. It then sets the font, starts ads and purchases and fires
 * Refresher.Initiate.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour {
    public static Main ins;

    public class build_options {
        public bool TesterMod = false;
        public float Version = 1.2f;
    }
    public build_options BuildOptions = new build_options();

    void Awake() {
        ins = this;
        // data has to exist first, because a saved game found by the player constructor looks up
        // each mail's currency in data.ins.
        data.ins = new data();
        player.ins = new player();
        new GameObject("ui").AddComponent<ui>();
        new GameObject("addon").AddComponent<addon>();
    }

    IEnumerator Start() {
        yield return StartCoroutine(addon.ins.android.IE_Check());
        if (addon.ins.eu_gdpr.IsEURegion())
            yield return StartCoroutine(addon.ins.eu_gdpr.IE_Check());
        addon.ins.fontchanger.set_font(addon_setting.language);
        addon.ins.ads.Initialize();
        addon.ins.iap.Initialize();
        Refresher.Initiate.Invoke();
        MyDebug.Log("Main: started");
    }
}
