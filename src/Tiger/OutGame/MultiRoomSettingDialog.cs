/*
 * Edits a multiplayer room's comment, target and level restriction through a dialog, and holds the
 * room settings used to create or join a room. Initialize must run first: it stores the settings
 * object, hooks the dialog buttons and builds the toggle holders, and Show then copies the stored
 * values into the widgets. Confirm reads the widgets back into that same MultiRoomSettings object
 * and sets the state to OK. Closing reports the last state and the object to the callback given to
 * SetCloseEvent. MultiRoomSettings takes its defaults from the key-value table and messages, and
 * Matching chooses between CreateRoom and JoinRoom.
 */
using System;
using System.Collections.Generic;
using Message;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    [Serializable]
    public class MultiRoomSettingDialog {
        // Ex: DialogMultiSetting
        [SerializeField]
        DialogControl _dialog = null;

        // // Comment

        // Ex: InputFieldLobbyMultiComment
        [Space]
        [SerializeField]
        InputField _commentField = null;

        // // Target
        // Ex: ToggleMultiCommentTargetAnyone

        [Header("Target")]
        [SerializeField]
        Toggle _targetAnyone = null;

        // Ex: ToggleMultiCommentTargetFriend
        [SerializeField]
        Toggle _targetFriend = null;

        // Ex: ToggleMultiCommentTargetClub
        [SerializeField]
        Toggle _targetClub = null;

        /// <summary>
        /// Built in Initialize in the order anyone, friend, club, skipping unassigned toggles; each
        /// holder pairs a toggle with an int from the key-value table, and that int becomes Target
        /// when its toggle is on.
        /// </summary>
        ToggleIntHolder[] _targetToggleHolders;

        // // Level
        // Ex: TextMultiCommentLevel
        [Space]
        [SerializeField]
        Text _levelText = null;

        // Ex: ToggleMultiCommentLevelOFF
        [SerializeField]
        Toggle _levelOff = null;

        // Ex: ToggleMultiCommentLevelON
        [SerializeField]
        Toggle _levelOn = null;

        /// <summary>
        /// The off toggle is paired with false and the on toggle with true; the value of the one
        /// that is on becomes IsRestrictedLevel.
        /// </summary>
        ToggleBoolHolder[] _levelToggleHolders;

        /// <summary>
        /// Reported on close. Show resets it to CANCEL and only the confirm button sets OK, so a
        /// close without confirm reports CANCEL.
        /// </summary>
        [SerializeField]
        ButtonState _buttonState = ButtonState.CANCEL;

        public enum ButtonState {
            CANCEL,
            OK
        }

        public delegate void OnButtonEvent(ButtonState state, MultiRoomSettings setting);

        /// <summary>
        /// Holds a single callback: SetCloseEvent replaces any earlier one, and while none is set
        /// OnClose does nothing.
        /// </summary>
        OnButtonEvent _buttonEvent = null;

        /// <summary>
        /// Refers to the caller's own object, not a copy, so the edits that GetSettings writes are
        /// visible to the caller after confirm.
        /// </summary>
        MultiRoomSettings _currentSetting;

        public void Initialize(MultiRoomSettings settings) {
            _currentSetting = settings;

            if (_dialog != null) {
                _dialog.onClose.AddListener(OnClose);

                if (_dialog.confirmButton != null)
                    _dialog.confirmButton.onClick.AddListener(() => { _currentSetting = GetSettings(); OnClickButton(ButtonState.OK); });
                if (_dialog.cancelButton != null)
                    _dialog.cancelButton.onClick.AddListener(() => OnClickButton(ButtonState.CANCEL));
            }

            if (_commentField != null) {
                _commentField.characterLimit = DBaccessor.DB.Instance.CommonKeyValue.IntValue(14011u);
                _commentField.onValidateInput += ValidateInputText.Validation;
            }

            // The null checks keep holders from an earlier call, so later calls reuse the first
            // toggles and key values.
            if (_targetToggleHolders == null) {
                var toggles = new List<ToggleIntHolder>();
                if (_targetAnyone != null) {
                    var data = DBaccessor.DB.Instance.CommonKeyValue.IntValue(14004u);
                    toggles.Add(new ToggleIntHolder(_targetAnyone, data));
                }

                if (_targetFriend != null) {
                    var data = DBaccessor.DB.Instance.CommonKeyValue.IntValue(14001u);
                    toggles.Add(new ToggleIntHolder(_targetFriend, data));
                }

                if (_targetClub != null) {
                    var data = DBaccessor.DB.Instance.CommonKeyValue.IntValue(14002u);
                    toggles.Add(new ToggleIntHolder(_targetClub, data));
                }

                _targetToggleHolders = toggles.ToArray();
            }

            if (_levelToggleHolders == null) {
                var toggles = new List<ToggleBoolHolder>();

                if (_levelOff != null) {
                    toggles.Add(new ToggleBoolHolder(_levelOff, false));
                }

                if (_levelOn != null) {
                    toggles.Add(new ToggleBoolHolder(_levelOn, true));
                }

                _levelToggleHolders = toggles.ToArray();
            }
        }

        /// <summary>
        /// Does nothing until Initialize has stored a settings object. Resetting to CANCEL here
        /// means a dialog reopened after a confirm reports OK again only if confirm is pressed
        /// again.
        /// </summary>
        public void Show() {
            if (_currentSetting == null)
                return;

            OnClickButton(ButtonState.CANCEL);

            // set comment
            if (_commentField != null)
                _commentField.text = _currentSetting.Comment;

            // set target
            if (!_targetToggleHolders.IsNullOrEmpty()) {
                _targetToggleHolders.ForEach(t => t.EqualToToggleValue(_currentSetting.Target));
            }

            // level
            if (!_levelToggleHolders.IsNullOrEmpty()) {
                _levelToggleHolders.ForEach(t => t.EqualToToggleValue(_currentSetting.IsRestrictedLevel));
            }

            if (_levelText != null) {
                // Message 10399 is formatted with the recommended level of the stage that is built
                // from StageId.
                _levelText.text = MessageManager.Instance.GetMessage(10399, _currentSetting.Stage.RecommendedLevel);
            }

            if (_dialog != null)
                _dialog.Show();
        }

        /// <summary>
        /// Each value falls back to the stored one when its widget is missing or, for toggles, when
        /// none is on; for example, if no target toggle is on, Target keeps its old value. A null
        /// comment becomes empty, and UpdateInfo also sets the open flag to its default of true.
        /// </summary>
        MultiRoomSettings GetSettings() {
            if (_currentSetting == null)
                return null;

            var comment = (_commentField != null) ? _commentField.text : _currentSetting.Comment;
            if (comment == null)
                comment = string.Empty;

            var targetData = _targetToggleHolders.IsNullOrEmpty() ? null : _targetToggleHolders.Find(t => t.IsOn);
            var target = targetData != null ? targetData.Data : _currentSetting.Target;

            var levelToggle = _levelToggleHolders.IsNullOrEmpty() ? null : _levelToggleHolders.Find(t => t.IsOn);
            var isRestrictedLevel = levelToggle != null ? levelToggle.Data : _currentSetting.IsRestrictedLevel;

            _currentSetting.UpdateInfo(comment, target, isRestrictedLevel);

            return _currentSetting;
        }

        void OnClose(DialogControl dlg) {
            if (_buttonEvent != null)
                _buttonEvent(_buttonState, _currentSetting);
        }

        void OnClickButton(ButtonState state) {
            _buttonState = state;
        }

        public void SetCloseEvent(OnButtonEvent ev) {
            _buttonEvent = ev;
        }
    }

    /// <summary>
    /// Room state shared by the dialog and the matching calls; while no comment is stored, Comment
    /// returns DefaultComment.
    /// </summary>
    public class MultiRoomSettings {
        string _comment;
        bool _isOpen = false;

        public MultiRoomSettings() { }

        /// <summary>
        /// The comment stays null, so Comment returns DefaultComment, and Target and
        /// IsRestrictedLevel keep their type defaults.
        /// </summary>
        public MultiRoomSettings(int recruit, bool locked, int policy) {
            Recruit = recruit;
            Policy = policy;
            IsLock = locked;

            RoomName = string.Empty;
            RoomAddress = string.Empty;
        }

        /// <summary>
        /// Returns the instance held by Common.Data, so changes made through it appear wherever
        /// that instance is used.
        /// </summary>
        public static MultiRoomSettings current {
            get { return Common.Data.Instance.MultiSettings; }
        }

        public static int GetRecruitType(uint tableIndex) {
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(tableIndex);
        }

        public static int GetPolicyType(uint tableIndex) {
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(tableIndex);
        }

        public int Recruit { get; private set; }

        public int Policy { get; private set; }

        public bool IsLock { get; private set; }

        public string Comment { get { return (_comment != null) ? _comment : DefaultComment; } }

        public int Target { get; private set; }

        public bool IsRestrictedLevel { get; private set; }

        public string RoomName { get; set; }

        public string RoomAddress { get; set; }

        public uint EventId { get; set; }

        public uint StageId { get; set; }

        public int JoinType { get; set; }

        public bool IsFastGameSpeed { get; set; }

        /// <summary>
        /// Recruit and Target both read key 14004u. The default comment is stored as text here, so
        /// Comment no longer falls back after a reset.
        /// </summary>
        public void Reset() {
            Recruit = GetRecruitType(14004u);
            IsLock = false;
            Policy = GetPolicyType(15000u);
            RoomName = string.Empty;
            RoomAddress = string.Empty;
            _comment = DefaultComment;
            Target = DefaultTarget;
            IsRestrictedLevel = DefaultRestricuedLevel;
            _isOpen = DefaultOpen;
            this.JoinType = 0;
        }

        /// <summary>
        /// The host path takes StageId from the current stage selection before creating the room.
        /// The guest path uses whatever StageId is already set, for example by Apply, together with
        /// the join type given here.
        /// </summary>
        public void Matching(bool isHost, string address, string roomname, int guestJoinType) {
            RoomAddress = address;
            RoomName = roomname;
            this.JoinType = guestJoinType;
            if (isHost) {
                CreateRoom();
            }else {
                JoinRoom();
            }
        }

        void CreateRoom() {
            StageId = StageSelectRecord.current.Stage.StageId;

            var team = PlayerStatus.current.currentMultiTeam;
            Tiger.Photon.PhotonManager.Instance.HostCreateRoom(RoomAddress, RoomName, EventId, StageId, team.deck_number, team.number);
        }

        void JoinRoom() {
            var team = PlayerStatus.current.currentMultiTeam;
            Tiger.Photon.PhotonManager.Instance.JoinRoom(RoomAddress, RoomName, 1, StageId, team.deck_number, team.number, this.JoinType);
        }


        /// <summary>
        /// Copies only recruit, policy, lock, room name, address and stage. Comment, target, level
        /// restriction, event, join type and speed keep their own values.
        /// </summary>
        public void Apply(MultiRoomSettings settings) {
            Recruit = settings.Recruit;
            Policy = settings.Policy;
            IsLock = settings.IsLock;
            RoomName = settings.RoomName;
            RoomAddress = settings.RoomAddress;

            StageId = settings.StageId;
        }

        public void UpdateInfo(string comment, int target, bool isRestrictedLevel, bool isOpen = true) {
            _comment = comment;
            Target = target;
            IsRestrictedLevel = isRestrictedLevel;
            _isOpen = isOpen;
        }

        /// <summary>
        /// Builds a new Stage on each read, from StageId in multiplayer mode.
        /// </summary>
        public Stage Stage {
            get { return Stage.Create(StageId, (int)DBaccessor.SettingdData.Defs.modes.MULTI_PLAY); }
        }

        public static string DefaultComment {
            get { return MessageManager.Instance.GetMessage(10400); }
        }

        public static int DefaultTarget {
            get { return GetRecruitType(14004u); }
        }

        public static bool DefaultRestricuedLevel {
            get { return false; }
        }

        public static bool DefaultOpen {
            get { return false; }
        }
    }
}
