/// <summary>
/// Connection states; the default value, 0, is Disconnected, and InitializingApplication is 4.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
