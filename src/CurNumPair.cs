/// <summary>
/// Pairs a loaded currency entry with an amount; mail and currency gains pass these around.
/// </summary>
public class CurNumPair {
    public data.currency_element cur;
    public int num;

    public CurNumPair(data.currency_element cur, int num) {
        this.cur = cur;
        this.num = num;
    }
}
