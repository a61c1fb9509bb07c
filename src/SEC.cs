/// <summary>
/// Declares nothing itself; SEC.SEC gives 1 and SEC.MIN gives 60 through SEC_unit.
/// </summary>
public class SEC : SEC_unit {
}
