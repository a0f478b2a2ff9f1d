/*
 * Owns the card and tank list scene: once the player data has loaded it wires the card/tank switch
 * buttons, maps each list mode to a state component on the same object, and enters the mode saved
 * in local data. SetMode is the single path between modes: it awaits the current state's Exit,
 * records the new mode in local save data, updates the header, then awaits the new state's Enter.
 * It also provides the hold and tap handlers that open the card or tank detail scene after pushing
 * a header action that leads back to this scene.
 */
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.OutGame.CardAndTank;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    /// <summary>
    /// カードリスト・一覧シーンの制御を行う
    /// </summary>
    public class ListControl : MonoBehaviour {

        #region ListMode

        /// <summary>
        /// カードとタンクの一覧モードを表す
        /// </summary>
        public enum ListMode {
            /// <summary>
            /// Values are stored as LocalSaveData.listMode and used as keys into states; every
            /// value gets a state registered in Start.
            /// </summary>
            CardLevelUp,
            CardLock,
            CardSale,
            CardTeamEdit,
            CardAlbum,
            CardFavorite,

            TankLevelUp,
            TankLcok,
            TankSale,
            TankTeamEdit,
        }

        #endregion

        #region Control

        //状態ごとの実行クラス
        [Header("Control")]
        public CardTableControl cardTableControl;
        public TankTableControl tankTableControl;

        #endregion

        #region State

        //現在のステート
        StateBase currentState;

        //カードステート
        StateCardLevelUp cardLevelUp;
        StateCardLock cardLock;
        StateCardSale cardSale;
        StateCardTeamEdit cardTeamEdit;
        StateCardAlbum cardAlbum;
        StateCardFavorite cardFavorite;

        //タンクステート
        StateTankLevelUp tankLevelUp;
        StateTankLock tankLock;
        StateTankSale tankSale;
        StateTankTeamEdit tankTeamEdit;

        #endregion

        /// <summary>
        /// Filled once in Start; SetMode enters nothing for a mode missing from it.
        /// </summary>
        Dictionary<ListMode, StateBase> states = new Dictionary<ListMode, StateBase>();

        /// <summary>
        /// Start is a coroutine so the state table and the first mode are set only after the player
        /// data has loaded; a SetMode before that would find the table empty.
        /// </summary>
        IEnumerator Start() {
            // プレイヤー状態取得
            yield return PlayerStatus.current.LoadData();
            // カード/タンク切り替え
            cardTableControl.switchButton.onClick.AddListener(() => StartCoroutine(SwitchToTank()));
            tankTableControl.switchButton.onClick.AddListener(() => StartCoroutine(SwitchToCard()));
            //カードステートのテーブル番号を登録
            cardLevelUp = GetComponent<StateCardLevelUp>();
            // Each state component must sit on this same GameObject; otherwise GetComponent gives
            // null and that null is stored as the mode's state.
            states.Add(ListMode.CardLevelUp, cardLevelUp);
            cardLock = GetComponent<StateCardLock>();
            states.Add(ListMode.CardLock, cardLock);
            cardSale = GetComponent<StateCardSale>();
            states.Add(ListMode.CardSale, cardSale);
            cardTeamEdit = GetComponent<StateCardTeamEdit>();
            states.Add(ListMode.CardTeamEdit, cardTeamEdit);
            cardAlbum = GetComponent<StateCardAlbum>();
            states.Add(ListMode.CardAlbum, cardAlbum);
            cardFavorite = GetComponent<StateCardFavorite>();
            states.Add(ListMode.CardFavorite, cardFavorite);
            //タンクステートのテーブル番号を登録
            tankLevelUp = GetComponent<StateTankLevelUp>();
            states.Add(ListMode.TankLevelUp, tankLevelUp);
            tankLock = GetComponent<StateTankLock>();
            states.Add(ListMode.TankLcok, tankLock);
            tankSale = GetComponent<StateTankSale>();
            states.Add(ListMode.TankSale, tankSale);
            tankTeamEdit = GetComponent<StateTankTeamEdit>();
            states.Add(ListMode.TankTeamEdit, tankTeamEdit);
            //セーブデータからモードを戻す
            StartCoroutine(SetMode(LocalSaveData.Instance.listMode));
        }

        /// <summary>
        /// モードを変更する
        /// </summary>
        /// <param name="mode"></param>
        public IEnumerator SetMode(ListMode mode) {
            // currentState is null only before the first mode or after a mode with no state, so
            // those calls skip Exit.
            if (currentState != null) {
                yield return currentState.Exit();
            }
            // Saved before Enter because CardTableControl reads listMode while it lays out the
            // list.
            LocalSaveData.Instance.listMode = mode;

            // The third header flag is false only for the two level-up modes; e.g. CardLock gives
            // true and CardLevelUp gives false.
            var home = LocalSaveData.Instance.listMode != ListMode.CardLevelUp && LocalSaveData.Instance.listMode != ListMode.TankLevelUp;
            HeaderControl.SetEnable(true, true, home);

            // TryGetValue sets currentState to null on a miss, so the next SetMode skips Exit.
            if (states.TryGetValue(LocalSaveData.Instance.listMode, out currentState)) {
                yield return currentState.Enter();
            }
        }

        /// <summary>
        /// タンクリストへ切り替える
        /// </summary>
        IEnumerator SwitchToTank() {
            // The old table's switch finishes fading out before the mode changes; then the new
            // table is laid out and its switch fades in.
            cardTableControl.switchAnimator.FadeOut();
            yield return new WaitUntil(() => cardTableControl.switchAnimator.isPlaying.Value == false);
            yield return SetMode(ListMode.TankLevelUp);
            // Laid out after SetMode has stored the tank mode, so the table sees the new mode.
            tankTableControl.OnLayout();
            tankTableControl.switchAnimator.FadeIn(false);
        }

        /// <summary>
        /// カードリストへ切り替える
        /// </summary>
        IEnumerator SwitchToCard() {
            tankTableControl.switchAnimator.FadeOut();
            yield return new WaitUntil(() => tankTableControl.switchAnimator.isPlaying.Value == false);
            yield return SetMode(ListMode.CardLevelUp);
            cardTableControl.OnLayout();
            cardTableControl.switchAnimator.FadeIn(false);
        }

        /// <summary>
        /// カード項目がタッチされた場合に呼び出す
        /// </summary>
        /// <param name="icon"></param>
        public void OnCardDetail(CardIconControl icon) {
            if (icon.card == null) {
                return;
            }

            // Cards flagged isClover do not open the detail scene.
            if (icon.card.isClover == true) {
                return;
            }

            // The back action is pushed before the scene change and clears targetCard before
            // returning to the list scene.
            HeaderControl.PushState(() => {
                PlayerStatus.current.targetCard = null;
                GameControl.GotoScene("CardAndTankList", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 10115u, true, 15f, 100f, null);
            });
            // Set after the back action is pushed and just before the scene change.
            PlayerStatus.current.targetCard = icon.card;
            GameControl.GotoScene("CardDetail_002", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 10116u, true, 15f, 100f, null);
        }

        /// <summary>
        /// タンク項目がタッチされた場合に呼び出す
        /// </summary>
        /// <param name="icon"></param>
        public void OnTankDetail(TankIconControl icon) {
            if (icon.tank == null) {
                return;
            }
            // Mirrors OnCardDetail for tanks, clearing targetTank on return; there is no isClover
            // check here.
            HeaderControl.PushState(() => {
                PlayerStatus.current.targetTank = null;
                GameControl.GotoScene("CardAndTankList", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 10115u, true, 15f, 100f, null);
            });
            PlayerStatus.current.targetTank = icon.tank;
            GameControl.GotoScene("TankDetail_002", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 10120u, true, 15f, 100f, null);
        }
    }
}
