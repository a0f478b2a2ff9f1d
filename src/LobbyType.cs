/// <summary>
/// Byte-backed lobby types 0, 2 and 3; no member has the value 1.
/// </summary>
public enum LobbyType : byte
{
    Default,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}
