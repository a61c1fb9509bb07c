/*
 * Holds the player's progress and keeps it as one JSON string under the PlayerPrefs key "player".
 * The constructor loads that string when present, so data.ins must already exist. Save rebuilds
 * the whole tree from the parts and reads the version from Main.ins. Load mirrors Save and
 * replaces each part's contents instead of merging. LoadCloud runs Load, Save and then
 * Refresher.Initiate, so a cloud save becomes the local one before listeners refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON_Ex;

public class player {
    public static player ins;
    private const string PREF_KEY = "player";

    public class setting_part {
        public string gpgs_id = "";

        // Binds an empty gpgs_id to a non-empty id; true when they match.
        public bool Check_GPGS_id(string id) {
            // With gpgs_id empty, Check_GPGS_id("a") stores "a" and returns true; a later "b"
            // returns false and leaves "a"; an empty or null id returns false and binds nothing.
            if (string.IsNullOrEmpty(gpgs_id) && !string.IsNullOrEmpty(id))
                gpgs_id = id;
            return !string.IsNullOrEmpty(id) && gpgs_id == id;
        }
    }
    public class character_part {
        public rank_rule.elem.rank base_rank;
    }
    public class mail_part {
        /// <summary>
        /// Mail in arrival order; each entry pairs a currency gain with its message.
        /// </summary>
        public List<KeyValuePair<CurNumPair, string>> box = new List<KeyValuePair<CurNumPair, string>>();

        public void Add(CurNumPair pair, string message) {
            box.Add(new KeyValuePair<CurNumPair, string>(pair, message));
            MyDebug.Log("Mail: " + pair.num + " " + pair.cur.key + " - " + message);
        }
    }
    public class currency_part {
        public Dictionary<string, int> amount = new Dictionary<string, int>();

        public void Adds(List<CurNumPair> pairs, Vector3 position) {
            foreach (CurNumPair pair in pairs) {
                int now;
                // TryGetValue leaves now at 0 for a currency not held yet, so a first gain of 5
                // stores 5 and a later -2 leaves 3.
                amount.TryGetValue(pair.cur.key, out now);
                amount[pair.cur.key] = now + pair.num;
                MyDebug.Log("Currency: " + pair.cur.key + " " + amount[pair.cur.key]);
            }
        }
    }
    public class iap_part {
        public List<string> payloads = new List<string>();

        public void add_payload(string payload) {
            // A payload already held is not added twice, but Save runs either way.
            if (!payloads.Contains(payload)) payloads.Add(payload);
            // Goes through player.ins, so player.ins must be set, and the whole save is written at
            // once.
            player.ins.Save();
        }
        public void remove_payload(string payload) {
            // Removes the first match; an unknown payload changes nothing but is still saved.
            payloads.Remove(payload);
            player.ins.Save();
        }
    }
    public class www_part {
        public long last_gift_received;
    }

    /// <summary>
    /// Local clock text of the last Save, in the yyyy-MM-dd HH:mm:ss pattern.
    /// </summary>
    public string savetime = "";
    public setting_part setting = new setting_part();
    public character_part character = new character_part();
    public mail_part mail = new mail_part();
    public currency_part currency = new currency_part();
    public iap_part iap = new iap_part();
    public www_part www = new www_part();
    /// <summary>
    /// The tree built by the last Save; Load leaves it as it was.
    /// </summary>
    public JSONNode json;

    public player() {
        // Without the key every part keeps its defaults: an empty id, no mail, no currency, no
        // payloads and rank rookie.
        if (PlayerPrefs.HasKey(PREF_KEY))
            Load(JSON.Parse(PlayerPrefs.GetString(PREF_KEY)));
    }

    public void Save() {
        savetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // A new tree each time, so nothing from an earlier save lingers in it.
        json = new JSONClass();
        // Assigning through a key that is missing creates it, and every nested key below relies on
        // this.
        json["version"].AsFloat = Main.ins.BuildOptions.Version;
        json["savetime"] = savetime;
        json["setting"]["gpgs_id"] = setting.gpgs_id;
        // The rank is stored as its enum number, from rookie 0 up to miracle 6, so reordering the
        // enum changes what old saves load.
        json["character"]["base_rank"].AsInt = (int)character.base_rank;
        json["mail"] = new JSONArray();
        foreach (KeyValuePair<CurNumPair, string> m in mail.box) {
            JSONClass e = new JSONClass();
            // Only the key is kept; Load looks the entry up again in data.ins.
            e["currency"] = m.Key.cur.key;
            e["num"].AsInt = m.Key.num;
            e["message"] = m.Value;
            json["mail"].Add(e);
        }
        json["currency"] = new JSONClass();
        foreach (KeyValuePair<string, int> kv in currency.amount)
            json["currency"][kv.Key].AsInt = kv.Value;
        json["iap"]["payloads"] = new JSONArray();
        foreach (string payload in iap.payloads)
            json["iap"]["payloads"].Add(payload);
        json["www"]["last_gift_received"] = www.last_gift_received.ToString();
        // SetString updates the prefs in memory; Save writes them out.
        PlayerPrefs.SetString(PREF_KEY, json.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A missing key reads as empty text or 0, so a save without a part loads that part empty; a
    /// null save throws NullReferenceException at the first lookup.
    /// </summary>
    private void Load(JSONNode save) {
        savetime = save["savetime"].Value;
        setting.gpgs_id = save["setting"]["gpgs_id"].Value;
        character.base_rank = (rank_rule.elem.rank)save["character"]["base_rank"].AsInt;
        mail.box.Clear();
        for (int i = 0; i < save["mail"].Count; i++) {
            JSONNode m = save["mail"][i];
            // A mail whose currency is not in data_currency throws here. The mail box is then left
            // partly filled, and the currency, payloads and gift time are not loaded.
            mail.box.Add(new KeyValuePair<CurNumPair, string>(new CurNumPair(data.ins.currency.Get_Dic(m["currency"]), m["num"].AsInt), m["message"]));
        }
        currency.amount.Clear();
        foreach (string key in save["currency"].Keys)
            currency.amount[key] = save["currency"][key].AsInt;
        iap.payloads.Clear();
        for (int i = 0; i < save["iap"]["payloads"].Count; i++)
            iap.payloads.Add(save["iap"]["payloads"][i]);
        // Save writes this value as text; TryParse leaves 0 when the entry is missing or not a
        // whole number.
        long.TryParse(save["www"]["last_gift_received"].Value, out www.last_gift_received);
    }

    // A save from the cloud replaces this one.
    public void LoadCloud(string save) {
        Load(JSON.Parse(save));
        // Saving at once makes the local prefs match the cloud copy before Initiate reruns the
        // start-up listeners.
        Save();
        Refresher.Initiate.Invoke();
        MyDebug.Log("Loaded the cloud save: rank " + character.base_rank);
    }
}
