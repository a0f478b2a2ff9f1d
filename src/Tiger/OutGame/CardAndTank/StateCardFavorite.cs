/*
 * Lets the player pick a favorite card from the card table: hold opens card detail through
 * ListControl, while a tap sends the chosen card id to the server and, once the reply arrives,
 * stores the card as the player's favorite and goes back. Exit has nothing to undo, so the
 * listeners set here stay until the next state replaces them.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank {
    /// <summary>
    /// カードリストお気に入り編集
    /// </summary>
    public class StateCardFavorite : MonoBehaviour, StateBase {

        public ListControl listControl;

        /// <summary>
        /// このステートに入る
        /// </summary>
        /// <returns>状態移行完了を返す</returns>
        public IEnumerator Enter() {
            //カードテーブルを登録
            listControl.cardTableControl.gameObject.SetActive(true);
            // The card/tank switch is hidden, so this view cannot move to tanks.
            listControl.cardTableControl.switchButton.gameObject.SetActive(false);
            listControl.cardTableControl.onHold.RemoveAllListeners();
            listControl.cardTableControl.onHold.RemoveAllListeners();
            listControl.cardTableControl.onHold.AddListener(listControl.OnCardDetail);
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(OnFavorite);
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(8226);
            // Shown when the table has no cards; rewritten on every Enter of this state.
            listControl.cardTableControl.NoDataText = MessageBuilder.GetMessage(8235);

            //タンクテーブルを非表示
            listControl.tankTableControl.gameObject.SetActive(false);

            yield return null;
        }

        /// <summary>
        /// このステートから出る
        /// </summary>
        /// <returns>状態移行完了を返す</returns>
        public IEnumerator Exit() {
            yield return null;
        }

        /// <summary>
        /// カードタップ時に呼び出す
        /// </summary>
        /// <param name="icon"></param>
        void OnFavorite(CardIconControl icon) {

            //ブロック中は無視
            if (GameControl.IsBlocked(this.gameObject)) {
                // The block check here uses this state's own object, not the tapped icon's.
                return;
            }

            //処理後に結果が返ってくるものはブロック vs 処理後の移動なら不使用
            Debug.Log("OnFavorite: " + icon.card);
            StartCoroutine(ApiControl.UserFavoriteCard(icon.card.id, (Caltenex.WebNetwork.ApiUserChangefavcard res) => {
                // The local favorite changes only inside the callback, after the server reply has
                // arrived, so it never runs ahead of the server.
                PlayerStatus.current.favoriteCard.Value = icon.card;

                //戻った先やホームでヘッダーの状態がかわるのでブロックを先に解除しておく
                GameControl.SetBlockObject(null);
                //TOPに戻る
                HeaderControl.OnBack();
            }));
        }
    }
}
