/*
 * Stores consent as a 0/1 PlayerPrefs flag; a coroutine shows the prompt panel, waits each frame
 * until the flag reads 1, then hides it. A separate check matches the device region against fixed
 * country codes.
 */
using UnityEngine;
using System.Collections;

public class addon_eu_gdpr : MonoBehaviour
{
    private const string GDPR_PRF = "addon_gdpr";

    private string[] eu_countries =
    {
        "GR", "NL", "DK", "DE", "LV", "RO", "LU", "LT", "MT", "BE", "BG", "SE", "ES", "SK",
        "SI", "IE", "EE", "GB", "AT", "IT", "CZ", "HR", "CY", "PT", "PL", "FR", "FI", "HU"
    };

    public bool IsEURegion()
    {
        string region = PreciseLocale.GetRegion().Trim();
        Debug.Log(region);

        foreach (string s in eu_countries)
        {
            Debug.Log(s);
            // Case-sensitive exact match, so a lowercase region never matches.
            if (s.Equals(region))
                return true;
        }

        return false;
    }

    public bool accepted
    {
        get
        {
            // The first read stores 0, so a missing key counts as not accepted.
            if (!PlayerPrefs.HasKey(GDPR_PRF))
            {
                PlayerPrefs.SetInt(GDPR_PRF, 0);
                PlayerPrefs.Save();
            }

            return PlayerPrefs.GetInt(GDPR_PRF) == 1;
        }

        set
        {
            PlayerPrefs.SetInt(GDPR_PRF, (value == true) ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public IEnumerator IE_Check()
    {
        if (accepted == false) ui.ins.gdpr.gameObject.SetActive(true);
        while (accepted == false) yield return null;
        ui.ins.gdpr.gameObject.SetActive(false);
    }
}
