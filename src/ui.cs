/*
 * Creates the dialog objects, each on its own GameObject, and publishes ui.ins; the GDPR dialog
 * starts inactive.
 */
using UnityEngine;

public class ui : MonoBehaviour {
    public static ui ins;

    public ui_alert alert;
    public ui_warning warning;
    public ui_loading loading;
    public ui_gdpr gdpr;

    void Awake() {
        ins = this;
        alert = new GameObject("ui_alert").AddComponent<ui_alert>();
        warning = new GameObject("ui_warning").AddComponent<ui_warning>();
        loading = new GameObject("ui_loading").AddComponent<ui_loading>();
        gdpr = new GameObject("ui_gdpr").AddComponent<ui_gdpr>();
        gdpr.gameObject.SetActive(false);
    }
}
