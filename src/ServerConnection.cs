/// <summary>
/// Server kinds; the default value, 0, is MasterServer.
/// </summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}
