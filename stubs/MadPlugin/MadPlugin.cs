// Stand-in for the Android permission plug-in. The system dialog is answered by the taps
// "MadPlugin Allow" and "MadPlugin Deny"; the device's answers are kept with PlayerPrefs.
using System;
using UnityEngine;

public class MadPlugin : MonoBehaviour
{
    private static MadPlugin ins;
    private string[] asked;
    private Action<bool, string[]> answer;

    public static MadPlugin instance
    {
        get { return ins != null ? ins : (ins = new GameObject("MadPlugin").AddComponent<MadPlugin>()); }
    }

    public void setPluginDebug(bool debug) { }

    public bool checkPermission(string name)
    {
        return PlayerPrefs.GetInt("MadPlugin.granted." + name) == 1;
    }

    // True once a request for it was denied.
    public bool shouldShowRequestPermissionRationale(string name)
    {
        return PlayerPrefs.GetInt("MadPlugin.denied." + name) == 1;
    }

    public void requestPermission(string names, Action<bool, string[]> callback)
    {
        asked = names.Split(',');
        answer = callback;
        Debug.Log("[system dialog] Allow access: " + names + "? (MadPlugin Allow / MadPlugin Deny)");
    }

    public void Allow() { Answer(true); }

    public void Deny() { Answer(false); }

    private void Answer(bool granted)
    {
        if (answer == null) return;
        foreach (string name in asked) PlayerPrefs.SetInt("MadPlugin." + (granted ? "granted." : "denied.") + name, 1);
        PlayerPrefs.Save();
        Action<bool, string[]> callback = answer;
        answer = null;
        callback(granted, granted ? null : asked);
    }
}
