/// <summary>
/// Byte-backed receiver groups; the default value, 0, is Others.
/// </summary>
public enum ReceiverGroup : byte
{
    Others, 
    All, 
    MasterClient
}
