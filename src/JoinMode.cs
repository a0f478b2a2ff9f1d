/// <summary>
/// Byte-backed join modes from Default at 0 to RejoinOnly at 3.
/// </summary>
public enum JoinMode : byte
{ 
    Default, 
    CreateIfNotExists, 
    JoinOrRejoin, 
    RejoinOnly 
}
