/*
 * Bridges networking callbacks to a lobby state machine and to the shared LobbyData and
 * PhotonManager singletons. Start builds the state machine, subscribes to raised events and
 * registers this GameObject so SendMessage-style callbacks reach the OnXxx handlers below. Each
 * callback sets one CAUSE_EVENT bit in _callbackEvent, which callers poll and clear; failures also
 * switch the state to ERROR. Incoming event code 123 is dispatched by command number to update
 * LobbyData and notify PhotonManager, and the public request methods send their commands as event
 * code 122. OnUpdate has to be driven from outside each frame: it forwards timer-flagged loading
 * progress and then advances the state machine.
 */
namespace Tiger.Photon
{
    using System.Collections.Generic;
    using System.Timers;
    using Caltenex.WebNetwork;
    using Tiger;
    using Tiger.Photon.State;
    using UnityEngine;
    /// <summary>ロビーステートの管理を行うクラス統括者クラス</summary>
    public class LobbyStateManager : MonoBehaviour
    {
        /// <summary>ロビーの状態を管理するクラスオブジェクト</summary>
        private LobbyStateMachine _state;
        /// <summary>発生したイベントを記憶するビット値</summary>
        private uint _callbackEvent;
        /// <summary>インゲーム中ローディングの進捗に応じたイベント発生用タイマー</summary>
        private Timer LoadingProgressTimer;
        /// <summary>ローディング進捗の送信要求(メインスレッドで処理する)</summary>
        private volatile bool _indicatorSendRequested;
        /// <summary>インゲーム中ローディングの報告間隔(ミリ秒)</summary>
        private const double INDICATOR_INTERVAL = 1000;
        /// <summary>前回のフレームのPhotonStateDetails</summary>
        private ClientState prevPhotonStateDetail;

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // The state machine gets this component so its states can call back into it. Handlers
            // such as OnConnectionFail and LobbyRaiseEvent call _state directly, so it is created
            // before subscribing.
            _state = new LobbyStateMachine(this);
            _state.Change(PhotonLobbyState.NONE);
            // Every raised event now reaches CallbackPhotonPeerRaiseEvent; OnDestroy removes the
            // same delegate.
            PhotonNetwork.OnEventCall += CallbackPhotonPeerRaiseEvent;

            // Registering this GameObject lets the SendMessage-based callbacks reach the handlers
            // below, private ones included. A set is created when none exists yet and is always
            // written back, so a new set takes effect.
            HashSet<GameObject> list = PhotonNetwork.SendMonoMessageTargets;
            if (list == null)
            {
                list = new HashSet<GameObject>();
            }

            if (!list.Contains(gameObject))
            {
                list.Add(gameObject);
            }

            PhotonNetwork.SendMonoMessageTargets = list;
            
            // Seeded here so a previous detailed connection state exists before the first
            // OnUpdate.
            this.prevPhotonStateDetail = PhotonNetwork.connectionStateDetailed;

            // Set last, after subscription and target registration are in place.
            PhotonManager.Instance.Initialized = true;
        }

