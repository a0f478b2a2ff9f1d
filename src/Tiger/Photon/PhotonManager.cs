/*
 * Holds the one scene-wide entry point to multiplayer. Lobby calls pass straight to the
 * LobbyStateManager component that Awake adds to the same GameObject, and Update drives it each
 * frame. The lobby reports back through the Invoke-style methods, which forward to the single
 * callback of each kind that the UI registered. Battle traffic goes through an RPCCommandManager
 * that is created per battle; the chat callback is kept on this object so that it reaches each new
 * manager.
 */
namespace Tiger.Photon
{
    using System;
    using System.Collections.Generic;
    using Tiger.InGame;
    using Tiger.Photon.InGame;
    using UnityEngine;

    /// <summary>Multiplayer facade: owns the lobby state manager and the battle RPC manager, and passes lobby events to the registered callbacks</summary>
    public class PhotonManager : MonoBehaviour
    {
        public delegate void RoomJoinCallBack();
        public delegate void GoBattleCallBack();

        /// <summary>
        /// Set by the latest Awake; OnDestroy clears it only when it still points at the object
        /// being destroyed.
        /// </summary>
        public static PhotonManager Instance { get; private set; }

        private LobbyStateManager _lobby;
        private RPCCommandManager _rpc;
        private int _errorCount;

        private RoomJoinCallBack _roomJoinCallback;
        private Action<int> _errorCallback;
        private Action<int, LobbyPlayer> _joinPlayerCallback;
        private Action<int, LobbyPlayer> _leavePlayerCallback;
        private Action<int, bool> _playerReadyCallback;
        private GoBattleCallBack _goBattleCallback;
        private Action<int> _roomInfoCallback;
        private Action<int> _roomSpeedCallback;
        private Action<int, string, uint> _chatCallback;

        /// <summary>Set by LobbyStateManager once it has registered for Photon events</summary>
        public bool Initialized { get; set; }

        /// <summary>A battle outside a multiplayer room runs on the local relay</summary>
        public bool OfflineMode
        {
            // Also true while connected but outside a room, so a solo battle counts as offline.
            get { return PhotonNetwork.offlineMode || !PhotonNetwork.inRoom; }
        }

        public bool IsHostConnect
        {
            // True only in a room where the host's actor index equals this client's own.
            get { return PhotonNetwork.inRoom && LobbyData.Instance.GetHostPlayerIndex() == LobbyData.Instance.MyActorIndex; }
        }

        private void Awake()
        {
            Instance = this;
            // Custom Photon types are registered before the lobby component exists, so anything
            // the lobby sends can already be serialized.
            TBCustomTypes.Register();
            _lobby = gameObject.AddComponent<LobbyStateManager>();
        }

        private void Update()
        {
            // The lobby gets its frame time from here, not from its own Update.
            _lobby.OnUpdate(Time.deltaTime);
        }

