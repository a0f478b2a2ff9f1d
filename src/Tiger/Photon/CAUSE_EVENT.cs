/*
 * Photon event kinds that LobbyStateManager records as bit numbers. The values follow declaration
 * order from 0, so Raise_Event is bit 0 and PhotonSerializeView_Event is bit 21.
 */
namespace Tiger.Photon
{
    /// <summary>Bit numbers of the Photon events LobbyStateManager records</summary>
    public enum CAUSE_EVENT
    {
        /// <summary>
        /// Inserting or reordering a member shifts the bit number of every member after it.
        /// </summary>
        Raise_Event,
        ConnectMaster_Event,
        ConnectPhoton_Event,
        ConnectFail_Event,
        CreateRoom_Event,
        CustomAuthFailed_Event,
        DisconnectPhoton_Event,
        ConnectPhotonFailed_Event,
        JoinLobby_Event,
        JoinRoom_Event,
        LeftRoom_Event,
        MasterSwitch_Event,
        Ownershiprequest_Event,
        CreateRoomFailed_Event,
        CustomRoomPropChange_Event,
        PhotonInstantiate_Event,
        JoinRoomFailed_Event,
        PhotonMaxOccu_Event,
        PhotonPlayerConnect_Event,
        PhotonPlayerDisconnect_Event,
        PlayerPropChange_Event,
        PhotonSerializeView_Event,
    }
}
