/*
 * Loads the game's static tables once, when the constructor runs. data_currency is read as a JSON
 * array of currency keys, each mapped to an entry whose key is itself. data_iap is read as a JSON
 * object from product name to price, and each price is kept as a decimal.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON_Ex;

public class data {
    public static data ins;

    public class currency_element {
        public string key;
    }
    public class currency_table {
        public Dictionary<string, currency_element> dic = new Dictionary<string, currency_element>();

        public currency_element Get_Dic(string key) {
            // Throws KeyNotFoundException for a key that data_currency did not list, and
            // ArgumentNullException for null.
            return dic[key];
        }
    }
    public currency_table currency = new currency_table();
    public Dictionary<string, data_iap_element> iap = new Dictionary<string, data_iap_element>();

    public data() {
        // A missing resource comes back as null, so reading its text throws
        // NullReferenceException.
        JSONNode currencies = JSON.Parse(Resources.Load<TextAsset>("data_currency").text);
        // A repeated key only replaces the earlier entry.
        for (int i = 0; i < currencies.Count; i++)
            currency.dic[currencies[i]] = new currency_element { key = currencies[i] };
        JSONNode products = JSON.Parse(Resources.Load<TextAsset>("data_iap").text);
        foreach (string name in products.Keys)
            iap[name] = new data_iap_element { name = name, price = (decimal)products[name].AsFloat };
    }
}
