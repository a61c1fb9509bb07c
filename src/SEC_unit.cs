// SEC's constants: C# forbids a member named like its class, so SEC inherits them.
public class SEC_unit {
    public const float SEC = 1f;
    public const float MIN = 60f;
}
