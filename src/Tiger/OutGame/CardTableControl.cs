/*
 * Card version of the generic table: it builds the card list for the current list mode, applies
 * sort and filter rules kept on both the player status and the local save data, and hands them to
 * SetSort. Start restores the saved sort, filters and order (forcing a fixed sort during the
 * tutorial), wires the sort dialog and order toggle, and registers a callback that clears album
 * NEW flags on the server. The dialog, the order toggle and Start all end in OnSort(CardSortRule),
 * which the state classes also reach through OnLayout when they enter. In album mode the sort
 * controls are hidden and a fixed book-id rule replaces the player's rule.
 */
using DBaccessor;
using Message;
using System.Collections.Generic;
using System.Linq;
using Tiger.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame {
    /// <summary>
    /// カードリストテーブル
    /// </summary>
    public class CardTableControl : GenericTableControl<CardIconControl, Card> {

        public Text title;//カードの数: ○○/○○

        [Header("Sort")]
        public ButtonAdapter sortButton;//sortの現在の状態も表示
        public Toggle sortOrder;

        public DialogControl sortDialog;

        public ToggleGroup sortGroup;
        public GameObject sortButtonRoot;

        [Header("Filter")]
        public Button allOffButton;
        public ToggleBag rarityGroup;
        public ToggleBag typeGroup;

        [Header("Switch")]
        public ButtonAdapter switchButton;//カード/タンク切り替え
        public CompositeAnimatorGroup switchAnimator;//switchButtonをフェードアウトさせるアニメーター

        //カードパレットリストとして表示しているカードリスト
        private List<Card> _cardList;

        /// <summary>
        /// The counter text depends on the mode; e.g. in album mode with 120 card infos and 80
        /// known cards in dataList it is built from (80, 120), otherwise from dataList.Count and
        /// maxSize, e.g. (45, 200).
        /// </summary>
        protected override string SizeTextFormat {
            get {
                if (LocalSaveData.Instance.listMode == ListControl.ListMode.CardAlbum) {
                    //図鑑リストの場合は効果が異なるので、表記を上書き
                    int keep = (int)DB.Instance.CardInfo.GetSize();
                    int usable = dataList.Count(card => !card.isUnknown);
                    return MessageManager.Instance.GetMessage(13055, usable, keep);
                } else {
                    return MessageManager.Instance.GetMessage(13055, dataList.Count, maxSize);
                }
            }
        }

        /// <summary>
        /// Alias for the player's shared sort rule, so settings written here stay on the player
        /// status and are used again by the next OnLayout.
        /// </summary>
        private CardSortRule sortRule => PlayerStatus.current.cardSort;

        void Start() {
            // The capacity used by the counter text outside album mode.
            maxSize = PlayerStatus.current.cardMax;
            sortButton.onClick.AddListener(sortDialog.Show);
            sortDialog.onClose.AddListener(OnSort);
            sortOrder.onValueChanged.AddListener(OnSortOrder);
            allOffButton.onClick.AddListener(() => OnAllOn(false));
            if (LocalSaveData.Instance.card_sort.IsNullOrEmpty()) {
                //未設定なら現在のものを記録しておく
                LocalSaveData.Instance.card_sort = sortRule.sortName;
            }
            // The tutorial overrides come after the empty-default check, so they replace whatever
            // was saved; they are not written to disk here.
            if (LocalSaveData.Instance.IsTutorial()) {
                //チュートリアル実行中はソートを固定する
                LocalSaveData.Instance.card_sort = "IdSort";
                LocalSaveData.Instance.card_filter_rarity = new List<string>();
                LocalSaveData.Instance.card_filter_type = new List<string>();
                LocalSaveData.Instance.card_descending = true;
            }

            //セーブデータから設定を呼び出して反映
            rarityGroup.SetAnyToggles(LocalSaveData.Instance.card_filter_rarity.ToArray());
            typeGroup.SetAnyToggles(LocalSaveData.Instance.card_filter_type.ToArray());

            // Selected by the saved name, which matches how OnSort(DialogControl) saves the chosen
            // toggle's object name.
            sortGroup.NotifyToggleOn(LocalSaveData.Instance.card_sort);
            sortOrder.isOn = LocalSaveData.Instance.card_descending;
            // The first sort runs here; OnLayout from a state's Enter re-sorts with the same
            // shared rule.
            OnSort(LocalSaveData.Instance.card_sort, LocalSaveData.Instance.card_filter_rarity.ToArray(), LocalSaveData.Instance.card_filter_type.ToArray(), LocalSaveData.Instance.card_descending);

            // Ids of album entries still flagged new, cast to long for the album update request.
            newCardIds = PlayerStatus.current.cardAlbum.Where(x => x.isNew).Select(y => (long)y.card_id).ToList();
            if (newCardIds.Count != 0) {
                // The request runs on the header's current object rather than this table, so it
                // does not depend on this table staying active; every local album entry is then
                // cleared, not only the ones in newCardIds.
                GameControl.AddCallback(_ => {
                    //クリック後にアルバムNEWを解除
                    HeaderControl.GetCurrent().StartCoroutine(ApiControl.AlbumUpdate(newCardIds.ToArray()));
                    PlayerStatus.current.cardAlbum.ForEach(o => o.isNew = false);
                    // ヘッダーのロゴ上、スライドメニューのインフォメーション上のNEWアラートを更新
                    PlayerStatus.current.UpdateBadge();
                });
            }

            // Turning the scroll view off and on runs its disable and enable handlers again after
            // the list has been set.
            scrollView.gameObject.SetActive(false);
            scrollView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Filled in Start and captured by the callback registered there, which reads it when it
        /// runs.
        /// </summary>
        List<long> newCardIds;

        /// <summary>
        /// ソート後に実行
        /// </summary>
        /// <param name="dlg"></param>
        void OnSort(DialogControl dlg) {
            // Any other dialog result leaves the sort, the filters and the save data untouched.
            if (dlg.result == DialogControl.DialogResult.Yes) {
                //確定したら設定を保存して再ソート
                Toggle toggle = sortGroup.ActiveToggleFirst();
                // The order toggle is not read here; descending keeps the value that OnSortOrder
                // saved.
                if (toggle == null) {
                    //無選択は再ソートしない
                    return;
                }
                LocalSaveData.Instance.card_sort = toggle.name;
                LocalSaveData.Instance.card_filter_rarity = rarityGroup.ActiveToggles().GetNames().ToList();
                LocalSaveData.Instance.card_filter_type = typeGroup.ActiveToggles().GetNames().ToList();
                LocalSaveData.Save();
                OnSort(LocalSaveData.Instance.card_sort, LocalSaveData.Instance.card_filter_rarity.ToArray(), LocalSaveData.Instance.card_filter_type.ToArray(), LocalSaveData.Instance.card_descending);
            }
        }

        /// <summary>
        /// ソートダイアログ上で設定されたフィルターとソート情報で再ソートを行う
        /// </summary>
        /// <param name="sort"></param>
        /// <param name="rarity"></param>
        /// <param name="type"></param>
        /// <param name="descending"></param>
        void OnSort(string sort, string[] rarity, string[] type, bool descending) {
            // Writes into the shared player rule, so later OnLayout calls keep using these
            // settings.
            sortRule.sortName = sort;
            sortRule.SetFilter("Rarity", rarity);
            sortRule.SetFilter("Type", type);
            sortRule.isDescending = descending;
            OnSort(sortRule);
        }

        /// <summary>
        /// すべての駒をONにする
        /// </summary>
        /// <param name="isOn"></param>
        public void OnAllOn(bool isOn) {
            Debug.Log($"OnAllOn: {isOn}");
            // Only the filter toggles change; nothing is re-sorted or saved until the dialog
            // closes with Yes.
            rarityGroup.SetAllToggles(isOn);
            typeGroup.SetAllToggles(isOn);
        }

        /// <summary>
        /// ソートボタン全体の有効性を設定する
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetSortEnabled(bool isEnabled) {
            sortButtonRoot.gameObject.SetActive(isEnabled);
        }

        /// <summary>
        /// ソートの昇順と降順が切り替えられた際に呼び出す
        /// </summary>
        /// <param name="isDescending"></param>
        private void OnSortOrder(bool isDescending) {
            Debug.Log($"OnSortOrder: {isDescending}");
            // Unlike the dialog path, the order toggle saves and re-sorts at once.
            sortRule.isDescending = isDescending;
            LocalSaveData.Instance.card_descending = isDescending;
            LocalSaveData.Save();
            OnSort(sortRule);
        }

        /// <summary>
        /// ソートを指定して再表示する
        /// </summary>
        /// <param name="sort"></param>
        private new void OnSort(CardSortRule sort) {
            Debug.LogFormat("OnSort: {0}, {1}", sort, LocalSaveData.Instance.listMode);
            dataList = PlayerStatus.current.cardList;
            // A target card with card_id 0 is dropped here so it is not used as a filter.
            if (PlayerStatus.current.targetCard != null) {
                if (PlayerStatus.current.targetCard.card_id == 0) {
                    //エラー対応のため無効なtargetCardを削除
                    Debug.LogWarning("無効な targetCard を削除");
                    PlayerStatus.current.targetCard = null;
                }
            }

            //念のためUsableで絞り込んでみる
            if (PlayerStatus.current.targetCard != null && LocalSaveData.Instance.listMode != ListControl.ListMode.CardTeamEdit) {
                dataList = PlayerStatus.current.cardList.FindAll(a => Card.FilterByUsable(PlayerStatus.current.targetCard, a));
                Debug.LogFormat("FilterByUsable: {0}, {1} -> {2}", PlayerStatus.current.targetCard, PlayerStatus.current.cardList.Count, dataList.Count);
            }

            //編集モードで絞り込み
            dataList = PlayerStatus.current.FindAllCard(LocalSaveData.Instance.listMode);


            // The list given to SetSort is the one FindAllCard returns for the saved list mode.
            switch (LocalSaveData.Instance.listMode) {
                case ListControl.ListMode.CardAlbum:
                    //図鑑モードはソート変更不可に対応
                    SetSortEnabled(false);
                    // A new rule is built so the player's saved rule stays unchanged while album
                    // mode sorts by book id with the sort button hidden.
                    CardSortRule rule = new CardSortRule("BookIdSort", false);
                    // The icons' status display follows the sort name, so both branches set it
                    // before SetSort.
                    CardIconControl.SetStatusType(rule.sortName);
                    SetSort(rule);
                    break;

                default:
                    //ソート情報を表示に反映(表示名を取得)
                    CardIconControl.SetStatusType(sort.sortName);
                    // The button label is taken from the toggle whose name matches the sort name.
                    sortButton.text = sortGroup.GetToggleText(sort.sortName);
                    SetSort(sort);
                    break;
            }
        }

        /// <summary>
        /// Entry point used by the states and ListControl: re-sorts with the player's current rule,
        /// which album mode then replaces.
        /// </summary>
        public void OnLayout() {
            OnSort(sortRule);
        }
    }
}
