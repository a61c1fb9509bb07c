using System;

using UnityEngine;


#if PLY_IOS
    using Prime31;
#endif

using SimpleJSON_Ex;

using CodeStage.AntiCheat.ObscuredTypes;

public class addon_iap : MonoBehaviour
{
    
    private IGarlicIapInterface iap_interface;


    float restore_xsolla_time_count;
    float RESTORE_XSOLLA_TIME = SEC.SEC * 30;


    private void Awake() {
        iap_interface = gameObject.AddComponent<addon_iap_xsolla_ralvaren>();

    }
    public void Initialize() {

        iap_interface.initialize();
    }

    public void Purchase(data_iap_element product, Action action_success) {

        iap_interface.Purchase(product, action_success, null);
    }

    public string localizedPriceString(string name_withoutPrefix) {
        return iap_interface.localizedPriceString(name_withoutPrefix);
    }

    public decimal localizedPrice(string name_withoutPrefix) {
        return iap_interface.localizedPrice(name_withoutPrefix);
    }


    void Update() {
        restore_xsolla_time_count += Time.deltaTime;

        if(restore_xsolla_time_count >= RESTORE_XSOLLA_TIME) {
            (iap_interface as addon_iap_xsolla_ralvaren).Restore_Xsolla_Item();
            restore_xsolla_time_count = 0f;
        }

    }
}
