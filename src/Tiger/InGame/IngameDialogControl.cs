/*
 * Battle dialog built on DialogControl. ShowDialog sets the title, message, button layout and
 * timer mode for a DialogType or a custom configuration, then calls Show. Show re-syncs the header
 * and back-key service and, if the show armed the timer, restarts the countdown. Update advances
 * that countdown on unscaled time and closes with DialogResult.OverTime once the limit is passed.
 * EnableTimer must run before Show, because Show reads _needsTimerStart through ReStartTimer.
 * _isButtonDisable, isPopBackEvent and the timer fields are shared between the show, close and
 * per-frame paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Message;
using Tiger.OutGame;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.InGame
{
    /// <summary>
    /// インゲーム用のダイアログ
    /// </summary>
    public class IngameDialogControl : DialogControl
    {
        /// <summary>
        /// レイドボス名のデフォルト
        /// </summary>
        const string RAID_BOSS_DUMMY_NAME = "レイドボス";

        /// <summary>
        /// ダイアログ表示タイプ
        /// </summary>
        public enum DialogType
        {
            /// <summary>
            /// NONE is the starting value of _lastDialogType, so Start hides a dialog that no
            /// ShowDialog call has set up yet. ShowDialog(DialogType) returns false for it.
            /// </summary>
            NONE = 0,
            CHOOSE_PAUSE,            // 一時停止中
            CHOOSE_RETIRE,           // リタイア確認
            CHOOSE_CAN_CONTINUE,     // コンティニュー可能
            CHOOSE_CANT_CONTINUE,    // コンティニュー不可能
            CHOOSE_CONTINUE_CONFIRM, // コンティニュー確認
            ERROR_PHOTON_DISCONECT,  // Photonの回線断
            ERROR_HOST_DISCONNECT,   // ホスト切断
            ERROR_DISCONECT,         // 回線断
            ERROR_TIMEOUT,           // タイムアウト
            ERROR_OLD_VERSION ,      // 古いバージョンの可能性
            ERROR_OLD_RESOURCE ,     // 古いリソースの可能性
            ERROR_UNKNOWN ,          // 詳細不明のエラー

            CHOOSE_MULTI_CONTINUE,           // マルチ用コンティニュー可能
            CHOOSE_MULTI_CANT_CONTINUE,      // マルチ用コンティニュー不可能
            CHOOSE_MULTI_RETIRE,             // マルチ用リタイア確認
            CHOOSE_MULTI_CONTINUE_CONFIRM,   // マルチ用コンティニュー確認
            INFO_WAIT_HOST_CONTINUE,         // ホストのコンティニュー待ち

            INFO_RAID_RESULT,                // レイド結果通知

            CHOOSE_PVP_RETIRE,              //対人戦のリタイア確認

            /// <summary>
            /// Recorded only by the ShowDialog overload that takes a configuration. The enum-based
            /// ShowDialog has no case for it and returns false.
            /// </summary>
            CUSTOM,                            // カスタム
        }

        /// <summary>
        /// ダイアログボタンの表示状態
        /// </summary>
        public enum ButtonDispType
        {
            /// <summary>
            /// SetVisibleButtons maps each value to message ids on the red and blue buttons; NONE
            /// hides both.
            /// </summary>
            NONE = 0,           // 表示なし
            CANCEL_RETRANSMIT,  // 中止 再送信
            RETIRE_RETRANSMIT,  // 退出 再送信
            OK,                 // OK
            RETIRE_RESUME,      // 退出 再開
            RETIRE_CONTINUE,    // 退出 継続
            RETIRE,             // 退出
            YES_NO,             // YES NO
        }

        /// <summary>
        /// タイマー状態
        /// </summary>
        public enum TimerStatus
        {
            /// <summary>
            /// DESABLE is set by EnableTimer(false). PLAY is set by ReStartTimer, TakeOverTimer or
            /// an unpause. PAUSE is reached only from PLAY through TimerPause. OVER_TIME is set by
            /// UpdateTimeLimit just before the timeout close.
            /// </summary>
            DESABLE,
            START,
            PLAY,
            PAUSE,
            OVER_TIME,
        }

        /// <summary>
        /// ボタンタイプ
        /// </summary>
        enum ButtonAdapterType
        {
            /// <summary>
            /// Selects which base handler (OnClose, OnCancel, OnYes or OnAlert) SetButton wires to
            /// a button and, optionally, to the back key.
            /// </summary>
            CLOSE,
            CANCEL,
            CONFIRM,
            ALERT,
        }

        #region 設定値
        /// <summary>
        /// Set by EnableTimer during ShowDialog and read by ReStartTimer inside Show. TakeOverTimer
        /// clears it so that a later Show does not reset inherited time.
        /// </summary>
        [SerializeField]
        protected bool _needsTimerStart = false;
        /// <summary>
        /// Limit in seconds, copied into _timeLimit on every restart; it is compared against
        /// accumulated unscaledDeltaTime.
        /// </summary>
        [SerializeField]
        protected float _timeLimitOriginal;

        /// <summary>
        /// Working limit: taken from _timeLimitOriginal on restart, or copied from another dialog
        /// by TakeOverTimer.
        /// </summary>
        protected float _timeLimit;
        /// <summary>
        /// Elapsed seconds, advanced only while timerStatus is PLAY, so a paused timer keeps its
        /// value.
        /// </summary>
        private float _timer = 0.0f;
        private TimerStatus timerStatus = TimerStatus.DESABLE;

        /// <summary>
        /// このクラス使用時に必須のコンポーネント
        /// </summary>
        [SerializeField]
        private RectTransform _rect;
        /// <summary>
        /// 汎用の青ボタン
        /// レッドボタンを単独で使用する場合はこちらではなくレッドボタンを使用すること
        /// </summary>
        [SerializeField]
        private ButtonAdapter _buttonBlue;
        /// <summary>
        /// 汎用の赤ボタン
        /// ボタンを単独で使用する場合はこちらを使用すること
        /// </summary>
        [SerializeField]
        private ButtonAdapter _buttonRed;
        #endregion

        #region コンティニュー時
        /// <summary>
        /// Panel shown when SetContinueContent(false) is called, i.e. the continue cost cannot be
        /// paid.
        /// </summary>
        [Header("CostShortage")]
        [SerializeField]
        private GameObject _costShortageContent;
        [SerializeField]
        Text _shortage_currentCashPoint;
        [SerializeField]
        Text _shortage_costCashPoint;
        [SerializeField]
        Text _shortage_mainText;

        /// <summary>
        /// Panel shown when SetContinueContent(true) is called, with the current token count and
        /// the formatted cost.
        /// </summary>
        [Header("CostSufficient")]
        [SerializeField]
        private GameObject _costSufficientContent;
        [SerializeField]
        private Text _currentCashPoint;
        [SerializeField]
        private Text _costCashPoint;
        [SerializeField]
        private Text _costCashPointMainText;
        #endregion

        #region タイマー
        [Header("Timer")]
        [SerializeField]
        private Text _timerText = null;
        /// <summary>
        /// Last whole-second value written to _timerText. It lets UpdateDispTime skip rewriting the
        /// text on frames where the second has not changed.
        /// </summary>
        private int _dispTime;
        #endregion

        /// <summary>
        /// While true, Close returns at once, including the timeout close. Every ShowDialog clears
        /// it; outside code can set it through IsButtonDesable.
        /// </summary>
        private bool _isButtonDisable;

        /// <summary>
        /// Checked by Start to decide whether the dialog begins hidden.
        /// </summary>
        private DialogType _lastDialogType;

        /// <summary>
        /// Listeners are kept in these lists so ClearCallback removes only those added through
        /// AddCloseCallback/AddClosingCallback, and leaves the Hide listener that Start adds.
        /// </summary>
        private List<UnityAction<DialogControl>> _closeCallback = new List<UnityAction<DialogControl>>();
        private List<UnityAction<DialogControl>> _closingCallback = new List<UnityAction<DialogControl>>();

        // 標準の BackKey のイベントだと順序の概念が無いので、戻るキー操作が出来ない二重表示 すり抜け様の予備動作
        private bool isPopBackEvent;

        /// <summary>
        /// True after a timeout until the next EnableTimer(false), ReStartTimer or TakeOverTimer
        /// changes the status.
        /// </summary>
        public bool IsOverdTime { get { return TimerStatus.OVER_TIME == timerStatus; } }

        public float GetTime { get { return _timer; } }
        public float GetTimeLimit { get { return _timeLimit; } }
        /// <summary>
        /// Remaining seconds; this goes negative after the limit, e.g. limit 10 and timer 10.4
        /// gives -0.4.
        /// </summary>
        public float GetLastTime { get { return _timeLimit - _timer; } }
        public TimerStatus GetTimerStatus { get { return timerStatus; } }

        /// <summary>
        /// Write-only switch for the Close guard; ShowDialog resets it to false.
        /// </summary>
        public bool IsButtonDesable { set { _isButtonDisable = value; } }

        public bool IsShowDialog()
        {
            // Uses activeSelf, so a dialog under an inactive parent still counts as shown.
            return gameObject.activeSelf;
        }

        /// <summary>
        /// 初回起動時
        /// </summary>
        protected override void Start()
        {
            // When dragging is enabled and a title bar exists, each drag event moves the dialog by
            // the pointer delta, keeping its z position.
            if (moveOnDrag && null != titleBar)
            {
                titleBar.OnDragAsObservable()
                    .Subscribe(a =>
                    {
                        Vector3 pos = _rect.position;
                        _rect.SetPositionXYZ(pos.x + a.delta.x, pos.y + a.delta.y, pos.z);
                    })
                    ;
            }

            // Every close ends in Hide. Start runs once per object, so this listener is added
            // once.
            onClose.AddListener(_ =>
                {
                    Hide();
                }
            );

            // A dialog that has not had a ShowDialog call before Start starts hidden; one already
            // set up keeps its state.
            if(DialogType.NONE == _lastDialogType)
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 毎フレーム
        /// </summary>
        protected virtual void Update()
        {
            // The per-frame work is only the countdown.
            UpdateTimeLimit();
        }

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public override void Show()
        {
            // Armed so that a following Close pops the back-key event that SetButton pushed,
            // unless Close or OnCancelClose clears it first.
            isPopBackEvent = true;
            // ※本来は無くても問題無く動作するが 何故かクローズ以外のプロセスでは戻るキー受付順序が残留している
            base.Show();
            HeaderControl.PopState();
            BackKeyService.Instance.Reconnect();

            // Restarts only when the last ShowDialog called EnableTimer(true); EnableTimer(false)
            // has already stopped the timer.
            ReStartTimer();
        }

        /// <summary>
        /// 選択肢時の処理
        /// </summary>
        /// <param name="cause">選択結果</param>
        public override void Close(DialogResult cause = DialogResult.None)
        {
            // Because the guard comes first, a timeout while locked leaves the dialog open with
            // status OVER_TIME. The timer then no longer advances, since it is not PLAY.
            if (_isButtonDisable)
            {
                return;
            }

            base.Close(cause);

            // If result is still None after base.Close even though a real cause was given, later
            // Close calls are ignored until the next ShowDialog, and this call skips the back-key
            // pop.
            if(DialogResult.None == result && DialogResult.None != cause)
            {
                _isButtonDisable = true;
                isPopBackEvent = false;
            }
            // Pops the back-key handler pushed for this dialog's buttons and reconnects the
            // service. This is skipped when the flag was cleared above or by OnCancelClose.
            if (isPopBackEvent) {
                // ※本来は無くても問題無く動作するが 何故かクローズ以外のプロセスでは戻るキー受付順序が残留している
                BackKeyService.Instance.PopEvent();
                BackKeyService.Instance.Reconnect();
            }
            // Re-armed so the next Close pops by default.
            isPopBackEvent = true;
        }

        protected override void OnCancelClose()
        {
            base.OnCancelClose();
            isPopBackEvent = false; // 何故か "キャンセルボタンだと閉じる" と "Closeコール時" で処理順が逆になる ※現状は動作に支障なし
        }

        #region 表示デザイン設定
        /// <summary>
        /// Returns false without showing anything for types that have no case (NONE, CUSTOM). The
        /// message line is visible by default; the continue result types hide it to make room for
        /// the cost panels.
        /// </summary>
        public bool ShowDialog(DialogType type)
        {
            messageText.gameObject.SetActive( true );

            switch (type)
            {
                case DialogType.CHOOSE_PAUSE:
                    titleText.text = MessageManager.Instance.GetMessage(9693);// ポーズ中
                    messageText.text = MessageManager.Instance.GetMessage(9692);// リタイアしますか？
                    SetVisibleButtons(ButtonDispType.RETIRE_RESUME);
                    EnableTimer(false);
                    break;
                case DialogType.CHOOSE_RETIRE:
                    titleText.text = MessageManager.Instance.GetMessage(9697);// ポーズ中
                    messageText.text = MessageManager.Instance.GetMessage(9696);// ポーズ中
                    SetVisibleButtons(ButtonDispType.YES_NO);
                    EnableTimer(false);
                    break;
                case DialogType.CHOOSE_PVP_RETIRE:
                    titleText.text = MessageManager.Instance.GetMessage(20378);// ポーズ中
                    messageText.text = MessageManager.Instance.GetMessage(20377);// ポーズ中
                    SetVisibleButtons(ButtonDispType.YES_NO);
                    EnableTimer(false);
                    break;

                case DialogType.CHOOSE_CAN_CONTINUE:
                    titleText.text = MessageManager.Instance.GetMessage(9689);// 戦闘結果
                    messageText.gameObject.SetActive(false);
                    SetVisibleButtons(ButtonDispType.RETIRE_CONTINUE);
                    EnableTimer(false);
                    SetContinueContent(true);
                    break;
                case DialogType.CHOOSE_CANT_CONTINUE:
                    titleText.text = MessageManager.Instance.GetMessage(9687);// 戦闘終了
                    messageText.gameObject.SetActive(false);
                    SetVisibleButtons(ButtonDispType.RETIRE);
                    EnableTimer(false);
                    SetContinueContent(false);
                    break;
                case DialogType.CHOOSE_CONTINUE_CONFIRM:
                    titleText.text = MessageManager.Instance.GetMessage(19896);// コンティニュー
                    messageText.text = MessageManager.Instance.GetMessage(19895,Common.Data.Instance.BattleData.ContinueCost);
                    SetVisibleButtons(ButtonDispType.YES_NO);
                    EnableTimer(false);
                    SetContinueContent(true);
                    break;

                case DialogType.ERROR_PHOTON_DISCONECT:
                case DialogType.ERROR_DISCONECT:
                case DialogType.ERROR_OLD_VERSION:
                case DialogType.ERROR_OLD_RESOURCE:
                case DialogType.ERROR_UNKNOWN:
                    titleText.text = MessageManager.Instance.GetMessage(9876);// エラー
                    messageText.text = MessageManager.Instance.GetMessage(9877);// 通信接続が切断されました。\nゲームを終了いたします
                    SetVisibleButtons(ButtonDispType.OK);
                    // Among the error types, only the Photon disconnect gets a countdown; the
                    // others wait for OK.
                    EnableTimer(DialogType.ERROR_PHOTON_DISCONECT == type);
                    // The OK button was pushed as a back-key event, so enabling the back key lets
                    // it confirm the error.
                    BackKeyService.Instance.SetEnable(true);
                    break;
                case DialogType.ERROR_HOST_DISCONNECT:
                    titleText.text = MessageManager.Instance.GetMessage(19937); //ぎゅっと！＋
                    messageText.text = MessageManager.Instance.GetMessage(19938);// ホストプレイヤーとのぎゅっと！＋
                    SetVisibleButtons(ButtonDispType.OK);
                    EnableTimer(false); // 常時有効にすると8秒でエラーになり既定のメッセージが出ない
                    BackKeyService.Instance.SetEnable(true);
                    break;
                case DialogType.ERROR_TIMEOUT:
                    titleText.text = MessageManager.Instance.GetMessage(9920);// タイムアウト
                    messageText.text = MessageManager.Instance.GetMessage(9921);// 通信エラーが発生しました
                    SetVisibleButtons(ButtonDispType.OK);
                    EnableTimer(false);
                    break;

                // The multiplayer variants arm the timer, so an unanswered choice closes with
                // OverTime after _timeLimitOriginal seconds.
                case DialogType.CHOOSE_MULTI_CONTINUE:
                    titleText.text = MessageManager.Instance.GetMessage(9689);// 戦闘結果
                    messageText.gameObject.SetActive(false);
                    SetVisibleButtons(ButtonDispType.RETIRE_CONTINUE);
                    EnableTimer(true);
                    SetContinueContent(true);
                    break;
                case DialogType.CHOOSE_MULTI_CANT_CONTINUE:
                    titleText.text = MessageManager.Instance.GetMessage(9687);// 戦闘終了
                    messageText.gameObject.SetActive(false);
                    SetVisibleButtons(ButtonDispType.RETIRE);
                    EnableTimer(true);
                    SetContinueContent(false);
                    break;
                case DialogType.CHOOSE_MULTI_RETIRE:
                    titleText.text = MessageManager.Instance.GetMessage(9697);// ポーズ中
                    messageText.text = MessageManager.Instance.GetMessage(9696);// ポーズ中
                    SetVisibleButtons(ButtonDispType.YES_NO);
                    EnableTimer(true);
                    break;
                case DialogType.CHOOSE_MULTI_CONTINUE_CONFIRM:
                    titleText.text = MessageManager.Instance.GetMessage(19896);// コンティニュー
                    messageText.text = MessageManager.Instance.GetMessage(19895, Common.Data.Instance.BattleData.ContinueCost);
                    SetVisibleButtons(ButtonDispType.YES_NO);
                    EnableTimer(true);
                    SetContinueContent(true);
                    break;
                case DialogType.INFO_WAIT_HOST_CONTINUE:
                    titleText.text = MessageManager.Instance.GetMessage(9887);// ホストの選択を待っています
                    messageText.text = MessageManager.Instance.GetMessage(9888);// 選択中です
                    // Both cost panels are hidden directly because this dialog only waits for the
                    // host.
                    _costSufficientContent.SetActive(false);
                    _costShortageContent.SetActive(false);
                    SetVisibleButtons(ButtonDispType.RETIRE);
                    EnableTimer(true);
                    break;

                case DialogType.INFO_RAID_RESULT:
                    titleText.text = MessageManager.Instance.GetMessage(9889); //レイドバトル結果

                    string bossName = BattleManager.Instance.FixedDataBase.Raid.BossName;
                    int damage = BattleManager.Instance.Info.Raid.TotalDamage;

                    // A null or empty boss name falls back to RAID_BOSS_DUMMY_NAME before
                    // formatting.
                    if(bossName == string.Empty || bossName == null)
                    {
                        bossName = RAID_BOSS_DUMMY_NAME;
                    }

                    messageText.text = MessageManager.Instance.GetMessage(9890, bossName, damage);     //{0}は{1}のダメージを与えた！
                    SetVisibleButtons(ButtonDispType.OK);
                    EnableTimer(false);
                    break;
                default:
                    return false;
            }

            // State is recorded only for a recognised type, after the layout is built and before
            // Show reads it.
            _lastDialogType = type;
            _isButtonDisable = false;
            // Cleared on every successful show, together with the button lock.
            dontCloseBlocker = false;

            Show();
            return true;
        }

        public void ShowDialog(ICustomIngameDialogConfiguration dialogConfig)
        {
            // Drops callbacks left from the previous custom dialog before the configuration can
            // add new ones in OnShowBefore.
            ClearCallback();
            dialogConfig.OnShowBefore(this);
            messageText.gameObject.SetActive(true);
            titleText.text = dialogConfig.GetTitle();

            // The title and message are hidden when the configuration returns null or empty text.
            titleText.gameObject.SetActive(!titleText.text.IsNullOrEmpty());

            messageText.text = dialogConfig.GetMessage();
            messageText.gameObject.SetActive(!messageText.text.IsNullOrEmpty());

            // The timer is not changed here, so Show restarts the countdown only if
            // _needsTimerStart is still true from an earlier call.
            SetVisibleButtons(dialogConfig.GetButtonType());

            _lastDialogType = DialogType.CUSTOM;
            _isButtonDisable = false;
            dontCloseBlocker = false;

            Show();

            // Runs after Show, so the configuration sees the dialog with its buttons wired and the
            // back-key events pushed.
            dialogConfig.OnShowAfter(this);
        }
        #endregion

        #region 表示制御系
        /// <summary>
        /// オリジナルダイアログのタイマーを引き継ぐ
        /// ※オリジナルの方は閉じる
        /// </summary>
        /// <param name="original">オリジナルのダイアログ</param>
        public void TakeOverTimer(IngameDialogControl original)
        {
            // The timer resumes as PLAY whatever the original's status was. Clearing
            // _needsTimerStart stops a later Show from resetting it. Example: original timer 3.2
            // with limit 10 displays 6.
            _needsTimerStart = false;
            timerStatus = TimerStatus.PLAY;
            _timer = original.GetTime;
            _timeLimit = original.GetTimeLimit;

            UpdateDispTime(true);

            // Only the timer text visibility is swapped; the original's countdown state is left as
            // it is.
            SetActiveUI(true);
            original.SetActiveUI(false);
        }

        public void SetActiveUI(bool isActive)
        {
            if (null != _timerText)
            {
                _timerText.gameObject.SetActive(isActive);
            }
        }

        public void ClearCallback()
        {
            // Each tracked listener is removed from the base events before the lists are emptied.
            int i = 0;
            for (; i < _closeCallback.Count; i++)
            {
                onClose.RemoveListener(_closeCallback[i]);
            }
            _closeCallback.Clear();

            i = 0;
            for (; i < _closingCallback.Count; i++)
            {
                onClosing.RemoveListener(_closingCallback[i]);
            }
            _closingCallback.Clear();
        }

        public void AddCloseCallback(UnityAction<DialogControl> callback)
        {
            _closeCallback.Add(callback);
            onClose.AddListener(callback);
        }

        public void AddClosingCallback(UnityAction<DialogControl> callback)
        {
            _closingCallback.Add(callback);
            onClosing.AddListener(callback);
        }

        /// <summary>
        /// 表示サイズの変更
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        private void SetRectSize(float width, float height)
        {
            _rect.sizeDelta = new Vector2(width, height);
        }
        #endregion

        #region ボタン制御
        /// <summary>
        /// ボタンの表示種類の指定
        /// テキストによって表示されるボタンがコロコロ変わるため
        /// </summary>
        /// <param name="type">ボタン種類</param>
        private void SetVisibleButtons(ButtonDispType type)
        {
            // Clears listeners on the base's four buttons and hides them. Nulling the local array
            // entries leaves the fields untouched, and unassigned buttons are skipped.
            var btnCache = new ButtonAdapter[] { confirmButton, cancelButton, closeButton, alertButton };
            for (int i = 0; i < btnCache.Length; ++i)
            {
                if (null != btnCache[i])
                {
                    btnCache[i].onClick.RemoveAllListeners();
                    btnCache[i].gameObject.SetActive(false);
                    btnCache[i] = null;
                }
            }

            switch (type)
            {
                case ButtonDispType.NONE:
                    // 表示なし
                    ClaerButton(_buttonRed);
                    ClaerButton(_buttonBlue);
                    break;
                case ButtonDispType.CANCEL_RETRANSMIT:
                    // 中止 再送信
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM , 9924);
                    // In two-button layouts the blue button carries the back key, so back acts as
                    // the second choice; in the OK layout the red button takes it.
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL , 9926, true);
                    break;
                case ButtonDispType.RETIRE_RETRANSMIT:
                    // 退出 再送信
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM, 9924);
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL, 9928, true);
                    break;
                case ButtonDispType.OK:
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM, 9929, true);
                    ClaerButton(_buttonBlue);
                    break;
                case ButtonDispType.RETIRE_RESUME:
                    // 退出 再開
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM, 9928);
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL, 9925, true);
                    break;
                case ButtonDispType.RETIRE_CONTINUE:
                    // 退出 継続
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM, 9927);
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL, 9928, true);
                    break;
                case ButtonDispType.RETIRE:
                    // 退出
                    ClaerButton(_buttonRed);
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL, 9928, true);
                    break;
                case ButtonDispType.YES_NO:
                    // Yes No
                    SetButton(_buttonRed, ButtonAdapterType.CONFIRM, 9922);
                    SetButton(_buttonBlue, ButtonAdapterType.CANCEL, 9923, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ボタン固有の制御
        /// </summary>
        /// <param name="button">制御対象のボタン</param>
        /// <param name="adapterType">アダプタータイプ</param>
        /// <param name="msgId">メッセージID</param>
        /// <param name="canUseBackKey">バックキー使用可</param>
        private void SetButton(ButtonAdapter button, ButtonAdapterType adapterType, uint msgId, bool canUseBackKey = false)
        {
            // The label text is fetched first; an empty result hides the label in SetButtonLabel
            // below.
            var text = MessageManager.Instance.GetMessage(msgId);

            // ボタンのコールバックは呼ばれないので個別にリスナーを設定する
            button.onClick.RemoveAllListeners();
            switch (adapterType)
            {
                case ButtonAdapterType.CLOSE:
                    button.onClick.AddListener(OnClose);
                    if (canUseBackKey)
                    {
                        // Pushes the same handler onto the back-key stack with the button's sound.
                        // Close pops it when isPopBackEvent is set.
                        BackKeyService.Instance.PushEvent(OnClose, button.soundNumber);
                    }
                    break;
                case ButtonAdapterType.CANCEL:
                    button.onClick.AddListener(OnCancel);
                    if (canUseBackKey)
                    {
                        BackKeyService.Instance.PushEvent(OnCancel, button.soundNumber);
                    }
                    break;
                case ButtonAdapterType.CONFIRM:
                    button.onClick.AddListener(OnYes);
                    if (canUseBackKey)
                    {
                        BackKeyService.Instance.PushEvent(OnYes, button.soundNumber);
                    }
                    break;
                case ButtonAdapterType.ALERT:
                    button.onClick.AddListener(OnAlert);
                    if (canUseBackKey)
                    {
                        BackKeyService.Instance.PushEvent(OnAlert, button.soundNumber);
                    }
                    break;
                default:
                    button.gameObject.SetActive(false);
                    return;
            }

            // The button is activated only on the wired paths; the default branch hides it
            // instead.
            SetButtonLabel(button, text, !string.IsNullOrEmpty(text));
            button.gameObject.SetActive(true);
        }

        private void ClaerButton(ButtonAdapter button)
        {
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(false);
        }
        #endregion

        #region タイマー
        /// <summary>
        /// ダイアログを閉じるまでのタイマーを有効化する
        /// ※overtimeになった場合はCloseが呼ばれる
        /// ※各ダイアログ毎に都度状態が変わるため コールバックは使い回しの静的メソッドではなく個別生成
        /// </summary>
        private void EnableTimer(bool enable)
        {
            // This only arms or stops the countdown. Enabling it leaves timerStatus as it is;
            // ReStartTimer in Show performs the actual reset to PLAY.
            _needsTimerStart = enable;
            if (!enable)
            {
                timerStatus = TimerStatus.DESABLE;
            }

            if (null != _timerText)
            {
                _timerText.gameObject.SetActive(enable); // 表示状態の反映
            }
        }

        protected void UpdateDispTime(bool isForceSetDisp = false)
        {
            if (null != _timerText)
            {
                int dispTime = 0;
                // Remaining time is clamped to 0 once past the limit and floored otherwise, e.g.
                // 6.8 shows 6.
                if (0.0f < GetLastTime)
                {
                    dispTime = (int)Math.Floor(GetLastTime);
                }

                // The text is rewritten only when the second changes or a refresh is forced.
                if (_dispTime != dispTime || isForceSetDisp)
                {
                    _dispTime = dispTime;
                    _timerText.text = _dispTime.ToString();
                }
            }
        }

        public void TimerPause(bool isPause, bool withDisp = false)
        {
            // Only PLAY→PAUSE and PAUSE→PLAY are allowed; any other request is ignored.
            if (isPause
            && timerStatus != TimerStatus.PLAY)
            {
                // ポーズしてていいのはプレイのみ
                return;
            }

            if (!isPause
            && timerStatus != TimerStatus.PAUSE)
            {
                // 解除してていいのはポーズのみ
                return;
            }

            timerStatus = isPause ? TimerStatus.PAUSE : TimerStatus.PLAY;
            if (withDisp)
            {
                UpdateDispTime(true);
            }
        }

        private void UpdateTimeLimit()
        {
            if(timerStatus == TimerStatus.PLAY)
            {
                // The display is refreshed before this frame's delta is added, so it shows the
                // remaining time as of the previous frame.
                UpdateDispTime(false);

                // Unscaled time keeps the countdown running when Time.timeScale is 0.
                _timer += Time.unscaledDeltaTime;

                // Time keeps accumulating while no dialog exists or the top dialog is tweening, so
                // a timeout can fire on the first frame after the tween ends.
                if (!exist)
                    return;
                if (dialogList.Last().IsTween)
                    return;

                // The comparison is strict: with limit 10, the close happens on the first frame
                // where the timer exceeds 10.
                if (_timeLimit < _timer)
                {
                    // The status is set before Close, so close listeners see IsOverdTime true and
                    // the timer stops advancing even if Close is blocked.
                    timerStatus = TimerStatus.OVER_TIME;
                    Close(DialogResult.OverTime);
                }
            }
        }

        private void ReStartTimer()
        {
            // Only a show that armed the timer restarts it, from zero with the configured limit.
            if (_needsTimerStart)
            {
                _timer = 0.0f;
                _timeLimit = _timeLimitOriginal;
                timerStatus = TimerStatus.PLAY;
                UpdateDispTime(true);
            }
        }
        #endregion

        #region コンティニュー時
        /// <summary>
        /// Chooses the sufficient or shortage panel and fills its texts from player tokens and the
        /// battle's continue cost. Each null check lets a prefab omit any of these fields.
        /// </summary>
        private void SetContinueContent(bool isSufficient)
        {
            if(null != _costSufficientContent)
            {
                _costSufficientContent.SetActive(isSufficient);
            }

            if(null != _costShortageContent)
            {
                _costShortageContent.SetActive(!isSufficient);
            }

            if (isSufficient)
            {
                if(null != _currentCashPoint)
                {
                    _currentCashPoint.text = Common.Data.Instance.player.token.Value.ToString();
                }
                if(null != _costCashPoint)
                {
                    // The sufficient panel shows the cost through message 10125, while the
                    // shortage panel shows the raw number.
                    _costCashPoint.text = MessageManager.Instance.GetMessage(10125,Common.Data.Instance.BattleData.ContinueCost);  //{0}ダイヤ
                }
                if(null != _costCashPointMainText)
                {
                    _costCashPointMainText.text = MessageManager.Instance.GetMessage(9688);
                }
            }
            else
            {
                if(null != _shortage_currentCashPoint)
                {
                    _shortage_currentCashPoint.text = Common.Data.Instance.player.token.Value.ToString();
                }
                if(null != _shortage_costCashPoint)
                {
                    _shortage_costCashPoint.text = Common.Data.Instance.BattleData.ContinueCost.ToString();
                }
                if(null != _shortage_mainText)
                {
                    _shortage_mainText.text = MessageManager.Instance.GetMessage(9686);
                }

            }
        }
        #endregion
    }
}
