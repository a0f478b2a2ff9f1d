/*
 * Runs a modal dialog. Show activates the object, and OnEnable then calls OnOpen, which sets up a
 * tinted blocker behind the dialog, registers it in the shared static dialogList, hides child
 * scroll rects and fades in; onOpen fires only when the fade-in completes. Confirm, cancel, close
 * and alert buttons, the header back action and blocker clicks all lead to OnClose, mostly through
 * Close(result), which first stores the cause. onClosing listeners can set closingCancel to keep
 * the dialog open. Otherwise it fades out and then fires onClose, whose listener added in Start
 * calls Hide to leave the list, hide the blocker and deactivate. ShowConfirmDialog and
 * ShowAlertDialog fill in the texts and subscribe once to onClose to run a callback chosen by the
 * result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace Tiger.OutGame {

    /// <summary>
    /// ダイアログ表示制御
    /// </summary>
    public class DialogControl : MonoBehaviour
    {
        /// <summary>
        /// 表示タイトルバー
        /// </summary>
        public Graphic titleBar;

        /// <summary>
        /// 表示タイトルテキスト
        /// </summary>
        public Text titleText;

        /// <summary>
        /// 表示メッセージテキスト
        /// </summary>
        public Text messageText;

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        public ButtonAdapter closeButton;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        public ButtonAdapter cancelButton;

        /// <summary>
        /// 確定ボタン
        /// </summary>
        public ButtonAdapter confirmButton;

        /// <summary>
        /// アラートボタン
        /// </summary>
        public ButtonAdapter alertButton;

        /// <summary>
        /// アニメーション再生
        /// </summary>
        CompositeAnimatorGroup animatorGroup;

        /// <summary>
        /// ポップアップキャンバス
        /// </summary>
        [HideInInspector]
        public Canvas popupCanvas;

        /// <summary>
        /// ブロッカー
        /// </summary>
        BlockerControl blocker;

        /// <summary>
        /// ブロッカー色
        /// </summary>
        public Color blockerColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

        /// <summary>
        /// ダイアログが閉じても背景を閉じない
        /// </summary>
        public bool dontCloseBlocker;

        /// <summary>
        /// ドラッグの移動を有効にする
        /// </summary>
        public bool moveOnDrag;

        /// <summary>
        /// 閉じたら結果はキャンセル
        /// </summary>
        [HideInInspector]
        public bool closingCancel;

        /// <summary>
        /// ダイアログ終了結果
        /// </summary>
        [HideInInspector]
        public DialogResult result;

        /// <summary>
        /// スクロールバー
        /// </summary>
        protected ScrollRect[] scrollView;

        /// <summary>
        /// 結果
        /// </summary>
        public enum DialogResult
        {
            /// <summary>
            /// None is the value OnOpen resets to, and Close passes it when called with no
            /// argument, as OnBlocker does.
            /// </summary>
            None = 0,
            Yes,
            No,
            Cancel,
            Alert,
            OverTime,
        }

        /// <summary>
        /// ダイアログシーケンス
        /// </summary>
        [System.Serializable]
        public class DialogControlEvent : UnityEvent<DialogControl> { }

        /// <summary>
        /// ダイアログ表示開始イベント
        /// </summary>
        public DialogControlEvent onOpen = new DialogControlEvent();

        /// <summary>
        /// ダイアログが閉じる前
        /// </summary>
        public DialogControlEvent onClosing = new DialogControlEvent();

        /// <summary>
        /// ダイアログが閉じるイベント
        /// </summary>
        public DialogControlEvent onClose = new DialogControlEvent();

        /// <summary>
        /// ダイアログ表示中
        /// </summary>
        protected static List<DialogControl> dialogList = new List<DialogControl>();

        /// <summary>
        /// ダイアログが存在している
        /// </summary>
        public static bool exist { get { return !dialogList.IsNullOrEmpty(); } }

        /// <summary>
        /// アニメーション再生しているか
        /// </summary>
        public bool IsTween { get { return animatorGroup != null && animatorGroup.isPlaying.Value; } }

        /// <summary>
        /// 開始
        /// </summary>
        protected virtual void Start()
        {
            // ドラッグで移動させるか
            if (moveOnDrag)
            {
                // Adds each drag event's pointer delta to the dialog's x and y position and keeps
                // z, so the whole dialog follows drags on the title bar.
                titleBar.OnDragAsObservable()
                    .Subscribe(_ =>
                    {
                        RectTransform rect = GetComponent<RectTransform>();
                        Vector3 pos = rect.position;
                        rect.SetPositionXYZ(pos.x+_.delta.x, pos.y+_.delta.y, pos.z);
                    });
            }
            // 閉じるイベントが動いたらダイアログ非表示
            onClose.AddListener(_ => Hide());
            // ダイアログボタンのリスナー
            if (confirmButton)
            {
                // Each button is optional and only assigned ones get a listener: confirm maps to
                // Yes, cancel to Cancel and alert to Alert.
                confirmButton.onClick.AddListener(OnYes);
            }
            if (cancelButton)
            {
                cancelButton.onClick.AddListener(OnCancel);
            }
            if(closeButton)
            {
                // The close button calls OnClose directly without setting result, so the result is
                // normally None (reset in OnOpen) and ShowConfirmDialog routes it to closeAction.
                closeButton.onClick.AddListener(OnClose);
            }
            if(alertButton)
            {
                alertButton.onClick.AddListener(OnAlert);
            }
            // Collected once here and reused by OnOpen, which hides these scroll rects while the
            // fade-in plays and shows them again when it ends.
            scrollView = this.GetComponentsInChildren<ScrollRect>();
        }

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public virtual void Show()
        {
            // ブロッカーが存在(クリック無効)している場合は起動させない
            if (GameControl.IsBlocked(gameObject)) return;
            // 表示開始したらブロックを解除する
            onOpen.AsObservable().First()
                .Subscribe(_ => GameControl.SetBlockObject(null));
            // Activation raises OnEnable, which starts the open sequence; if the object is already
            // active, SetActive(true) raises no second OnEnable, so nothing restarts.
            gameObject.SetActive(true);
            // activeSelf can be true while an inactive parent keeps activeInHierarchy false, so
            // the dialog stays invisible and only this warning reports it.
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarningFormat("ダイアログが無効です: {0}, {1}, {2}", transform.GetPath(), gameObject.activeSelf, gameObject.activeInHierarchy);
            }
            // ヘッダの戻るとキャンセル選択しダイアログ終了させる処理を登録
            HeaderControl.PushState(OnBack);
        }

        /// <summary>
        /// Back counts cancel, confirm and alert buttons that are active; the close button is not
        /// counted. With more than one active it plays the cancel sound and closes as Cancel. With
        /// zero or one it plays the nav-close sound and closes as Alert. For example, an OK/Cancel
        /// confirm gives 2 and so Cancel; an alert with only OK gives 1 and so Alert, which
        /// ShowConfirmDialog treats like OK.
        /// </summary>
        void OnBack()
        {
            // アクティブボタンの数取得
            int activeButtonCount = 0;
            if (cancelButton != null && cancelButton.gameObject != null && cancelButton.gameObject.GetActive()) activeButtonCount++;
            if (confirmButton != null && confirmButton.gameObject != null && confirmButton.gameObject.GetActive()) activeButtonCount++;
            if (alertButton != null && alertButton.gameObject != null && alertButton.gameObject.GetActive()) activeButtonCount++;
            // 閉じるSE鳴らす
            Sound.SoundManager.PlaySE(activeButtonCount > 1 ? DBaccessor.SOUNDSE.Defs.CANCEL : DBaccessor.SOUNDSE.Defs.NAVI_CLOSE);
            Close(activeButtonCount > 1 ? DialogResult.Cancel : DialogResult.Alert);
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="cause">閉じる理由</param>
        public virtual void Close(DialogResult cause = DialogResult.None)
        {
            // Stored before OnClose so that onClosing listeners and the callbacks after the
            // fade-out can read the cause.
            result = cause;
            OnClose();
        }

        /// <summary>
        /// 有効になった
        /// </summary>
        void OnEnable()
        {
            // Runs on every enable, including when a parent is reactivated, not only through Show.
            OnOpen();
        }

        /// <summary>
        /// 無効になった
        /// </summary>
        void OnDisable()
        {
            // A dialog disabled from outside, without the fade-out, still drops its back handler,
            // leaves dialogList and hides its blocker here.
            HeaderControl.RemoveState(OnBack);
            Hide();
        }

        /// <summary>
        /// 表示した
        /// </summary>
        void OnOpen()
        {
            // Clears the previous showing's result so that a stale Yes or Cancel can't leak into
            // this one.
            result = DialogResult.None;

            // ブロッカーを生成
            blocker = gameObject.AddOnceComponent<BlockerControl>();
            blocker.onClick.AddListener(OnBlocker);
            blocker.SetColor(blockerColor);
            // The blocker takes blockerColor, which defaults to black at half alpha, and gets
            // OnBlocker both as a click listener and as an argument to Show.
            blocker.Show(OnBlocker);

            // 表示中リストに追加
            dialogList.Add(this);
            // スクロールバー非表示
            scrollView.SetActive(false);
            //アニメーション開始
            if (animatorGroup == null)
            {
                // Looked up lazily and cached. OnClose does the same, because it can run without
                // an earlier open having set the field.
                animatorGroup = gameObject.GetComponent<CompositeAnimatorGroup>();
            }

            // onOpen is raised only at the end of the fade-in, so WaitOnOpen and the unblock
            // subscription in Show complete at that point and not at activation.
            animatorGroup.FadeIn(false).onComplete
                .Subscribe(_ =>
                {
                    // スクロールバー表示
                    scrollView.SetActive(true);
                    // オープンイベント起動
                    onOpen.Invoke(this);
                });

            // ダイアログの外側のボタンに表示を通知
            if (!outSideDialogButton.IsNullOrEmpty())
            {
                // Outside buttons are told the dialog opened; the loop stops at the first null
                // entry.
                for (int i = 0; i < outSideDialogButton.Length; i++)
                {
                    if (outSideDialogButton[i] == null) return;
                    outSideDialogButton[i].OnOpen(this);
                }
            }
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        protected void OnClose()
        {
            // ブロック中は処理しない
            if (GameControl.IsBlocked(gameObject)) return;
            // With dontCloseBlocker set, a close that carries no result (blocker tap, close
            // button, bare Close()) becomes a cancelled close. For example, ShowAlertDialog(...,
            // isDontCloseBlocker: true) followed by a background tap gives result None and
            // closingCancel true, so the dialog stays up.
            if (dontCloseBlocker && result == DialogResult.None) closingCancel = true;
            // Listeners here, such as the one from OnValidation, may set closingCancel to veto the
            // close.
            onClosing.Invoke(this);
            Debug.LogFormat("OnClose: {0}, {1}, {2}, {3}", this, closingCancel, dontCloseBlocker, result);
            if (closingCancel)
            {
                // On a veto the dialog and blocker stay shown, and closingCancel and result are
                // reset so the next close attempt starts clean.
                OnCancelClose();
                closingCancel = false;
                result = DialogResult.None;
                return;
            }
            //アニメーション開始
            if (animatorGroup == null)
            {
                animatorGroup = gameObject.GetComponent<CompositeAnimatorGroup>();
            }

            // After the fade-out the back handler is removed, the block object is cleared and
            // onClose fires. That runs Hide (from Start), the ShowConfirmDialog callbacks and
            // OnNext continuations.
            animatorGroup.FadeOut().onComplete
                .Subscribe(_ =>
                {
                    // ヘッダの戻るとキャンセル選択
                    HeaderControl.RemoveState(OnBack);
                    GameControl.SetBlockObject(null);
                    // クローズイベント起動
                    onClose.Invoke(this);
                });

            // ダイアログの外側のボタンに閉じることを通知
            if (!outSideDialogButton.IsNullOrEmpty())
            {
                // Outside buttons are told about the close when the fade-out starts, not when it
                // ends; a null entry ends the loop.
                for (int i = 0; i < outSideDialogButton.Length; i++)
                {
                    if (outSideDialogButton[i] == null) return;
                    outSideDialogButton[i].OnClosing(this);
                }
            }
        }

        /// <summary>
        /// Called instead of the fade-out when a close is vetoed; the base only clears the block
        /// object, and subclasses can add to it.
        /// </summary>
        protected virtual void OnCancelClose()
        {
            GameControl.SetBlockObject(null);
        }

        /// <summary>
        /// 表示待機
        /// </summary>
        public IEnumerator WaitOnOpen()
        {
            // Completes on the next onOpen, at the end of the next fade-in; if the dialog is
            // already open, it waits for a later opening.
            return onOpen.AsObservable().First().ToYieldInstruction();
        }

        /// <summary>
        /// 閉じるのを待つ
        /// </summary>
        public IEnumerator WaitOnClose()
        {
            // Completes on the next onClose, which comes after the fade-out; a vetoed close never
            // completes it.
            return onClose.AsObservable().First().ToYieldInstruction();
        }

        /// <summary>
        /// Yes and Alert both count as a positive answer for OnNext and OnValidation.
        /// </summary>
        public bool IsYesOrAlert()
        {
            return result == DialogResult.Yes || result == DialogResult.Alert;
        }
        public void OnNext(System.Action onNext)
        {
            // The listener stays attached, so onNext runs after every later close that has a
            // positive result, not just the next one.
            this.onClose.AddListener((dlg) => { if (dlg.IsYesOrAlert()) onNext(); });
        }
        public void OnValidation(System.Func<bool> onValidate)
        {
            // On a positive close, onValidate returning false sets closingCancel and keeps the
            // dialog open; Cancel and None close without being checked. For example, OK pressed
            // and onValidate false lead to OnCancelClose, with result back to None.
            this.onClosing.AddListener((dlg) => { if (dlg.IsYesOrAlert()) dlg.closingCancel = !onValidate(); });
        }

        /// <summary>
        /// 消す
        /// </summary>
        protected void Hide()
        {
            // Removing the dialog here updates exist; the deactivation that follows raises
            // OnDisable, which removes the back handler.
            dialogList.Remove(this);
            blocker.Hide();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// OKボタン押した時に呼ぶ
        /// </summary>
        protected void OnYes()
        {
            // OK, alert and cancel buttons each go through Close with their own result.
            Close(DialogResult.Yes);
        }

        /// <summary>
        /// アラートボタン押した時に呼ぶ
        /// </summary>
        protected void OnAlert()
        {
            Close(DialogResult.Alert);
        }

        /// <summary>
        /// キャンセルボタン押した時に呼ぶ
        /// </summary>
        protected void OnCancel()
        {
            Close(DialogResult.Cancel);
        }

        /// <summary>
        /// ブロッカを押して閉じる時に呼ぶ
        /// </summary>
        void OnBlocker()
        {
            // 表示最後のダイアログ取得
            DialogControl dlg = dialogList.Last();
            // アニメーション中は実行しない
            if (dlg.animatorGroup.isPlaying.Value) return;
            // Closes the most recently opened dialog in dialogList, which may not be this one, and
            // is skipped while that dialog is animating.
            Sound.SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.CANCEL);
            dlg.Close();
            // The listener is removed only once a close has been requested; clicks ignored during
            // an animation keep it attached.
            blocker.onClick.RemoveListener(OnBlocker);
        }

        /// <summary>
        /// 確認ダイアログを表示
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="okName"></param>
        /// <param name="cancelName"></param>
        /// <param name="okAction"></param>
        /// <param name="cancelAction"></param>
        /// <param name="closeAction"></param>
        /// <param name="isDontCloseBlocker"></param>
        /// <returns></returns>
        public DialogControl ShowConfirmDialog(string text, string caption = null, string okName = "OK", string cancelName = "キャンセル", System.Action okAction = null, System.Action cancelAction = null, System.Action closeAction = null, bool isDontCloseBlocker = false)
        {
            // A null caption is passed straight through to the title text.
            messageText.text = text;
            titleText.text = caption;
            // ボタンのラベルを設定
            SetButtonLabel(confirmButton, okName, !string.IsNullOrEmpty(okName));
            // A null or empty label hides that button. This is how ShowAlertDialog, which passes a
            // null cancel label, shows only OK.
            SetButtonLabel(cancelButton, cancelName, !string.IsNullOrEmpty(cancelName));
            dontCloseBlocker = isDontCloseBlocker;
            // 表示する
            bool blocked = GameControl.IsBlocked(gameObject);
            // blocked is read before Show, because Show returns early when blocked; in that case
            // no result callback is subscribed and the dialog is returned unshown.
            Show();
            if (blocked) return this;
            // ダイアログが消えるときに各ボタンに応じた処理を実行する
            onClose.AsObservable().First()
                .Subscribe(dlg =>
                {
                    // 結果に応じて
                    switch (dlg.result)
                    {
                        // OKしたら
                        case DialogResult.Yes:
                        // Alert is grouped with Yes, so a back press on a single-button dialog
                        // runs okAction.
                        case DialogResult.Alert:
                            if (okAction != null)
                            {
                                okAction();
                            }
                            break;
                        // Cancelしたら
                        case DialogResult.Cancel:
                            if (cancelAction != null)
                            {
                                cancelAction();
                            }
                            break;
                        // それ以外で閉じた場合
                        default:
                            // Covers None (close button, blocker, bare Close()) and OverTime.
                            if (closeAction != null)
                            {
                                closeAction();
                            }
                            break;
                    }
                });
            // Returned so that callers can chain OnNext, OnValidation or WaitOnClose.
            return this;
        }

        /// <summary>
        /// 通知ダイアログを表示
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="okName"></param>
        /// <param name="okAction"></param>
        /// <param name="isDontCloseBlocker"></param>
        /// <returns></returns>
        public DialogControl ShowAlertDialog(string text, string caption = null, string okName = "OK", System.Action okAction = null, bool isDontCloseBlocker = false)
        {
            // okAction is passed as the OK, cancel and close callback, so every way of closing the
            // alert runs it once.
            return ShowConfirmDialog(text, caption, okName, null, okAction, okAction, okAction, isDontCloseBlocker);
        }

        /// <summary>
        /// ボタンのラベル設定
        /// </summary>
        /// <param name="button"></param>
        /// <param name="text"></param>
        protected void SetButtonLabel(ButtonAdapter button, string text, bool active)
        {
            // button is used without a null check, so confirmButton and cancelButton must be
            // assigned before ShowConfirmDialog is called.
            button.text = text;
            button.gameObject.SetActive(active);
        }

#region ダイアログの外側のボタン
        /// <summary>
        /// ダイアログの中身外のボタンを持っている場合に使用する
        /// </summary>
        [Space]
        [SerializeField] private OutSideDialogButton[] outSideDialogButton;

        /// <summary>
        /// Shows or hides the outside buttons in order and stops at the first null entry.
        /// </summary>
        public void SetActiveOutSideDialogButton(bool setActive)
        {
            if(!outSideDialogButton.IsNullOrEmpty())
            {
                for(int i = 0;i < outSideDialogButton.Length;i++)
                {
                    if (outSideDialogButton[i] == null) return;
                    outSideDialogButton[i].gameObject.SetActive(setActive);
                }
            }
        }
#endregion
    }

}
