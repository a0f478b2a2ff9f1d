/*
 * Drives the multiplayer matching room screen as a state machine that runs once per frame. Update
 * calls the Action that the current State maps to, and ChangeState swaps that Action. The static
 * Callback_ methods reach the single _current instance, store the event's data in fields and
 * switch state, so each network event is handled on a later frame. Button handlers do not act at
 * once: they store a delegate in _buttonAction, and Main runs it only while in WaitAction and only
 * on a frame when the event recorder reports no event. Startup goes Load, WaitLoading, ApplyData,
 * WaitFinishApplyData, WaitAction, and most later events pass through WaitFinishApplyTeamData
 * before returning to WaitAction.
 */
using Message;
using System;
using System.Collections.Generic;
using Caltenex;
using Tiger.Common;
using Tiger.Photon;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    public class MultiMatchingWindowControl : MonoBehaviour {
        /// <summary>
        /// Each value except None and ShowRoomSettingDialog gets a method in _stateMethodTable.
        /// Entering an unregistered state leaves Update with nothing to run until a dialog callback
        /// changes state again.
        /// </summary>
        private enum State {
            None, Load, WaitLoading, ApplyData, SetGameSpeed, WaitFinishApplyData, WaitAction, Error, 
            RoomJoin, JoinPlayer, LeavePlayer, PlayerReady, GoBattle,
            WaitResponseMultiInvite, WaitResponseMultiStart,
            WaitFinishApplyTeamData, ShowRoomSettingDialog, RequestPublish, RequestRoomGameSpeed, CheckRoomInfoResult, SetPublish,
            CheckRoomGameSpeedInfo, Dissolution, RoomExit, BackToMultiMain, BackToHome, Finish,
        }

        /// <summary>
        /// Prepare means the local player has not readied yet and Ready means they have.
        /// SetNextReadyButtonState flips between the two values of the current role, so host and
        /// guest values never mix.
        /// </summary>
        private enum ReadyButtonState {
            None, Host_Prepare, Host_Ready, Guest_Prepare, Guest_Ready,
        }

        /// <summary>
        /// Set by the first instance whose Start runs. Every static Callback_ method drops its
        /// event while this is still null.
        /// </summary>
        private static MultiMatchingWindowControl _current = null;

        [SerializeField]
        private MultiMatchingEventRecorder.MultiMatchingMode _mode = MultiMatchingEventRecorder.MultiMatchingMode.Nil;

        [SerializeField]
        private State _currentState = State.None;
        /// <summary>
        /// Built once in Start and emptied in Finish. After Finish, ChangeState finds no entry for
        /// any state, so the screen stops running state methods.
        /// </summary>
        private Dictionary<State, Action> _stateMethodTable = null;
        /// <summary>
        /// The method that Update calls on every frame; a null value leaves Update idle.
        /// </summary>
        private Action _stateMethod = null;
        /// <summary>
        /// Holds at most one pending click, so a later click replaces an earlier one that has not
        /// run yet. Main runs it once and then clears it.
        /// </summary>
        private Action _buttonAction = null;

        [SerializeField]
        private ReadyButtonState _readyButtonState = ReadyButtonState.None;

        [Space]
        [SerializeField]
        private Image _attrributeIcon = null;
        [SerializeField]
        private Text _difficultyText = null;
        [SerializeField]
        private Text _stageNameText = null;
        [SerializeField]
        private Image _fastModeImage = null;
        [SerializeField]
        private Text _totalPowerValueText = null;
        [SerializeField]
        private Text _roomIdValueText = null;

        [Space]
        [SerializeField, NamedArray("Host", "Guest1", "Guest2", "Guest3", "Guest4")]
        private TeamDataControl[] _teamData = null;

        [SerializeField, Header("Host")]
        private RectTransform _hostButtonGroup = null;
        [SerializeField]
        private ButtonAdapter _roomDissolutionButton = null;
        [SerializeField]
        private Toggle _roomGameSpeedToggle = null;
        [SerializeField]
        private ButtonAdapter _publishButton = null;
        [SerializeField]
        private ButtonAdapter _sortieButton = null;
        [SerializeField]
        private Image _sortieCostIcon = null;
        [SerializeField]
        private Text _sortieCostText;

        [SerializeField, Header("Guest")]
        private RectTransform _guestButtonGroup = null;
        [SerializeField]
        private ButtonAdapter _roomExitButton = null;
        [SerializeField]
        private ButtonAdapter _readyButton = null;

        [Space]
        [SerializeField]
        private ButtonAdapter _cancelButton = null;

        [Space]
        [SerializeField]
        private MultiRoomSettingDialog _roomSettingDialog = null;
        /// <summary>
        /// Filled only when the room setting dialog closes with OK, and read by RequestPublish.
        /// </summary>
        private MultiRoomSettings _settingData = null;

        /// <summary>
        /// Captured from MultiRoomSettings.current once player data has loaded. ApplyData does
        /// nothing until this is set.
        /// </summary>
        private MultiRoomSettings _roomData = null;

        /// <summary>
        /// A fresh deck whose team slots mirror the joined players. SetTeamData reads its
        /// TotalPower for the power label.
        /// </summary>
        private Deck _deck = null;

        /// <summary>
        /// Each of the following -1 values means no pending data. Callbacks fill these fields, and
        /// WaitFinishApplyTeamData resets them.
        /// </summary>
        private int _errorCode = -1;
        private int _playerIndex = -1;
        private LobbyPlayer _player = null;
        private bool _isReady = false;
        private int _roomSetting = -1;
        private int _gameSpeedInfo = -1;
        /// <summary>
        /// Maps the int that CommonKeyValue returns for each listed key id back to that key id.
        /// This lets the room info and game speed callbacks, which report those ints, be compared
        /// against fixed key ids.
        /// </summary>
        private Dictionary<int, uint> _infoResultTable = null;

        /// <summary>
        /// Set by OnHome and cleared by OnBack. Dissolution or RoomExit reads it once to pick a
        /// destination and then resets it.
        /// </summary>
        private bool _backToHome = false;

        /// <summary>
        /// Polled by WaitResponseMultiStart. Only the success callback of the start request assigns
        /// it.
        /// </summary>
        private Caltenex.WebNetwork.ApiRpcStagestart.Response _multiStartResponce = null;
        private Caltenex.WebNetwork.ApiChatMultiinvite.Response _inviteResponse = null;
        /// <summary>
        /// Set only by the error callback of the invite request, and polled together with
        /// _inviteResponse by WaitResponseMultiInvite.
        /// </summary>
        private bool _inviteResponseError = false;

        private static PhotonManager Manager { get { return PhotonManager.Instance; } }
        public MultiMatchingEventRecorder EventRecorder { get { return MultiMatchingEventRecorder.current; } }
        public LobbyData LobbyData { get { return LobbyData.Instance; } }

        public bool IsHost { get { return _mode == MultiMatchingEventRecorder.MultiMatchingMode.Host; } }
        public bool IsGuest { get { return _mode == MultiMatchingEventRecorder.MultiMatchingMode.Guest; } }

        /// <summary>
        /// Reads the live room data on every access, so it always reflects the room's current speed
        /// and not a cached copy.
        /// </summary>
        public bool IsFastGameSpeed { get { return LobbyData.GetRoomData().FastMode; } }

        private void Start() {
            // Only the first instance claims _current, so a later duplicate never receives the
            // static callbacks.
            if (_current == null) {
                _current = this;
            }

            // Without a recorder or with Nil mode nothing is wired and the state stays None, so
            // Update never runs a state method.
            if (EventRecorder == null || EventRecorder.MatchingMode == MultiMatchingEventRecorder.MultiMatchingMode.Nil) {
                return;
            }

            _mode = EventRecorder.MatchingMode;

            if (_stateMethodTable == null) {
                _stateMethodTable = new Dictionary<State, Action>();

                RegisterRunMethod(State.Load, Load);
                RegisterRunMethod(State.WaitLoading, WaitLoading);
                RegisterRunMethod(State.ApplyData, ApplyData);
                RegisterRunMethod(State.SetGameSpeed, SetGameSpeed);
                RegisterRunMethod(State.WaitFinishApplyData, WaitFinishApplyData);
                RegisterRunMethod(State.WaitAction, Main);
                RegisterRunMethod(State.Error, Error);
                RegisterRunMethod(State.RoomJoin, RoomJoin);
                RegisterRunMethod(State.JoinPlayer, JoinPlayer);
                RegisterRunMethod(State.LeavePlayer, LeavePlayer);
                RegisterRunMethod(State.PlayerReady, PlayerReady);
                RegisterRunMethod(State.GoBattle, GoBattle);
                RegisterRunMethod(State.WaitResponseMultiInvite, WaitResponseMultiInvite);
                RegisterRunMethod(State.WaitResponseMultiStart, WaitResponseMultiStart);

                RegisterRunMethod(State.WaitFinishApplyTeamData, WaitFinishApplyTeamData);
                RegisterRunMethod(State.RequestPublish, RequestPublish);
                RegisterRunMethod(State.RequestRoomGameSpeed, RequestRoomGameSpeed);
                RegisterRunMethod(State.CheckRoomInfoResult, CheckRoomInfoResult);
                RegisterRunMethod(State.SetPublish, SetPublish);
                RegisterRunMethod(State.CheckRoomGameSpeedInfo, CheckRoomGameSpeedInfo);
                RegisterRunMethod(State.Dissolution, Dissolution);
                RegisterRunMethod(State.RoomExit, RoomExit);
                RegisterRunMethod(State.BackToMultiMain, BackToMultiMain);
                RegisterRunMethod(State.BackToHome, BackToHome);
                RegisterRunMethod(State.Finish, Finish);

            }

            // Keys are the configured ints and values are the key ids. For example, if
            // CommonKeyValue gives N for 14005, a reported value of N maps back to 14005, which
            // both check states treat as their accepting case.
            if (_infoResultTable == null) {
                _infoResultTable = new Dictionary<int, uint>();
                AddRoomInfoResult(14005u);
                AddRoomInfoResult(14006u);
                AddRoomInfoResult(14007u);
                AddRoomInfoResult(14008u);
                AddRoomInfoResult(14009u);
            }

            // Every non-null panel is set up for matching, but only the host's panels get the
            // call-club handler.
            if (!_teamData.IsNullOrEmpty()) {
                for (int i = 0; i < _teamData.Length; i++) {
                    if (_teamData[i] != null) {
                        _teamData[i].Initialize(TeamDataControl.Mode.MultiMatching);
                        _teamData[i].SetTeamFrameMode(false, IsHost);

                        if (IsHost) {
                            _teamData[i].SetButtonEvent(OnCallClub);
                        }
                    }
                }
            }

            if (_hostButtonGroup != null) {
                _hostButtonGroup.gameObject.SetActive(IsHost);
            }

            if (_guestButtonGroup != null) {
                _guestButtonGroup.gameObject.SetActive(IsGuest);
            }

            if (IsHost) {
                if (_roomDissolutionButton != null) {
                    // Passes null because a button press has no header handler that would need to
                    // be pushed again after cancelling.
                    _roomDissolutionButton.onClick.AddListener(() => { OnRoomDissolution(null); });
                }

                if (_roomGameSpeedToggle != null) {
                    _roomGameSpeedToggle.onValueChanged.AddListener(OnRoomGameSpeed);
                }

                if (_publishButton != null) {
                    _publishButton.onClick.AddListener(OnPublish);
                }

                if (_sortieButton != null) {
                    _sortieButton.onClick.AddListener(OnSortie);
                }
            }
         
            if (IsGuest) {
                if (_roomExitButton != null) {
                    _roomExitButton.onClick.AddListener(() => { OnRoomExit(null); });
                }

                if (_readyButton != null) {
                    _readyButton.onClick.AddListener(OnReady);
                }
            }

            if (_cancelButton != null) {
                _cancelButton.onClick.AddListener(OnCancel);
            }

            // Registers the back and home handlers, which Finish removes. The stamina and shop
            // buttons stay disabled until OnDestroy.
            if (HeaderControl.IsAlive()) {
                HeaderControl.PushState(OnBack);
                HeaderControl.PushHome(OnHome);
                HeaderControl.SetInteractiveStaminaButton(false);
                HeaderControl.SetInteractiveShopButton(false);
            }

            // Sets the initial ready state and disables the role's buttons before loading.
            // WaitFinishApplyTeamData turns the buttons back on once the team panels are ready.
            ReadyButtonState next = (IsHost) ? ReadyButtonState.Host_Prepare : ReadyButtonState.Guest_Prepare;
            SetReadyButtonState(next);
            SetButtonInteractable(false);
            ChangeState(State.Load);
        }

        /// <summary>
        /// Ignores a zero id and any id already stored as a value. Dictionary.Add throws if two key
        /// ids yield the same configured int.
        /// </summary>
        private void AddRoomInfoResult(uint uid) {
            if(uid == 0 || _infoResultTable == null) {
                return;
            }

            if (!_infoResultTable.ContainsValue(uid)) {
                _infoResultTable.Add(DBaccessor.DB.Instance.CommonKeyValue.IntValue(uid), uid);
            }
        }

        /// <summary>
        /// Runs one state method per frame. A transition made during this call takes effect on the
        /// next frame.
        /// </summary>
        private void Update() {
            if(_stateMethod != null) {
                _stateMethod();
            }
        }

        /// <summary>
        /// Re-enables the header buttons that Start disabled. The back and home handlers are
        /// removed only in Finish.
        /// </summary>
        private void OnDestroy() {
            if (HeaderControl.IsAlive()) {
                HeaderControl.SetInteractiveStaminaButton(true);
                HeaderControl.SetInteractiveShopButton(true);
            }
        }
        /// <summary>
        /// Starts the load coroutine once and leaves this state at once, so the coroutine is not
        /// restarted on the next frame.
        /// </summary>
        private void Load() {
            StartCoroutine(PlayerStatus.current.LoadData());
            ChangeState(State.WaitLoading);
        }

        /// <summary>
        /// Polls the load flag on every frame until it is true.
        /// </summary>
        private void WaitLoading() {
            if (PlayerStatus.current.isLoadData) {
                _roomData = MultiRoomSettings.current;
                _deck = new Deck();
                ChangeState(State.ApplyData);
            }
        }

        /// <summary>
        /// A recorder event takes priority. When CheckAndDequeueEvent returns true, the pending
        /// button action is left for a later frame.
        /// </summary>
        private void Main() {
            if(EventRecorder != null && EventRecorder.CheckAndDequeueEvent()) {
                return;
            }

            InvokeActionOnce(ref _buttonAction);
        }

        /// <summary>
        /// Stays in this state until both the deck and the room data exist. The cost text is set
        /// for the host whatever the stage's cost type, while the cost icon is set only when that
        /// cost type is nonzero.
        /// </summary>
        private void ApplyData() {
            if (_deck == null || _roomData == null) {
                return;
            }

            if(_roomSettingDialog != null) {
                _roomSettingDialog.Initialize(_roomData);
            }

            if (_roomIdValueText != null) {
                _roomIdValueText.text = _roomData.RoomName;
            }

            if (IsHost) {
                if (DBaccessor.DB.Instance.StageInfo.get_costType(_roomData.Stage.StageId) != 0) {
                    uint costItemIID = DBaccessor.DB.Instance.StageInfo.get_costItem(_roomData.Stage.StageId);

                    if (_sortieCostIcon != null) {
                        ImageCache.SubscribeToImage(_sortieCostIcon, DBaccessor.DB.Instance.ItemInfo.get_icon(costItemIID));
                    }
                }

                if (_sortieCostText != null) {
                    _sortieCostText.text = MessageManager.Instance.GetMessage(12854, _roomData.Stage.CostStamina);
                }
            }

            // WaitFinishApplyData passes straight on to WaitAction. The buttons stay disabled
            // until RoomJoin leads through WaitFinishApplyTeamData.
            ChangeState(State.WaitFinishApplyData);
        }

        /// <summary>
        /// Reached after RoomJoin or after the room accepts a speed change. It then waits for the
        /// team panels to settle.
        /// </summary>
        private void SetGameSpeed() {
            if (_fastModeImage != null) {
                _fastModeImage.gameObject.SetActive(IsFastGameSpeed);
            }

            ChangeState(State.WaitFinishApplyTeamData);
        }

        private void WaitFinishApplyData() {
            ChangeState(State.WaitAction);
        }

        /// <summary>
        /// Polls every frame until every panel reports that it has finished applying data. It then
        /// clears all pending callback data so that later states see -1, enables the role's buttons
        /// and returns to WaitAction.
        /// </summary>
        private void WaitFinishApplyTeamData() {
            if(_teamData.IsNullOrEmpty()) {
                return;
            }

            if(_teamData.TrueForAll((t) => { return t.IsFinishApplyData(); })) {
                SetPlayerData(-1, null);
                SetPlayerReadyData(-1, false);
                SetRoomSetting(-1);
                SetRoomGameSpeedInfo(-1);
                SetButtonInteractable(true);
                ChangeState(State.WaitAction);
            }
        }

        /// <summary>
        /// A guest never sends room info. The host's result comes back later through
        /// Callback_RoomInfo.
        /// </summary>
        private void RequestPublish() {
            if (!IsHost) {
                ChangeState(State.WaitAction);
                return;
            }

            if (Manager != null && _settingData != null) {
                Manager.UpdateRoomInfo(_settingData.Comment, _settingData.Target, _settingData.IsRestrictedLevel);
            }

            ChangeState(State.WaitAction);
        }

        /// <summary>
        /// Requests the opposite of the room's current FastMode and locks the toggle. The toggle is
        /// unlocked again when WaitFinishApplyTeamData re-enables the buttons. The outcome comes
        /// back through Callback_RoomGameSpeed.
        /// </summary>
        private void RequestRoomGameSpeed() {
            if (!IsHost) {
                ChangeState(State.WaitAction);
                return;
            }

            if (Manager != null && LobbyData != null) {
                SetGameSpeedToggleInteractable(false);

                bool fastMode = LobbyData.GetRoomData().FastMode;
                Manager.UpdateRoomSpeed(!fastMode);
            }

            ChangeState(State.WaitAction);
        }

        /// <summary>
        /// 9999 is only an initial value that TryGetValue overwrites. A value of -1 or one that
        /// matches no key id goes straight to WaitAction.
        /// </summary>
        private void CheckRoomInfoResult() {
            uint result = 9999;
            if(_roomSetting != -1 && _infoResultTable.TryGetValue(_roomSetting, out result)) {
                string title = null;
                string message = null;

                switch (result) {
                    // 14005 goes on to SetPublish. 14007 and 14009 share one message, 14008 fills
                    // its message with the configured value of 14011, and every other mapped id,
                    // 14006 included, uses the generic message.
                    case 14005:
                        ChangeState(State.SetPublish);
                        return;
                    case 14007:
                    case 14009:
                        title = MessageManager.Instance.GetMessage(11991);
                        message = MessageManager.Instance.GetMessage(11992);
                        break;
                    case 14008:
                        title = MessageManager.Instance.GetMessage(11991);
                        int restricted = DBaccessor.DB.Instance.CommonKeyValue.IntValue(14011u);
                        message = MessageManager.Instance.GetMessage(11993, restricted);
                        break;
                    default:
                        title = MessageManager.Instance.GetMessage(18878);
                        message = MessageManager.Instance.GetMessage(18879);
                        break;
                }
               
                // While the alert is open the state is None, so nothing else runs. Pressing OK
                // re-enters WaitFinishApplyTeamData. If the header is gone, control falls through
                // to WaitAction.
                if(HeaderControl.IsAlive() &&
                    !message.IsNullOrEmpty() &&
                    !title.IsNullOrEmpty()) {
                    HeaderControl.ShowAlertDialog(message, title, "OK", () => { ChangeState(State.WaitFinishApplyTeamData); }, false);
                    ChangeState(State.None);
                    return;
                }
            }

            ChangeState(State.WaitAction);
        }

        /// <summary>
        /// _roomSetting is still set here because only WaitFinishApplyTeamData clears it. Each
        /// panel switches to frame mode true, and the state then waits for the panels to finish.
        /// </summary>
        private void SetPublish() {
            if (_roomSetting != -1) {
                if (!_teamData.IsNullOrEmpty()) {
                    for (int i = 0; i < _teamData.Length; i++) {
                        if (_teamData[i] != null) {
                            _teamData[i].SetTeamFrameMode(true, IsHost);
                        }
                    }
                }

                ChangeState(State.WaitFinishApplyTeamData);
                return;
            }

            ChangeState(State.WaitAction);
        }


        /// <summary>
        /// 14005 goes on to SetGameSpeed to update the icon. Any other mapped id resets the toggle
        /// to the room's real speed, shows an alert and goes back through WaitFinishApplyTeamData,
        /// which also unlocks the toggle.
        /// </summary>
        private void CheckRoomGameSpeedInfo() {
            uint result = 9999;
            if(_gameSpeedInfo != -1 &&_infoResultTable.TryGetValue(_gameSpeedInfo, out result)) {
                string title = null;
                string message = null;

                switch(result) {
                    case 14005:
                        ChangeState(State.SetGameSpeed);
                        return;
                    case 14006:
                    default:
                        title = MessageManager.Instance.GetMessage(18878);
                        message = MessageManager.Instance.GetMessage(18879);
                        if (_roomGameSpeedToggle != null) {
                            // Changing isOn fires onValueChanged, so OnRoomGameSpeed queues an
                            // action. That action does nothing, because the new value already
                            // equals IsFastGameSpeed.
                            _roomGameSpeedToggle.isOn = IsFastGameSpeed;
                        }

                        if(HeaderControl.IsAlive() &&
                            !message.IsNullOrEmpty() &&
                            !title.IsNullOrEmpty()) {
                            HeaderControl.ShowAlertDialog(message, title, "OK", () => { ChangeState(State.WaitFinishApplyTeamData); }, false);
                            ChangeState(State.None);
                        } else {
                            ChangeState(State.WaitFinishApplyTeamData);
                        }
                        return;
                }
            }

            ChangeState(State.WaitAction);
        }

        /// <summary>
        /// A code of -1 means no error is pending. Codes 0 and 5013 have their own messages, and
        /// every other code gets the generic pair.
        /// </summary>
        private void Error() {
            if(_errorCode == -1) {
                ChangeState(State.WaitAction);
                return;
            }

            string message = null;
            string title = null;
            switch (_errorCode) {
                case 0:
                    message = MessageManager.Instance.GetMessage(16750);
                    title = MessageManager.Instance.GetMessage(16748);
                    break;
                case 5013:
                    title = MessageManager.Instance.GetMessage(10391);
                    message = MessageManager.Instance.GetMessage(10392);
                    break;
                default:
                    title = MessageManager.Instance.GetMessage(10393);
                    message = MessageManager.Instance.GetMessage(10394);
                    break;
            }

            // OK leads back to the multi main scene. The code is cleared and the state set to
            // None, so the dialog is shown only once per error.
            HeaderControl.ShowAlertDialog(message, title, "OK", () => { ChangeState(State.BackToMultiMain); }, false);

            SetErrorCodeData(-1);
            ChangeState(State.None);
        }

        /// <summary>
        /// Requires LobbyData and the local player's panel, which is found at MyDeckIndex. If
        /// either is missing, the state returns to WaitAction.
        /// </summary>
        private void RoomJoin() {
            if (LobbyData == null) {
                ChangeState(State.WaitAction);
                return;
            }

            TeamDataControl team = _teamData[LobbyData.MyDeckIndex];
            if (team == null) {
                ChangeState(State.WaitAction);
                return;
            }

            Stage roomStage = null;

            // The host takes the stage it selected. A guest builds the stage from the room's
            // stage_id and writes it back to StageSelectRecord, so later scenes use the room's
            // stage.
            if (IsHost) {
                roomStage = StageSelectRecord.current.Stage;
            } else {
                uint stageId = (uint)Tiger.Photon.LobbyData.Instance.GetRoomData().stage_id;
                roomStage = Stage.Create(stageId, 2);
            }

            if (roomStage != null) {
                _roomData.StageId = roomStage.StageId;
                _roomData.EventId = (uint)Tiger.Photon.LobbyData.Instance.GetRoomData().event_id;

                if (!IsHost) {
                    StageSelectRecord.current.Stage = roomStage;
                }

                if (_attrributeIcon != null) {
                    ImageCache.SubscribeToImage(_attrributeIcon, DBaccessor.DB.Instance.AttributeType.get_icon(roomStage.info.attribute));
                    _attrributeIcon.gameObject.SetActive(true);
                }

                if (_difficultyText != null) {
                    _difficultyText.text = MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.StageInfo.get_indexMsg(roomStage.StageId));
                    _difficultyText.gameObject.SetActive(true);
                }

                if (_stageNameText != null) {
                    _stageNameText.text = roomStage.Title;
                    _stageNameText.gameObject.SetActive(true);
                }
            }

            // Marks the local player's panel. Call buttons are shown only to the host and are
            // usable only when the player's club is assigned.
            team.SetTeamStatus(IsHost, true);
            for (int i = 0; i < _teamData.Length; i++) {
                if (_teamData[i] != null) {
                    _teamData[i].SetActiveCallButton(IsHost);

                    bool val = PlayerStatus.current.club.isAssigned;
                    _teamData[i].SetInteractableCallButton(val);
                }
            }

            ChangeState(State.SetGameSpeed);
        }

        /// <summary>
        /// Touches only the current role's buttons. The cancel button is handled separately by
        /// SetReadyButtonState and OnCancel.
        /// </summary>
        private void SetButtonInteractable(bool isActive) {
            if(IsHost) {
                if(_roomDissolutionButton != null) {
                    _roomDissolutionButton.interactable = isActive;
                }

                SetGameSpeedToggleInteractable(isActive);

                if (_publishButton != null) {
                    _publishButton.interactable = isActive;
                }

                if (_sortieButton != null) {
                    _sortieButton.interactable = isActive;
                }
            }

            if(IsGuest) {
                if (_roomExitButton != null) {
                    _roomExitButton.interactable = isActive;
                }

                if (_readyButton != null) {
                    _readyButton.interactable = isActive;
                }
            }
        }

        private void SetGameSpeedToggleInteractable(bool isActive) {
            if(_roomGameSpeedToggle != null) {
                _roomGameSpeedToggle.interactable = isActive;
            }
        }

        /// <summary>
        /// Needs both the slot index and the player from Callback_JoinPlayer. Without them it
        /// returns to WaitAction without changes.
        /// </summary>
        private void JoinPlayer() {
            if(_playerIndex == -1 || _player == null) {
                ChangeState(State.WaitAction);
                return;
            }

            SetTeamData(_playerIndex, _player);
            ChangeState(State.WaitFinishApplyTeamData);
        }

        /// <summary>
        /// Uses the same slot data as a join, but passes isJoin false so that the deck slot is
        /// emptied.
        /// </summary>
        private void LeavePlayer() {
            if (_playerIndex == -1 || _player == null) {
                ChangeState(State.WaitAction);
                return;
            }

            SetTeamData(_playerIndex, _player, false);
            ChangeState(State.WaitFinishApplyTeamData);
        }

        /// <summary>
        /// Does nothing until the deck exists. A deck slot gets a new Team only for a join with
        /// data and is set to null otherwise.
        /// </summary>
        private void SetTeamData(int index, LobbyPlayer data, bool isJoin = true) {
            if (_deck == null) {
                return;
            }

            _deck.team[index] = (data != null && isJoin) ? new Team(data) : null;

            if (!_teamData.IsNullOrEmpty() && _teamData[index] != null) {
                bool isExistParty = data != null;
                // isPlayerOwn is true when the slot is not the local player's. The local player's
                // club id is used as partyId and is 0 when it is unknown. For example, if the
                // local player is in club 42 and a player with club 42 joins slot 2, isSameParty
                // is true; for the local player's own slot both flags are false.
                long partyId = (LobbyData != null && _teamData[LobbyData.MyDeckIndex].LobbyPlayer != null) ? _teamData[LobbyData.MyDeckIndex].LobbyPlayer.PlayerClub : 0;
                bool isPlayerOwn = LobbyData != null && index != LobbyData.MyDeckIndex;
                bool isSameParty = isExistParty && isPlayerOwn && partyId != 0 && data.PlayerClub == partyId;
                bool isFriend = (isExistParty && isPlayerOwn) && Tiger.OutGame.PlayerStatus.current.FindFriend(data.PlayerProfileId) != null;
                _teamData[index].SetTeamData(data, isJoin, isSameParty, isFriend);
            }

            // The total power label is refreshed after every join or leave so that it matches the
            // deck.
            if (_totalPowerValueText != null) {
                _totalPowerValueText.text = _deck.TotalPower.ToString();
                _totalPowerValueText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Applies the ready flag stored by Callback_PlayerReady to that slot's panel.
        /// </summary>
        private void PlayerReady() {
            if(_playerIndex == -1) {
                ChangeState(State.WaitAction);
                return;
            }

            _teamData[_playerIndex].SetReady(_isReady);
            ChangeState(State.WaitFinishApplyTeamData);
        }

        /// <summary>
        /// Returns without changing state while any panel is still applying data, so the check
        /// repeats on the next frame until all are done.
        /// </summary>
        private void GoBattle() {
            if(_teamData.IsNullOrEmpty()) {
                ChangeState(State.WaitAction);
                return;
            }

            for(int i = 0; i < _teamData.Length; i++) {
                if(_teamData[i] == null || _teamData[i].IsFinishApplyData()) {
                    continue;
                }

                return;
            }

            if(_cancelButton != null) {
                _cancelButton.interactable = false;
            }

            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1010);
            Sound.SoundManager.StopBGM();

            // The local player's team power is sent with the start request.
            uint totalPower = (uint)_teamData[LobbyData.MyDeckIndex].Team.TotalPower;

            _multiStartResponce = null;
            StartCoroutine(ApiControl.MultiStart(_roomData.StageId, IsHost, _roomData.RoomName, totalPower,
                (res) => {
                    _multiStartResponce = res.response;
                },
                (err) => {
                    if (Manager != null) {
                        Manager.ExitRoom();
                    }
                }
            ));

            ChangeState(State.WaitResponseMultiStart);
        }

        /// <summary>
        /// An error returns to WaitAction. A success hides every panel's call button.
        /// </summary>
        private void WaitResponseMultiInvite() {
            if (_inviteResponseError) {
                ChangeState(State.WaitAction);
                return;
            }

            if (_inviteResponse != null) {
                for (int i = 0; i < _teamData.Length; i++) {
                    if (_teamData[i] != null) {
                        _teamData[i].SetActiveCallButton(false);
                    }
                }

                ChangeState(State.WaitAction);
            }
        }

        /// <summary>
        /// Polls until the start response arrives. It then clears the header state and image cache,
        /// copies the room's FastMode into MultiRoomSettings for the battle, sets the battle mode
        /// and loads the Battle scene.
        /// </summary>
        private void WaitResponseMultiStart() {
            if (_multiStartResponce != null) {
                HeaderControl.ClearState();
                ImageCache.Clear();

                MultiRoomSettings.current.IsFastGameSpeed = Tiger.Photon.LobbyData.Instance.GetRoomData().FastMode;

                BattleMode.Instance.SetModeInfo(2u, _roomData.EventId);
                GameControl.GotoScene("Battle", false, false, false, HeaderControl.StaminaType.Stamina);
                ChangeState(State.Finish);
            }
        }

        /// <summary>
        /// Only the host may dissolve a room. The destination depends on _backToHome, which is
        /// reset after being used.
        /// </summary>
        private void Dissolution() {
            if (!IsHost) {
                ChangeState(State.WaitAction);
                return;
            }

            State toState = _backToHome ? State.BackToHome : State.BackToMultiMain;
            ChangeState(toState);
            _backToHome = false;
        }

        /// <summary>
        /// The guest's counterpart of Dissolution, using the same destination rule.
        /// </summary>
        private void RoomExit() {
            if (!IsGuest) {
                ChangeState(State.WaitAction);
                return;
            }

            State toState = _backToHome ? State.BackToHome : State.BackToMultiMain;
            ChangeState(toState);
            _backToHome = false;
        }
        
        /// <summary>
        /// Resets the room settings and leaves the Photon room before loading the multi main scene.
        /// </summary>
        private void BackToMultiMain() {
            if(_roomData != null) {
                _roomData.Reset();
            }            

            if(Manager != null) {
                Manager.ExitRoom();
            }

            GameControl.GotoScene("MultiMain", true, true);
            ChangeState(State.Finish);
        }

        /// <summary>
        /// Uses the header's home action when the header exists, and otherwise loads the Home scene
        /// directly.
        /// </summary>
        private void BackToHome() {
            if (_roomData != null) {
                _roomData.Reset();
            }            

            if (Manager != null) {
                Manager.ExitRoom();
            }

            if (HeaderControl.IsAlive()) {
                HeaderControl.OnHome();
            } else {
                GameControl.GotoScene("Home");
            }

            ChangeState(State.Finish);
        }

        /// <summary>
        /// Empties the state table first, so the closing ChangeState(None), and any later callback,
        /// finds no method and the screen goes inert.
        /// </summary>
        private void Finish() {
            ClearRunMethodTable();
            if(_infoResultTable != null) {
                _infoResultTable.Clear();
            }

            if (EventRecorder != null && EventRecorder.IsInitialized) {
                EventRecorder.Clear();
            }

            if(HeaderControl.IsAlive()) {
                HeaderControl.RemoveState(OnBack);
                HeaderControl.RemoveHome(OnHome);
            }

            ChangeState(State.None);
        }

        private void ClearRunMethodTable() {
            if (_stateMethodTable != null) {
                _stateMethodTable.Clear();
            }
        }

        /// <summary>
        /// The first registration for a state wins and later ones are ignored.
        /// </summary>
        private void RegisterRunMethod(State state, Action action) {
            if (!_stateMethodTable.ContainsKey(state)) {
                _stateMethodTable.Add(state, action);
            }
        }

        /// <summary>
        /// TryGetValue sets _stateMethod to null for an unregistered state. Callbacks and dialog
        /// closures call this, and the new method first runs on the next Update.
        /// </summary>
        private void ChangeState(State state) {
            _currentState = state;
            _stateMethodTable.TryGetValue(_currentState, out _stateMethod);
        }

        /// <summary>
        /// Clears the action after it runs, so one click runs once.
        /// </summary>
        private void InvokeActionOnce(ref Action action) {
            if (action != null) {
                action();
                action = null;
            }
        }

        /// <summary>
        /// Outside WaitAction it only pushes itself back onto the header and does nothing else.
        /// Inside WaitAction it passes a re-push callback that runs if the user cancels the confirm
        /// dialog.
        /// </summary>
        private void OnBack() {
            if (_currentState != State.WaitAction) {
                HeaderControl.PushState(OnBack);
                return;
            }

            _backToHome = false;
            LeaveMultiMatching(() => { HeaderControl.PushState(OnBack); });
        }

        /// <summary>
        /// Same rules as OnBack, but it marks the exit as going home.
        /// </summary>
        private void OnHome() {
            if (_currentState != State.WaitAction) {
                HeaderControl.PushHome(OnHome);
                return;
            }

            _backToHome = true;
            LeaveMultiMatching(() => { HeaderControl.PushHome(OnHome); });
        }

        /// <summary>
        /// Routes by role. In Nil mode neither branch runs.
        /// </summary>
        private void LeaveMultiMatching(Action Repush = null) {
            if (IsHost) {
                OnRoomDissolution(Repush);
            }

            if (IsGuest) {
                OnRoomExit(Repush);
            }
        }

        /// <summary>
        /// Also requires the dissolution button to exist, even when called from the header. The
        /// queued action opens a confirm dialog: OK goes to Dissolution, and cancel runs Repush and
        /// returns to WaitAction.
        /// </summary>
        private void OnRoomDissolution(Action Repush = null) {
            if (!IsHost || _roomDissolutionButton == null) {
                return;
            }

            _buttonAction = delegate {
                if (HeaderControl.IsAlive()) {
                    string message = MessageManager.Instance.GetMessage(10403);
                    string title = MessageManager.Instance.GetMessage(10404);
                    HeaderControl.ShowConfirmDialog(title, message, "OK", "キャンセル", () => {
                        ChangeState(State.Dissolution);
                    }, () => {
                        if (Repush != null)
                        {
                            Repush();
                        }
                        ChangeState(State.WaitAction);
                    }, false);
                }
            };
        }

        /// <summary>
        /// The queued action sends a request only when the toggle's value differs from the room's
        /// current speed.
        /// </summary>
        private void OnRoomGameSpeed(bool isFast) {
            if(!IsHost || _roomGameSpeedToggle == null) {
                return;
            }

            _buttonAction = delegate {
                if(isFast != IsFastGameSpeed) {
                    ChangeState(State.RequestRoomGameSpeed);
                }
            };
        }

        private void OnPublish() {
            if (!IsHost || _publishButton == null || _roomSettingDialog == null) {
                return;
            }

            // Opens the dialog, blocks other input and enters ShowRoomSettingDialog, which has no
            // method, so Update idles. Only the dialog's close event moves the state on.
            _buttonAction = delegate {
                if(_roomSettingDialog != null) {
                    _roomSettingDialog.SetCloseEvent(
                        (MultiRoomSettingDialog.ButtonState state, MultiRoomSettings settings) => {
                            if (state == MultiRoomSettingDialog.ButtonState.OK) {
                                _settingData = settings;
                                ChangeState(State.RequestPublish);
                            } else {
                                GameControl.SetBlockObject(null);
                                _settingData = null;
                                ChangeState(State.WaitAction);
                            }
                        }
                    );

                    _roomSettingDialog.Show();
                    GameControl.SetBlockObject(gameObject);
                    ChangeState(State.ShowRoomSettingDialog);
                }
            };
        }

        /// <summary>
        /// Valid only from Host_Prepare and only when a ready button is assigned. It marks the host
        /// ready with the saved auto-battle setting and flips to Host_Ready.
        /// </summary>
        private void OnSortie() {
            if (!IsHost || Manager == null || _readyButton == null || _readyButtonState != ReadyButtonState.Host_Prepare) {
                return;
            }

            _buttonAction = delegate {
                Manager.SetReady(true, LocalSaveData.Instance.battle_auto_enabled);
                SetNextReadyButtonState();
            };
        }

        private void OnRoomExit(Action Repush = null) {
            if (!IsGuest) {
                return;
            }

            _buttonAction = delegate {
                if (HeaderControl.IsAlive()) {
                    string message = MessageManager.Instance.GetMessage(10397);
                    string title = MessageManager.Instance.GetMessage(10398);
                    HeaderControl.ShowConfirmDialog(title, message, "OK", "キャンセル", () => {
                        ChangeState(State.RoomExit);
                    }, () => {
                        if (Repush != null) {
                            Repush();
                        }
                        ChangeState(State.WaitAction);
                    }, false);
                }
            };
        }

        /// <summary>
        /// The guest's version of OnSortie, valid only from Guest_Prepare.
        /// </summary>
        private void OnReady() {
            if (!IsGuest || Manager == null || _readyButton == null || _readyButtonState != ReadyButtonState.Guest_Prepare) {
                return;

            }

            _buttonAction = delegate {
                Manager.SetReady(true, LocalSaveData.Instance.battle_auto_enabled);
                SetNextReadyButtonState();
            };
        }

        /// <summary>
        /// Valid only from a Ready state. It clears readiness and flips the button state back to
        /// Prepare.
        /// </summary>
        private void OnCancel() {
            if (Manager == null || _cancelButton == null || _readyButtonState == ReadyButtonState.Host_Prepare || _readyButtonState == ReadyButtonState.Guest_Prepare) {
                return;
            }

            _buttonAction = delegate {
                Manager.SetReady(false, LocalSaveData.Instance.battle_auto_enabled);
                SetNextReadyButtonState();
            };
        }

        /// <summary>
        /// Reacts only to the host's call-club-member button.
        /// </summary>
        private void OnCallClub(TeamDataControl.ButtonState state, Team team) {
            if(!IsHost || state != TeamDataControl.ButtonState.CallClubMember) {
                return;
            }

            _buttonAction = delegate {
                _inviteResponse = null;
                _inviteResponseError = false;

                // The invite text is built from the stage name label that RoomJoin filled in.
                string at_message = MessageManager.Instance.GetMessage(15069, _stageNameText.text);

                StartCoroutine(ApiControl.MultiInvite(at_message, _roomData.RoomName,
                    (res) => {
                        _inviteResponse = res.response;
                    },
                    (err) => {
                        _inviteResponseError = true;

                        // When the error Result is 1, every call button is made non-interactable.
                        if (err.Result == 1) {
                            for (int i = 0; i < _teamData.Length; i++) {
                                if (_teamData[i] != null) {
                                    _teamData[i].SetInteractableCallButton(false);
                                }
                            }
                        }
                    }
                ));

                ChangeState(State.WaitResponseMultiInvite);
            };
        }

        /// <summary>
        /// Needs both buttons and a state other than None. For example, the host goes from
        /// Host_Prepare to Host_Ready, and any other host state goes to Host_Prepare.
        /// </summary>
        private void SetNextReadyButtonState() {
            if (_readyButton == null || _cancelButton == null || _readyButtonState == ReadyButtonState.None) {
                return;
            }

            ReadyButtonState next = ReadyButtonState.None;

            if (IsHost) {
                next = (_readyButtonState == ReadyButtonState.Host_Prepare) ? ReadyButtonState.Host_Ready : ReadyButtonState.Host_Prepare;
            }

            if (IsGuest) {
                next = (_readyButtonState == ReadyButtonState.Guest_Prepare) ? ReadyButtonState.Guest_Ready : ReadyButtonState.Guest_Prepare;
            }

            SetReadyButtonState(next);
        }

        /// <summary>
        /// A Ready state hides the sortie or ready button, shows the cancel button and locks the
        /// role's other buttons. A Prepare state does the opposite.
        /// </summary>
        private void SetReadyButtonState(ReadyButtonState state) {
            if (state == ReadyButtonState.None) {
                return;
            }

            bool isReady = (state == ReadyButtonState.Host_Ready || state == ReadyButtonState.Guest_Ready);

            if (IsHost) {
                if (_sortieButton != null) {
                    _sortieButton.gameObject.SetActive(!isReady);
                }

                if (_roomDissolutionButton != null) {
                    _roomDissolutionButton.interactable = !isReady;
                }

                if (_publishButton != null) {
                    _publishButton.interactable = !isReady;
                }
            }

            if (IsGuest) {
                if (_readyButton != null) {
                    _readyButton.gameObject.SetActive(!isReady);
                }

                if (_roomExitButton != null) {
                    _roomExitButton.interactable = !isReady;
                }
            }

            if (_cancelButton != null) {
                _cancelButton.gameObject.SetActive(isReady);
            }

            _readyButtonState = state;
        }

        /// <summary>
        /// Each callback is dropped until _current is set. Otherwise it stores its data and then
        /// forces the state, replacing whatever state was running.
        /// </summary>
        public static void Callback_Error(int errorCode) {
            if(_current == null) {
                return;
            }

            _current.SetErrorCodeData(errorCode);
            _current.ChangeState(State.Error);
        }

        public static void Callback_RoomJoin() {
            if (_current == null) {
                return;
            }

            _current.ChangeState(State.RoomJoin);
        }

        public static void Callback_JoinPlayer(int index, LobbyPlayer anyPlayer) {
            if (_current == null) {
                return;
            }

            _current.SetPlayerData(index, anyPlayer);
            _current.ChangeState(State.JoinPlayer);
        }

        public static void Callback_LeavePlayer(int index, LobbyPlayer anyPlayer) {
            if (_current == null) {
                return;
            }

            _current.SetPlayerData(index, anyPlayer);
            _current.ChangeState(State.LeavePlayer);
        }

        public static void Callback_PlayerReady(int index, bool isReady) {
            if (_current == null) {
                return;
            }

            _current.SetPlayerReadyData(index, isReady);
            _current.ChangeState(State.PlayerReady);
        }

        public static void Callback_GoBattle() {
            if (_current == null) {
                return;
            }

            _current.ChangeState(State.GoBattle);
        }

        public static void Callback_RoomInfo(int setting) {
            if (_current == null) {
                return;
            }

            _current.SetRoomSetting(setting);
            _current.ChangeState(State.CheckRoomInfoResult);
        }

        public static void Callback_RoomGameSpeed(int gameSpeedInfo) {
            if (_current == null) {
                return;
            }

            _current.SetRoomGameSpeedInfo(gameSpeedInfo);
            _current.ChangeState(State.CheckRoomGameSpeedInfo);
        }

        /// <summary>
        /// Passing the default -1 marks the value as cleared.
        /// </summary>
        private void SetErrorCodeData(int errorCode = -1) {
            _errorCode = errorCode;
        }

        /// <summary>
        /// This shares _playerIndex with SetPlayerReadyData, so a join, leave or ready event
        /// overwrites the index of another event that has not yet been handled.
        /// </summary>
        private void SetPlayerData(int index = -1, LobbyPlayer player = null) {
            _playerIndex = index;
            _player = player;
        }

        private void SetPlayerReadyData(int index = -1, bool isReady = false) {
            _playerIndex = index;
            _isReady = isReady;
        }

        private void SetRoomSetting(int setting = -1) {
            _roomSetting = setting;
        }

        private void SetRoomGameSpeedInfo(int gameSpeedInfo = -1) {
            _gameSpeedInfo = gameSpeedInfo;
        }
    }
}