        private void OnDestroy()
        {
            // Any running battle's RPC game is ended before the singleton reference is dropped.
            EndRPCBattle();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        //############################################################
        // Lobby
        //############################################################

        public void HostCreateRoom(string masteraddress, string roomname, uint event_id, uint stage_id, int deck_id, int team_id)
        {
            _lobby.HostCreateRoom(masteraddress, roomname, event_id, stage_id, deck_id, team_id);
        }

        /// <summary>The event and stage of the room come from the room plug-in's join check</summary>
        public void JoinRoom(string masteraddress, string roomname, uint event_id, uint stage_id, int deck_id, int team_id, int join_type)
        {
            _lobby.JoinRoom(masteraddress, roomname, deck_id, team_id, join_type);
        }

        public void ExitRoom()
        {
            // The battle RPC game ends before the room is left.
            EndRPCBattle();
            _lobby.ExitRoom();
        }

        public void SetReady(bool readyState, bool autoSetting)
        {
            _lobby.SetReady(readyState, autoSetting);
        }

        public void UpdateRoomInfo(string room_comment, int recruit_type, bool recommend_limit)
        {
            _lobby.UpdateRoomInfo(room_comment, recruit_type, recommend_limit);
        }

        public void UpdateRoomSpeed(bool fast_mode)
        {
            _lobby.UpdateGameSpeed(fast_mode);
        }

        public void BattleStateEnd()
        {
            _lobby.BattleStateEnd();
        }

        public void StartInGameIndicator()
        {
            _lobby.StartInGameIndicator();
        }

        public void StopInGameIndicator()
        {
            _lobby.StopInGameIndicator();
        }

        public void SetBattleIndicator(float value)
        {
            // Does nothing when LobbyData has no entry for this client's own player.
            LobbyPlayer player = LobbyData.Instance.GetMyPlayerInfo();
            if (player != null)
            {
                player.SetIndicator(value);
            }
        }

        public void ResetData()
        {
            LobbyData.Instance.CloseGameData();
        }

        public void ClearInGameData()
        {
            LobbyData.Instance.ClearInGameData();
        }

        public bool IsMyTeamIndex(int teamIndex)
        {
            // Team indices are compared with this client's deck index.
            return teamIndex == LobbyData.Instance.MyDeckIndex;
        }

        public void IncrementError()
        {
            _errorCount++;
        }

        public void ResetErrorCount()
        {
            _errorCount = 0;
        }

        //############################################################
        // Callbacks
        //############################################################

        public void ResetCallBackHandler()
        {
            // Only the lobby callbacks are cleared; the chat callback in _chatCallback stays, and
            // so does the one already handed to the RPC manager.
            _roomJoinCallback = null;
            _errorCallback = null;
            _joinPlayerCallback = null;
            _leavePlayerCallback = null;
            _playerReadyCallback = null;
            _goBattleCallback = null;
            _roomInfoCallback = null;
            _roomSpeedCallback = null;
        }

        /// <summary>
        /// Each setter replaces the previous callback of its kind, so only one listener per event
        /// exists at a time.
        /// </summary>
        public void SetRoomJoinSuccess(RoomJoinCallBack callback) { _roomJoinCallback = callback; }
        public void SetErrorCallback(Action<int> callback) { _errorCallback = callback; }
        public void SetJoinPlayerCallBack(Action<int, LobbyPlayer> callback) { _joinPlayerCallback = callback; }
        public void SetLeavePlayerCallBack(Action<int, LobbyPlayer> callback) { _leavePlayerCallback = callback; }
        public void SetPlayerReadyCallback(Action<int, bool> callback) { _playerReadyCallback = callback; }
        public void SetGobattleCallback(GoBattleCallBack callback) { _goBattleCallback = callback; }
        public void SetRoomInfoCallback(Action<int> callback) { _roomInfoCallback = callback; }
        public void SetRoomGameSpeedCallback(Action<int> callback) { _roomSpeedCallback = callback; }

        /// <summary>
        /// An event whose callback is null is dropped without notice.
        /// </summary>
        public void RoomJoinSuccess() { if (_roomJoinCallback != null) _roomJoinCallback(); }
        public void ErrorCallback(int code) { if (_errorCallback != null) _errorCallback(code); }
        public void JoinPlayerCallBack(int index, LobbyPlayer player) { if (_joinPlayerCallback != null) _joinPlayerCallback(index, player); }
        public void LeavePlayerCallBack(int index, LobbyPlayer player) { if (_leavePlayerCallback != null) _leavePlayerCallback(index, player); }
        public void PlayerReadyCallback(int index, bool ready) { if (_playerReadyCallback != null) _playerReadyCallback(index, ready); }
        public void GoBattle() { if (_goBattleCallback != null) _goBattleCallback(); }
        public void RoomInfoResult(int result) { if (_roomInfoCallback != null) _roomInfoCallback(result); }
        public void RoomSpeedResult(int result) { if (_roomSpeedCallback != null) _roomSpeedCallback(result); }

        //############################################################
        // Battle RPC
        //############################################################

        public void CreateIngameRPC()
        {
            // Each call builds a fresh manager and replaces the reference held in _rpc.
            _rpc = new RPCCommandManager();
            _rpc.Initialize();
            // Hands over a chat callback registered before the manager existed.
            _rpc.SetChatReceiveCallBack(_chatCallback);
        }

        public void EndRPCBattle()
        {
            if (_rpc != null)
            {
                // _rpc stays assigned after this, so later calls still reach the ended manager.
                _rpc.EndRPCGame();
            }
        }

        /// <summary>Solo, PvP and raid battles: the relay runs in this process</summary>
        public void BattleStart()
        {
            // Order matters: lobby data is reset first, then the manager is built, then set up for
            // the local relay.
            LobbyData.Instance.Initialize();
            CreateIngameRPC();
            _rpc.OfflineInitialize();
        }

        /// <summary>Called from the relay thread as well as from Photon events</summary>
        public void RaiseEvent(byte code, object content, int sender)
        {
            // The field is read once into a local, so a replacement from the other thread between
            // the check and the call cannot swap managers mid-call.
            RPCCommandManager rpc = _rpc;
            // Only the SEND_SERVER_RPC code is passed on; every other code, and any event arriving
            // with no manager, is ignored.
            if (code == RaiseEventCode.SEND_SERVER_RPC && rpc != null)
            {
                rpc.PhotonPeerRaiseEvent(code, content, sender);
            }
        }

        public void Send_RpcCommand(int code, bool sendToSelf, params object[] parameters)
        {
            RPCCommandManager rpc = _rpc;
            if (rpc != null)
            {
                // With no manager the command is silently dropped.
                rpc.SendRpcCommand(code, sendToSelf, parameters);
            }
        }

        public void SendRPCChatMessage(string name, uint stamp)
        {
            // The sender is identified by deck index, the stamp is widened to long for the RPC
            // parameters, and sendToSelf is true so the local client receives its own chat too.
            Send_RpcCommand(RPCCommandCode.CLIENT_CHAT_STAMP, true, LobbyData.Instance.MyDeckIndex, name, (long)stamp);
        }

        public void SetChatReceiveCallBack(Action<int, string, uint> callback)
        {
            // Stored here as well as given to the current manager, so CreateIngameRPC can pass it
            // to later managers.
            _chatCallback = callback;
            if (_rpc != null)
            {
                _rpc.SetChatReceiveCallBack(callback);
            }
        }

        public long RPCLastSerialNo()
        {
            // 0 before any battle manager exists.
            return _rpc != null ? _rpc.LastSerialNo : 0;
        }

        public void QueExecute(BattleManager manager, long serial)
        {
            // Fills a fresh queue with the commands the manager returns for this serial number and
            // runs them against the battle manager; _rpc must exist, or this throws
            // NullReferenceException.
            Queue<RPCCommandData> queue = new Queue<RPCCommandData>();
            _rpc.GetRPCCommandQueue(serial, ref queue);
            _rpc.QueExecute(queue, manager);
        }
    }
}
