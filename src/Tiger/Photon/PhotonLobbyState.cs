namespace Tiger.Photon
{
    /// <summary>Lobby states; the values are those the states' GetStateType returns</summary>
    public enum PhotonLobbyState
    {
        NONE = 0,
        SEARCH_ROOM = 1,
        CONNECT = 2,
        CRATE_ROOM = 3,
        JOIN_ROOM = 4,
        USER_CHECK = 5,
        ON_ROOM = 6,
        ON_BATTLE = 7,
        ON_RESULT = 8,
        ERROR = 9,
        EXITROOM = 10,
    }
}
