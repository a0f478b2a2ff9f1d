/// <summary>
/// View synchronization options; the default value, 0, is Off.
/// </summary>
public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
