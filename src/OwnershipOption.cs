/// <summary>
/// Ownership choices; the default value, 0, is Fixed.
/// </summary>
public enum OwnershipOption
{
    Fixed, 
    Takeover, 
    Request
}
