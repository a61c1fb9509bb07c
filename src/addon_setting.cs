/*
 * Holds settings: autosave per instance, while the language is static and shared.
 */
using UnityEngine;

public class addon_setting : MonoBehaviour {
    public bool autosave = true;
    public static stringFormat.lang_type language = stringFormat.lang_type.en;

    public static string lang_type_string {
        get { return language.ToString(); }
    }
}
