/*
 * Default card list state for level-up: hold and tap both open card detail through ListControl,
 * the card/tank switch is shown and usable, and a bottom button bar fades in on entry and out on
 * exit. The lock and sale buttons move ListControl into lock or sale mode and push a header back
 * action that calls SetMode with level-up again. Enter and Exit each finish only once the bar's
 * animation has stopped playing, and ListControl.SetMode waits on both.
 */
using System.Collections;
using UnityEngine;
using Message;

namespace Tiger.OutGame.CardAndTank {
    /// <summary>
    /// カードレベルアップ
    /// </summary>
    public class StateCardLevelUp : MonoBehaviour, StateBase {

        public ListControl listControl;

        /// <summary>
        /// 下段ボタン用
        /// </summary>
        [Header("BottomBtnSet")]
        public CompositeAnimatorGroup animator;
        public ButtonAdapter lockButton;
        public ButtonAdapter saleButton;

        void Awake() {
            // Listeners are added once in Awake rather than in Enter, so repeated entries into
            // this state do not stack them.
            lockButton.onClick.AddListener(OnCardLock);
            saleButton.onClick.AddListener(OnCardSale);
        }

        /// <summary>
        /// このステートに入る
        /// </summary>
        /// <returns>状態移行完了を返す</returns>
        public IEnumerator Enter() {
            //カードテーブルを登録
            listControl.cardTableControl.gameObject.SetActive(true);
            listControl.cardTableControl.switchButton.gameObject.SetActive(true);
            // Reset to true on each entry because the lock state sets it false when it enters.
            listControl.cardTableControl.switchButton.interactable = true;
            listControl.cardTableControl.onHold.RemoveAllListeners();
            listControl.cardTableControl.onHold.AddListener(listControl.OnCardDetail);
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(listControl.OnCardDetail);
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(8218);
            listControl.cardTableControl.NoDataText = MessageBuilder.GetMessage(8227);

            //タンクテーブルを非表示
            listControl.tankTableControl.gameObject.SetActive(false);

            //アニメーターを表示
            animator.gameObject.SetActive(true);
            animator.FadeIn(false);
            // SetMode yields on Enter, so the mode change is not complete until this fade-in has
            // finished.
            yield return new WaitUntil(() => animator.isPlaying.Value == false);
        }

        /// <summary>
        /// このステートから出る
        /// </summary>
        /// <returns>状態移行完了を返す</returns>
        public IEnumerator Exit() {
            //アニメーターを非表示
            animator.FadeOut();
            yield return new WaitUntil(() => animator.isPlaying.Value == false);
            // Deactivated only after the fade-out, since turning the object off first would cut
            // the animation short.
            animator.gameObject.SetActive(false);
        }

        /// <summary>
        /// ロック編集に入る
        /// </summary>
        void OnCardLock() {
            // SetMode first runs this state's Exit, so the bottom bar fades out before the lock
            // state enters.
            StartCoroutine(listControl.SetMode(ListControl.ListMode.CardLock));
            // The pushed action is what the header's back runs; it returns through SetMode, so the
            // lock state's Exit and this state's Enter run in order.
            HeaderControl.PushState(() => {
                //戻った先やホームのボタン処理を上書きする場合は再度登録しなおす
                StartCoroutine(listControl.SetMode(ListControl.ListMode.CardLevelUp));
            });
        }

        /// <summary>
        /// 売却編集に入る
        /// </summary>
        void OnCardSale() {
            // Same pattern as the lock button: the sale state is entered and back leads to
            // level-up mode again.
            StartCoroutine(listControl.SetMode(ListControl.ListMode.CardSale));
            HeaderControl.PushState(() => {
                //戻った先やホームのボタン処理を上書きする場合は再度登録しなおす
                StartCoroutine(listControl.SetMode(ListControl.ListMode.CardLevelUp));
            });
        }
    }
}
