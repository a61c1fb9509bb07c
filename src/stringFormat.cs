using UnityEngine;
using SimpleJSON_Ex;

public class stringFormat {
    public enum lang_type { kr, en, jp, ch, tw }

    private static JSONNode strings;

    // The text of the key; the key where there is none.
    public static string get_language(string key) {
        if (strings == null)
            strings = JSON.Parse(Resources.Load<TextAsset>("strings").text);
        return strings[key] == null ? key : strings[key].Value;
    }
}
