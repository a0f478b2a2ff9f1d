/// <summary>
/// IO error codes for overflow on read or write and for a type mismatch.
/// </summary>
public enum UsCmdIOErrorCode
{
    ReadOverflow,
    WriteOverflow,
    TypeMismatched
}
