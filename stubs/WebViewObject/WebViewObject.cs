// Stand-in for the web view plug-in: prints the address it loads and reports it loaded on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> loaded;

    public void Init(Action<string> cb = null, Action<string> ld = null, Action<string> err = null)
    {
        loaded = ld;
    }

    public void SetMargins(int left, int top, int right, int bottom) { }

    public void LoadURL(string url)
    {
        Debug.Log("[web view] " + url);
        StartCoroutine(Loaded(url));
    }

    private IEnumerator Loaded(string url)
    {
        yield return null;
        if (loaded != null) loaded(url);
    }

    public void SetVisibility(bool visible)
    {
        Debug.Log("[web view] " + (visible ? "shown" : "hidden"));
    }
}
