/*
 * Purchase service contract: setup, a purchase with result callbacks, and prices looked up by
 * product name.
 */
using System;

public interface IGarlicIapInterface {
    void initialize();
    void Purchase(data_iap_element product, Action success, Action failed);
    string localizedPriceString(string name_withoutPrefix);
    decimal localizedPrice(string name_withoutPrefix);
}
