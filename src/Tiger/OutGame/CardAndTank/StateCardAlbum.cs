/*
 * Drives the album view of the card list: on entry it shows the card table with its switch button
 * hidden, sends taps to a zoomed card scene, and hooks an icon-reset callback that marks an icon
 * new when the player's album holds a new entry for that card's info uid. Exit unhooks only the
 * icon-reset listener, so the select listener stays until the next state's Enter clears it. The
 * zoom layer is created in Start, and taps rely on it existing.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Tiger.OutGame.CardAndTank {
    /// <summary>
    /// カードリストアルバム編集
    /// </summary>
    public class StateCardAlbum : MonoBehaviour, StateBase {

        public ListControl listControl;

        LayerControl zoomLayer;

        void Start() {
            //ズーム用シーン表示レイヤー
            zoomLayer = gameObject.AddComponent<LayerControl>();
            // The zoom scene is loaded by this name through the layer each time ShowCardAlbum
            // runs.
            zoomLayer.sceneName = "CardZoom";
        }

        public IEnumerator Enter() {
            //カードテーブルを登録
            listControl.cardTableControl.gameObject.SetActive(true);
            listControl.cardTableControl.switchButton.gameObject.SetActive(false);
            // Both hold and select are cleared first so handlers from the previous state do not
            // also fire here; hold is given no handler in this view.
            listControl.cardTableControl.onHold.RemoveAllListeners();
            listControl.cardTableControl.onSelect.RemoveAllListeners();
            listControl.cardTableControl.onSelect.AddListener(OnSelect);
            listControl.cardTableControl.OnLayout();
            listControl.cardTableControl.title.text = MessageBuilder.GetMessage(8782); //アルバム一覧

            //タンクテーブルを非表示
            listControl.tankTableControl.gameObject.SetActive(false);

            // Added on every Enter and removed in Exit; without that removal the next Enter would
            // add a second copy and run the reset twice per icon.
            listControl.cardTableControl.onIconReset.AddListener(SetIconReset);
            yield return null;
        }

        public IEnumerator Exit() {
            listControl.cardTableControl.onIconReset.RemoveListener(SetIconReset);
            yield return null;
        }

        /// <summary>
        /// アイコンタップ時に呼び出す
        /// </summary>
        /// <param name="icon"></param>
        void OnSelect(CardIconControl icon) {

            // Unknown cards open no zoom.
            if (icon.card.isUnknown) {
                return;
            }

            //ブロック中は無視
            if (GameControl.IsBlocked(icon.gameObject)) {
                return;
            }
            //処理後に結果が返ってくるものはブロック vs 処理後の移動なら不使用
            StartCoroutine(ShowCardAlbum(icon)); //アルバムズームを開く
        }

        /// <summary>
        /// アルバム有無用アイコンリセット
        /// </summary>
        /// <param name="icon"></param>
        void SetIconReset(CardIconControl icon) {
            var card   = icon.card;
            // True only if some album entry matches this card's info uid and is still flagged new;
            // e.g. entries {uid 5 new, uid 7 not new} give true for uid 5 and false for uid 7.
            icon.IsNew = PlayerStatus.current.cardAlbum.Where(a => (a.card_id == card.info.uid) && a.isNew).Any();

        }

        /// <summary>
        /// カードの拡大を表示する
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        IEnumerator ShowCardAlbum(CardIconControl icon) {
            Card card = icon.card;

            Debug.Log($"ShowCardAlbum: { card}");

                // The NEW mark is cleared on the icon at once, before the zoom scene has loaded;
                // the album entry itself is not changed here.
                icon.IsNew = false;
                yield return zoomLayer.Load<CardZoomControl>();
                // The root component is only available after the Load coroutine above has
                // finished, which is why that load is yielded on first.
                CardZoomControl zoom = zoomLayer.GetRootComponent<CardZoomControl>();
                zoom.card = card;

                zoom.gameObject.SetActive(true);
                zoom.FadeIn();

            //作業終了
            GameControl.SetBlockObject(null);
        }
    }
}
