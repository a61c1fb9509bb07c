/// <summary>
/// A single static instance holds a flag that starts off false.
/// </summary>
public class godmod {
    public static godmod ins = new godmod();
    public bool isGodmod = false;
}
