/// <summary>
/// Byte keys 0, 1 and 2 naming the mode and two secret entries.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}
