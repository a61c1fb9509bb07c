using UnityEngine;

public class ui_alert : MonoBehaviour {
    // is_key: the first argument is a key of the strings, not text.
    public void alert(string key, bool is_key, params object[] args) {
        string text = is_key ? stringFormat.get_language(key) : key;
        Debug.Log("[alert] " + string.Format(text, args));
    }
}
