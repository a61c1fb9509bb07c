/// <summary>
/// One product: its name and its price as read from data_iap.
/// </summary>
public class data_iap_element {
    public string name;
    public decimal price;
}