        /// <summary>
        /// 破棄処理時、イベントに登録したものを解除する
        /// </summary>
        private void OnDestroy()
        {
            // Mirrors Start: the same delegate is removed so no event reaches a destroyed
            // component.
            PhotonNetwork.OnEventCall -= CallbackPhotonPeerRaiseEvent;

            // The set is changed and written back only when this GameObject is in it; a null set
            // is left as is.
            HashSet<GameObject> list = PhotonNetwork.SendMonoMessageTargets;
            if (list != null && list.Contains(gameObject))
            {
                list.Remove(gameObject);
                PhotonNetwork.SendMonoMessageTargets = list;
            }

            // Destroying the manager also ends a live connection.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>MonoBehaviorのupdateから呼ばれるロビーマネージャの更新処理</summary>
        public void OnUpdate(float deltatime)
        {
            // Refreshed at the top of every update, before the early return below.
            this.prevPhotonStateDetail = PhotonNetwork.connectionStateDetailed;

            // The timer thread only raises this volatile flag, and the send happens here on the
            // main thread. Because it is a bool, several timer ticks between two updates collapse
            // into one send.
            if (_indicatorSendRequested)
            {
                _indicatorSendRequested = false;
                // The timer check drops a request from a tick that fired just before
                // StopInGameIndicator cleared the timer; a missing own player also skips the send.
                if (LoadingProgressTimer != null && LobbyData.Instance.GetMyPlayerInfo() != null)
                {
                    // Sends command 1015 with this client's deck index and current loading
                    // indicator.
                    PhotonManager.Instance.Send_RpcCommand(1015, true,
                        new object[] { LobbyData.Instance.MyDeckIndex, LobbyData.Instance.GetMyPlayerInfo().Indicator });
                }
            }

            if (_state == null)
            {
                // ステート未生成・破棄後は更新しない
                return;
            }

            _state.Update(deltatime);
        }

        /// <summary>イベント発生を検出してイベントを記録する処理</summary>
        private void RaiseEventBit(CAUSE_EVENT bitNo)
        {
            uint bitvalue = (1u << (int)bitNo);
            _callbackEvent = _callbackEvent | bitvalue;
        }

        /// <summary>ロビー管理クラスで記録したイベントを解除する処理(ユーザー向け)</summary>
        public void ClearEventBit(CAUSE_EVENT bitNo)
        {
            uint bitvalue = (1u << (int)bitNo);
            _callbackEvent = _callbackEvent & ~bitvalue;
        }

        /// <summary>ロビー管理クラスで記録したイベントが登録されているか確認する処理(ユーザー向け)</summary>
        public bool IsRaiseEventOccuerd(CAUSE_EVENT bitNo)
        {
            uint bitvalue = (1u << (int)bitNo);
            return ((_callbackEvent & bitvalue) == 0) ? false : true;
        }

        /// <summary>ロビー管理クラスで記録したイベントをすべて解除する処理(ユーザー向け)</summary>
        public void AllClearEventBit()
        {
            _callbackEvent = 0;
        }

        /// <summary>ロビー管理クラスで受けたイベントを処理する関数</summary>
        private void LobbyRaiseEvent(object i_content, int i_senderid)
        {
            // The payload is keyed by byte; key 0 holds the int command that picks the branch.
            // Commands not listed fall through and do nothing.
            Dictionary<byte, object> data = i_content as Dictionary<byte, object>;
            int command = (int)data[(byte)0];
            switch (command)
            {
                // For a sender not yet known, the entry is added, the sender is recorded as this
                // client's actor, and the join callbacks fire. A known sender's entry is only
                // replaced, with no callbacks. Either way the state moves to ON_ROOM.
                case 1010:
                    int deckPlayerIndex = (int)data[(byte)1];

                    if (!LobbyData.Instance.PlayerDataList().ContainsKey(i_senderid))
                    {
                        // ReceiveLobbyData also replaces the global deck order and, in personal
                        // mode, the room's FastMode.
                        LobbyPlayer lobbyPlayer = this.ReceiveLobbyData(data, true);
                        LobbyData.Instance.PlayerDataList().Add(i_senderid, lobbyPlayer);
                        LobbyData.Instance.MyActorIndex = i_senderid;
                        PhotonManager.Instance.RoomJoinSuccess();

                        // Converted after ReceiveLobbyData stored the new deck order, so the index
                        // reflects the received order.
                        int index = LobbyData.Instance.PhotonActorConvertDeckIndex(i_senderid);
                        PhotonManager.Instance.JoinPlayerCallBack(index, lobbyPlayer);
                    }
                    else
                    {
                        LobbyData.Instance.PlayerDataList()[i_senderid] = this.ReceiveLobbyData(data, true);
                    }

                    _state.Change(PhotonLobbyState.ON_ROOM);
                    break;

                // Same add-or-replace as 1010 but without FastMode or own-actor handling. A new
                // player also fires PlayerReadyCallback with the received ready flag.
                case 1020:
                    int deckPlayerIndex2 = (int)data[(byte)1];

                    if (!LobbyData.Instance.PlayerDataList().ContainsKey(i_senderid))
                    {
                        LobbyPlayer lobbyPlayer = this.ReceiveLobbyData(data, false);
                        LobbyData.Instance.PlayerDataList().Add(i_senderid, lobbyPlayer);

                        int index = LobbyData.Instance.PhotonActorConvertDeckIndex(i_senderid);
                        PhotonManager.Instance.JoinPlayerCallBack(index, lobbyPlayer);
                        PhotonManager.Instance.PlayerReadyCallback(index, lobbyPlayer.MatchReady);
                    }
                    else
                    {
                        LobbyData.Instance.PlayerDataList()[i_senderid] = this.ReceiveLobbyData(data, false);
                    }
                    break;

                // Moves to USER_CHECK and stores the room name from key 1.
                case 1030:
                    _state.Change(PhotonLobbyState.USER_CHECK);
                    LobbyData.Instance.GetRoomData().RoomName = (string)data[(byte)1];
                    break;

                // Keys 2 and 3 must hold boxed longs; unboxing a different numeric type throws.
                case 1040:
                    _state.Change(PhotonLobbyState.USER_CHECK);
                    LobbyData.Instance.GetRoomData().event_id = (long)data[(byte)2];
                    LobbyData.Instance.GetRoomData().stage_id = (long)data[(byte)3];
                    break;

                // The room fields from keys 2 to 4 are applied only when result is 1, but
                // RoomInfoResult always gets the result.
                case 1070:
                    int result = (int)data[(byte)1];
                    if (result == 1)
                    {
                        LobbyData.Instance.GetRoomData().RoomComment = (string)data[(byte)2];
                        LobbyData.Instance.GetRoomData().RecruitType = (int)data[(byte)3];
                        LobbyData.Instance.GetRoomData().RecommendLimit = (bool)data[(byte)4];
                    }
                    PhotonManager.Instance.RoomInfoResult(result);
                    break;

                // FastMode is applied only on result 1; RoomSpeedResult always gets the result.
                case 1080:
                    int result2 = (int)data[(byte)1];
                    if (result2 == 1)
                    {
                        bool fast_mode = (bool)data[(byte)2];
                        LobbyData.Instance.GetRoomData().FastMode = fast_mode;
                    }
                    PhotonManager.Instance.RoomSpeedResult(result2);
                    break;

                case 1060:
                    // ホストから帰ってくるので無視
                    break;

                // Updates ready flag, state and auto setting only for a sender already in the
                // list; unknown senders are ignored and no callback fires.
                case 1050:
                    bool setReady = (bool)data[(byte)1];
                    int stateIndex = (int)data[(byte)2];
                    bool autoset = (bool)data[(byte)3];
                    if (LobbyData.Instance.PlayerDataList().ContainsKey(i_senderid))
                    {
                        LobbyData.Instance.PlayerDataList()[i_senderid].MatchReady = setReady;
                        LobbyData.Instance.PlayerDataList()[i_senderid].State = (LobbyPlayer.PlayerState)stateIndex;
                        LobbyData.Instance.PlayerDataList()[i_senderid].BattleAutoSetting = autoset;

                        int index = LobbyData.Instance.PhotonActorConvertDeckIndex(i_senderid);
                        PhotonManager.Instance.PlayerReadyCallback(index, setReady);
                    }
                    break;

                // The seed defaults to 0 when key 1 is absent. Order here: seed, matching-data
                // copy, per-player states, then GoBattle and ON_BATTLE.
                case 2100:
                    Debug.LogWarningFormat("currentQue: {0}, {1}", data.Count, data.ContainsKey((byte)1));
                    long seed = 0L;
                    if (data.ContainsKey((byte)1))
                    {
                        seed = (long)data[(byte)1];
                    }
                    LobbyData.Instance.SetUpSeed(seed);

                    LobbyData.Instance.CopyDecideMatchingData();

                    // Keys 2 and 3 are parallel arrays of actor id and state. The loop stops at
                    // the shorter one: with 4 keys and 3 values, only 3 pairs are applied. Zero
                    // ids and unknown actors are skipped.
                    int[] key = (int[])data[(byte)2];
                    int[] value = (int[])data[(byte)3];

                    for (int i = 0; i < key.Length && i < value.Length; i++)
                    {
                        if (key[i] != 0 && LobbyData.Instance.PlayerDataList().ContainsKey(key[i]))
                        {
                            LobbyData.Instance.PlayerDataList()[key[i]].State = (LobbyPlayer.PlayerState)value[i];
                        }
                    }

                    PhotonManager.Instance.GoBattle();

                    _state.Change(PhotonLobbyState.ON_BATTLE);
                    break;

                // Removes the actor named in key 1 (not the sender), then applies the new deck
                // order from key 2 even when that actor was unknown.
                case 3010:
                    int photonActor = (int)data[(byte)1];
                    int[] orderIndex = (int[])data[(byte)2];

                    if (LobbyData.Instance.PlayerDataList().ContainsKey(photonActor))
                    {
                        // The index conversion and the leave callback come before Remove and
                        // RemoveIndex, so both still see the leaving player's entry.
                        int index = LobbyData.Instance.PhotonActorConvertDeckIndex(photonActor);
                        PhotonManager.Instance.LeavePlayerCallBack(index, LobbyData.Instance.PlayerDataList()[photonActor]);
                        LobbyData.Instance.PlayerDataList().Remove(photonActor);
                        LobbyData.Instance.RemoveIndex(photonActor);
                    }

                    LobbyData.Instance.SetDeckIndex(orderIndex);
                    break;

                case 3020:
                    // Only the reason code is kept in LobbyData.
                    int reason = (int)data[(byte)1];
                    LobbyData.Instance.KickReason = reason;
                    string msg = (string)data[(byte)2];
                    break;
            }
        }

        /// <summary>受け取ったデータをLobbyPlayerの型に直す</summary>
        /// <returns>変換後のプレイヤーデータ</returns>
        private LobbyPlayer ReceiveLobbyData(Dictionary<byte, object> data, bool ispersonal)
        {
            // Fields are read from fixed keys 2 to 13, plus 14 in personal mode. A missing key or
            // a differently boxed value throws, which aborts the whole command.
            LobbyPlayer lobbyPlayer = new LobbyPlayer();
            lobbyPlayer.PlayerName = (string)data[(byte)2];
            lobbyPlayer.PlayerLevel = (int)data[(byte)3];
            lobbyPlayer.PlayerIcon = (int)data[(byte)4];

            string tankstring = (string)data[(byte)5];
            // The tank, each card and the costume arrive as JSON strings and are parsed with
            // JsonUtility.
            NwoTank tank = JsonUtility.FromJson<NwoTank>(tankstring);
            lobbyPlayer.Tank = tank;

            string[] cardstring = (string[])data[(byte)6];
            // Cards are written into members by position, so members needs at least as many slots
            // as the array has entries. The literal string "null" gives a card with id 0, card_id
            // 0 and level 1.
            for (int i = 0; i < cardstring.Length; ++i)
            {
                if (cardstring[i] != "null")
                {
                    NwoCard card = JsonUtility.FromJson<NwoCard>(cardstring[i]);
                    lobbyPlayer.members[i].card = card;
                }
                else
                {
                    NwoCard card = new NwoCard();
                    card.id = 0;
                    card.card_id = 0;
                    card.level = 1;
                    lobbyPlayer.members[i].card = card;
                }
            }

            string leaderCostume = (string)data[(byte)7];
            lobbyPlayer.PlayerCostume = JsonUtility.FromJson<LobbyPlayer.LeaderCostume>(leaderCostume);

            int state = (int)data[(byte)8];
            lobbyPlayer.State = (LobbyPlayer.PlayerState)state;

            lobbyPlayer.IsHost = (bool)data[(byte)9];
            lobbyPlayer.PlayerProfileId = (long)data[(byte)10];
            lobbyPlayer.PlayerClub = (long)data[(byte)11];

            // Side effect: every received player record replaces the global deck order.
            int[] deckindex = (int[])data[(byte)12];
            LobbyData.Instance.SetDeckIndex(deckindex);

            bool ready = (bool)data[(byte)13];
            lobbyPlayer.MatchReady = ready;

            // Key 14 is read only in personal mode; other records may leave it out.
            if (ispersonal)
            {
                bool fast_mode = (bool)data[(byte)14];
                LobbyData.Instance.GetRoomData().FastMode = fast_mode;
            }

            return lobbyPlayer;
        }

        /// <summary>Hostのルーム作成実行(ユーザー向け)</summary>
        public void HostCreateRoom(string masteraddress, string roomname,
                                   uint event_id, uint stage_id,
                                    int deck_id, int team_id)
        {
            // Event bits, errors and room parameters are reset first, so bits left from an earlier
            // session no longer report as set through IsRaiseEventOccuerd.
            this.AllClearEventBit();
            LobbyData.Instance.ClearError();
            LobbyData.Instance.GetRoomData().ResetParam();
            // CreateOrder true marks a host attempt; JoinRoom sets it false and otherwise fills
            // the same fields.
            LobbyData.Instance.GetRoomData().CreateOrder = true;
            LobbyData.Instance.GetRoomData().MasterServerAddress = masteraddress;
            LobbyData.Instance.GetRoomData().RoomName = roomname;
            LobbyData.Instance.GetRoomData().event_id = event_id;
            LobbyData.Instance.GetRoomData().stage_id = stage_id;
            LobbyData.Instance.SelectMultiTeamId(deck_id, team_id);
            // The host's join type comes from the common key-value table entry 15010u; JoinRoom
            // takes it from the caller instead.
            LobbyData.Instance.GetRoomData().join_type = DBaccessor.DB.Instance.CommonKeyValue.get_value_int(15010u);
            // SEARCH_ROOM starts the connection sequence for both host and guest.
            _state.Change(PhotonLobbyState.SEARCH_ROOM);
        }

        /// <summary>Guest部屋参加実行(ユーザー向け)</summary>
        public void JoinRoom(string masteraddress, string roomname, int deck_id, int team_id, int join_type)
        {
            // Same reset as HostCreateRoom so a new join starts from clean bits and room data.
            this.AllClearEventBit();
            LobbyData.Instance.ClearError();
            LobbyData.Instance.GetRoomData().ResetParam();
            LobbyData.Instance.GetRoomData().CreateOrder = false;
            LobbyData.Instance.GetRoomData().MasterServerAddress = masteraddress;
            LobbyData.Instance.GetRoomData().RoomName = roomname;
            LobbyData.Instance.SelectMultiTeamId(deck_id, team_id);
            LobbyData.Instance.GetRoomData().join_type = join_type;
            _state.Change(PhotonLobbyState.SEARCH_ROOM);
        }

        /// <summary>ルーム情報を編集する(ユーザー向け)</summary>
        public void UpdateRoomInfo(string room_comment, int recruit_type, bool recommend_limit)
        {
            // Ignored unless the state exists and is ON_ROOM.
            if (_state == null || _state.CurrentState != PhotonLobbyState.ON_ROOM)
            {
                return;
            }

            // Command 600 carries the auth key, the current room name and the three edited fields.
            Dictionary<byte, object> data = new Dictionary<byte, object>();
            data.Add((byte)0, 600);
            string authkey = Tiger.Common.Data.Instance.network_data.auth_key;
            data.Add((byte)1, authkey);
            data.Add((byte)2, LobbyData.Instance.GetRoomData().RoomName);
            data.Add((byte)3, room_comment);
            data.Add((byte)4, recruit_type);
            data.Add((byte)5, recommend_limit);
            // Sent as event code 122 with reliable delivery and default options.
            PhotonNetwork.RaiseEvent(122, data, true, RaiseEventOptions.Default);
        }

        /// <summary>ゲーム速度を編集(ユーザー向け)</summary>
        public void UpdateGameSpeed(bool fast_mode)
        {
            // Only a host connection may send the speed change; others return silently.
            if (!PhotonManager.Instance.IsHostConnect)
            {
                return;
            }

            Dictionary<byte, object> data = new Dictionary<byte, object>();
            data.Add((byte)0, 700);
            string authkey = Tiger.Common.Data.Instance.network_data.auth_key;
            data.Add((byte)1, authkey);
            data.Add((byte)2, LobbyData.Instance.GetRoomData().RoomName);
            data.Add((byte)3, fast_mode);
            PhotonNetwork.RaiseEvent(122, data, true, RaiseEventOptions.Default);
        }

        /// <summary>部屋から退出実行(ユーザー向け)</summary>
        public void ExitRoom()
        {
            // No null guard here: Start must already have created _state.
            _state.Change(PhotonLobbyState.EXITROOM);
        }

        /// <summary>バトル終了(ユーザー向け)</summary>
        public void BattleStateEnd()
        {
            _state.Change(PhotonLobbyState.ON_RESULT);
        }

        /// <summary>バトル(ユーザー向け)</summary>
        public void BattleState()
        {
            _state.Change(PhotonLobbyState.ON_BATTLE);
        }

        /// <summary>ホストプレイヤーキック実行(ユーザー向け)</summary>
        public void HostPlayerKick(int deckPlayerIndex)
        {
            // A host cannot kick its own deck slot.
            if (LobbyData.Instance.MyDeckIndex == deckPlayerIndex)
            {
                return;
            }

            // 並び順の変換
            int photonActor = LobbyData.Instance.DeckIndexCovertPhotonActor(deckPlayerIndex);

            // The deck slot must map to an actor in the player list; otherwise nothing is sent.
            if (!LobbyData.Instance.PlayerDataList().ContainsKey(photonActor))
            {
                return;
            }

            Dictionary<byte, object> data = new Dictionary<byte, object>();
            // Command 500 carries the actor id to remove.
            data.Add((byte)0, 500);
            data.Add((byte)1, photonActor);
            PhotonNetwork.RaiseEvent(122, data, true, RaiseEventOptions.Default);
        }

        /// <summary>準備完了の発行(ユーザー向け)</summary>
        public void SetReady(bool readyState, bool autoSetting)
        {
            // Command 400 carries the ready and auto-setting flags; unlike the room edits, it has
            // no state or host check.
            Dictionary<byte, object> data = new Dictionary<byte, object>();
            data.Add((byte)0, 400);
            data.Add((byte)1, readyState);
            data.Add((byte)2, autoSetting);
            PhotonNetwork.RaiseEvent(122, data, true, RaiseEventOptions.Default);
        }


        /// <summary>
        /// インゲーム中のローディング完了率を送信するタイマーを起動する
        /// </summary>
        public void StartInGameIndicator()
        {
            LoadingProgressTimer = new Timer();
            // Elapsed runs on a thread-pool thread, so the handler only raises the volatile flag
            // and OnUpdate does the Unity and network work.
            LoadingProgressTimer.Elapsed += (sender, e) =>
            {
                _indicatorSendRequested = true;
            };

            // 設定した間隔でイベントハンドラを実行
            LoadingProgressTimer.Interval = INDICATOR_INTERVAL;
            // 定期実行する設定
            LoadingProgressTimer.AutoReset = true;

            LoadingProgressTimer.Start();
        }

        /// <summary>
        /// インゲーム中のローディング完了率を送信するタイマーを停止する
        /// </summary>
        public void StopInGameIndicator()
        {
            // Stop, Dispose and clearing the field make the check in OnUpdate skip any pending
            // request; calling this twice does nothing the second time.
            if (LoadingProgressTimer != null)
            {
                LoadingProgressTimer.Stop();
                LoadingProgressTimer.Dispose();
                LoadingProgressTimer = null;
            }
        }

        //############################################################
        // PhotonMonoBehaviorからのイベント
        //############################################################

        /// <summary>Photon_ロビー管理クラスのスクリプトへ通知が来た内容の判定処理</summary>
        private void CallbackPhotonPeerRaiseEvent(byte i_eventcode, object i_content, int i_senderid)
        {
            // Every raised event sets Raise_Event whatever its code. Code 123 goes to
            // LobbyRaiseEvent, 125 is passed on to PhotonManager, and other codes only leave the
            // bit.
            this.RaiseEventBit(CAUSE_EVENT.Raise_Event);

            if (i_eventcode == 123)
            {
                this.LobbyRaiseEvent(i_content, i_senderid);
            }
            else if (i_eventcode == 125)
            {
                PhotonManager.Instance.RaiseEvent(i_eventcode, i_content, i_senderid);
            }
        }

        /// <summary>Photon_ロビー接続成功の通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnConnectedToMaster()
        {
            // This and the other bit-only handlers below just record the callback for later
            // polling.
            this.RaiseEventBit(CAUSE_EVENT.ConnectMaster_Event);
        }

        /// <summary>Photon_Photon接続の通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnConnectedToPhoton()
        {
            this.RaiseEventBit(CAUSE_EVENT.ConnectPhoton_Event);
        }

        /// <summary>Photon_ロビー接続がエラーで失敗した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnConnectionFail(DisconnectCause cause)
        {
            this.RaiseEventBit(CAUSE_EVENT.ConnectFail_Event);
            // The cause is stored in the shared error data before the state switches to ERROR.
            LobbyData.Instance.GetError().cause = cause;

            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_ルームが自クライアントで作成完了した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnCreatedRoom()
        {
            this.RaiseEventBit(CAUSE_EVENT.CreateRoom_Event);
        }

        /// <summary>Photon_カスタム認証に失敗した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnCustomAuthenticationFailed()
        {
            this.RaiseEventBit(CAUSE_EVENT.CustomAuthFailed_Event);

            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_Photonから切断された通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnDisconnectedFromPhoton()
        {
            this.RaiseEventBit(CAUSE_EVENT.DisconnectPhoton_Event);

            // A disconnect while exiting or already in ERROR is expected and leaves the state
            // alone; any other disconnect switches to ERROR.
            if ((_state.CurrentState != PhotonLobbyState.EXITROOM) &&
                 (_state.CurrentState != PhotonLobbyState.ERROR))
            {
                _state.Change(PhotonLobbyState.ERROR);
            }
        }

        /// <summary>Photon_Photonへの接続に失敗した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            this.RaiseEventBit(CAUSE_EVENT.ConnectPhotonFailed_Event);
            LobbyData.Instance.GetError().cause = cause;

            // The two overloads share one bit. This one records the DisconnectCause, while the
            // NetworkConnectionError one only sets a flag.
            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_Photonへの接続に失敗した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnFailedToConnectToPhoton(NetworkConnectionError info)
        {
            this.RaiseEventBit(CAUSE_EVENT.ConnectPhotonFailed_Event);
            // Only a flag is kept; the info value itself is not stored.
            LobbyData.Instance.GetError().NetworkConnectionError = true;

            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_ロビーへの参加が成功した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnJoinedLobby()
        {
            this.RaiseEventBit(CAUSE_EVENT.JoinLobby_Event);
        }

        /// <summary>Photon_ルームへの参加が成功した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnJoinedRoom()
        {
            this.RaiseEventBit(CAUSE_EVENT.JoinRoom_Event);
        }

        /// <summary>Photon_ルームから退出した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnLeftRoom()
        {
            this.RaiseEventBit(CAUSE_EVENT.LeftRoom_Event);
        }

        /// <summary>Photon_新しいMasterClientに切り替わった際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            this.RaiseEventBit(CAUSE_EVENT.MasterSwitch_Event);
        }

        /// <summary>Photon_別のプレイヤーが所有権をリクエストしたときに呼ばれます。</summary>
        [CalledfromSendMessage]
        private void OnOwnershipRequest(object[] viewAndPlayer)
        {
            this.RaiseEventBit(CAUSE_EVENT.Ownershiprequest_Event);
        }

        /// <summary>Photon_自クライアントの部屋作成要求が失敗すると呼ばれる通知</summary>
        [CalledfromSendMessage]
        private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            this.RaiseEventBit(CAUSE_EVENT.CreateRoomFailed_Event);

            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_ルームのカスタムプロパティが変更された通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnPhotonCustomRoomPropertiesChanged()
        {
            this.RaiseEventBit(CAUSE_EVENT.CustomRoomPropChange_Event);
        }

        /// <summary>Photon_PhotonNetworkでオブジェクトが生成された際に通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            this.RaiseEventBit(CAUSE_EVENT.PhotonInstantiate_Event);
        }

        /// <summary>Photon_ルームへの参加に失敗した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            this.RaiseEventBit(CAUSE_EVENT.JoinRoomFailed_Event);
            // The join-failure flag is set before the switch to ERROR. This handler is public
            // virtual, unlike the other private callbacks.
            LobbyData.Instance.GetError().joinerror = true;

            _state.Change(PhotonLobbyState.ERROR);
        }

        /// <summary>Photon_PhotonのCCUの制限に達した際にPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnPhotonMaxCccuReached()
        {
            this.RaiseEventBit(CAUSE_EVENT.PhotonMaxOccu_Event);
        }

        /// <summary>Photon_他のプレイヤーが部屋に接続したときに呼ばれるフックが入ったPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnPhotonPlayerConnected(PhotonPlayer player)
        {
            this.RaiseEventBit(CAUSE_EVENT.PhotonPlayerConnect_Event);
        }

        /// <summary>Photon_他のプレイヤーが部屋から切断されたときに呼ばれるフックが入ったPhotonから通知が来た関数</summary>
        [CalledfromSendMessage]
        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            this.RaiseEventBit(CAUSE_EVENT.PhotonPlayerDisconnect_Event);

            // Same removal as command 3010, keyed by the leaving player's ID: callback first, then
            // the list entry and deck index are removed.
            if (LobbyData.Instance.PlayerDataList().ContainsKey(otherPlayer.ID))
            {
                int index = LobbyData.Instance.PhotonActorConvertDeckIndex(otherPlayer.ID);
                PhotonManager.Instance.LeavePlayerCallBack(index, LobbyData.Instance.PlayerDataList()[otherPlayer.ID]);
                LobbyData.Instance.PlayerDataList().Remove(otherPlayer.ID);
                LobbyData.Instance.RemoveIndex(otherPlayer.ID);
            }

            int[] deckIndex = LobbyData.Instance.DeckIndex;
        }

        /// <summary>Photon_Playerのカスタムプロパティが更新されると呼び出されます。</summary>
        [CalledfromSendMessage]
        private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            this.RaiseEventBit(CAUSE_EVENT.PlayerPropChange_Event);
        }

        /// <summary>Photon_PhotonViewの同期データを送受信する際に呼び出されます。</summary>
        [CalledfromSendMessage]
        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            this.RaiseEventBit(CAUSE_EVENT.PhotonSerializeView_Event);
        }
    }
}
