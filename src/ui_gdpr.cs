/*
 * Consent panel buttons: accept saves the flag that ends the waiting coroutine, and policy opens a
 * page.
 */
using UnityEngine;

public class ui_gdpr : MonoBehaviour
{
    public void OnClick_Accept()
    {
        addon.ins.eu_gdpr.accepted = true;
    }

    public void OnClick_Policy()
    {
        string url = "https://policies.example/privacy_eu.txt";
        Application.OpenURL(url);
    }
}
