/*
 * Lets the player toggle the lock flag of cards in the table, keeping changed cards in a pending
 * list and sending them to the server only on save. Enter pushes confirm hooks onto the header's
 * back and home actions, so leaving with pending changes asks first; confirming the leave flips
 * each pending card back and refreshes the icons before navigating. The save button is enabled
 * only while at least one card differs from its state at entry. Cards are changed in place as they
 * are tapped, so the pending list is what makes the undo possible.
 */
using Message;
using System.Collections;
using System.Collections.Generic;
using Tiger.OutGame;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank {
    /// <summary>
    /// カードロック用の状態操作
    /// </summary>
    public class StateCardLock : MonoBehaviour, StateBase {

        public ListControl listControl;

        /// <summary>
        /// 状態保存用
        /// </summary>
        [Header("SaveUISet")]
        public CompositeAnimatorGroup animator;
        public ButtonAdapter saveButton;

        /// <summary>
        /// 変更のあるデータを一時的に格納する
        /// </summary>
        List<Card> cardData = new List<Card>();

        void Awake() {
            // Added once in Awake so repeated entries do not stack the save handler.
            saveButton.onClick.AddListener(OnSave);
        }

        /// <summary>
        /// このステートに入る
        /// </summary>
        /// <returns></returns>
        public IEnumerator Enter() {
            // Cleared on each entry so the save button and the leave confirm only count changes
            // made during this visit.
            cardData.Clear();
            saveButton.interactable = false;

            // Both header hooks are pushed on entry; the home hook is popped in Exit, while the
            // back hook is popped by OnSave just before it navigates back.
            PushState();
            PushHome();

            //カードテーブルを登録
            listControl.cardTableControl.gameObject.SetActive(true);
            listControl.cardTableControl.switchButton.gameObject.SetActive(true);
            // The switch stays visible but disabled, so the view cannot move to tanks while lock
            // changes are pending.
            listControl.cardTableControl.switchButton.interactable = false;
            listControl.cardTableControl.onHold.RemoveAllListeners();
            // Hold gets no handler, so holding an icon does nothing in this state.
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(OnCardLock);
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(9895);
            listControl.cardTableControl.NoDataText = MessageBuilder.GetMessage(9900);

            //タンクテーブルを非表示
            listControl.tankTableControl.gameObject.SetActive(false);

            //アニメーターを表示
            animator.gameObject.SetActive(true);
            animator.FadeIn(false);
            yield return new WaitUntil(() => animator.isPlaying.Value == false);
        }

        /// <summary>
        /// このステートから出る
        /// </summary>
        /// <returns></returns>
        public IEnumerator Exit() {
            HeaderControl.PopHome();
            //アニメーターを非表示
            animator.FadeOut();
            yield return new WaitUntil(() => animator.isPlaying.Value == false);
            animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// ロック/アンロックに切り替える
        /// </summary>
        /// <param name="icon"></param>
        void OnCardLock(CardIconControl icon) {
            //ロック状態判定を反転させる
            icon.card.isLock = !icon.card.isLock;
            // The icon flag is flipped on its own rather than read from the card, keeping both in
            // step as long as they started equal.
            icon.IsLocked = !icon.IsLocked;

            // Match by reference: a card tapped twice is back to its entry state and leaves the
            // list. E.g. tapping A, B, A leaves only B pending and save stays enabled.
            var temp = cardData.Find(a => a == icon.card);
            //保存リストの更新
            if (temp == null) {
                //無ければ変更データとして登録
                cardData.Add(icon.card);
            } else {
                //あったら変更前に戻ったので除外
                cardData.Remove(icon.card);
            }

            //保存は変更済みのカードがあれば有効
            saveButton.interactable = cardData.Count > 0;
        }

        /// <summary>
        /// セーブ
        /// </summary>
        void OnSave() {

            // With nothing pending, the back hook pushed on entry is popped first so OnBack is not
            // caught by the confirm hook.
            if (cardData.Count == 0) {
                //変更が無ければ前の画面へ
                HeaderControl.PopState();
                HeaderControl.OnBack();
            } else {
                //変更がある
                HeaderControl.ShowConfirmDialog(MessageManager.Instance.GetMessage(10128), MessageManager.Instance.GetMessage(10127), okAction: () => {
                    //データをサーバーへ、反映後に前の画面へ戻す
                    StartCoroutine(ApiControl.CardState(cardData.ToArray(), _ => {
                        // Navigation happens only in the server call's callback, so the screen
                        // stays until the lock changes are stored.
                        HeaderControl.PopState();
                        HeaderControl.OnBack();
                    }));
                });
            }
        }

        /// <summary>
        /// 前の画面への戻りを止めて、
        /// 動作の確認を挿入する
        /// </summary>
        /// <returns></returns>
        void PushState() {
            // Passing PushState as the cancel action means declining the dialog re-arms this same
            // hook.
            HeaderControl.PushState(() => {
                //次のスタックは破棄されているので
                //再登録しておく
                OnCancel(HeaderControl.OnBack, PushState);
            });
        }

        /// <summary>
        /// ホームへの戻りを止めて、
        /// 動作の確認を挿入する
        /// </summary>
        /// <returns></returns>
        void PushHome() {
            // Same pattern for the home button: OnHome runs on confirm or with nothing pending,
            // and PushHome re-arms the hook if the dialog is cancelled.
            HeaderControl.PushHome(() => {
                //次のスタックは破棄されているので
                //再登録しておく
                OnCancel(HeaderControl.OnHome, PushHome);
            });
        }

        /// <summary>
        /// キャンセル動作時に呼ばれる
        /// ロックの変更が残っているかの確認を行う
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cancel"></param>
        void OnCancel(System.Action action, System.Action cancel) {
            // With no pending changes the navigation runs at once and the hook is not re-armed.
            if (cardData.Count == 0) {
                //変更が無いので即時実行
                action();
            } else {
                //変更がある
                var message = MessageManager.Instance.GetMessage(10130);
                var title = MessageManager.Instance.GetMessage(10129);
                System.Action cancelButton = cancel;
                // OK undoes the changes and then navigates; cancel re-registers the hook that was
                // just used up.
                HeaderControl.ShowConfirmDialog(message, title, okAction: () => Cancel(action), cancelAction: cancelButton);
            }
        }

        /// <summary>
        /// カードのロック状態をもとに戻す
        /// </summary>
        /// <param name="action"></param>
        void Cancel(System.Action action) {
            // Each card in the list has been toggled an odd number of times since entry, so one
            // more flip restores its entry value.
            cardData.ForEach(card => card.isLock = !card.isLock);
            // Icons are reread from their cards instead of flipped, which also covers icons whose
            // card was never changed; icons with no card are skipped.
            listControl.cardTableControl.iconList.ForEach(icon => {
                if (icon.card != null) {
                    icon.IsLocked = icon.card.isLock;
                }
            });
            action();
        }
    }
}
