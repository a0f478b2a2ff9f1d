/*
 * Lists the player's presents in a table and opens them with the server, either one at a time from
 * a row or all at once after a confirm dialog. LoadData runs Initialize on its first call, fetches
 * the list with the sort order and conditions held by the sort dialog, then runs SetData to
 * refresh the count text, the sort label, the bulk-open button and the empty text. Each open
 * request sends present ids plus that same sort state. Its callback matches the returned receipt,
 * over-capacity and expired id lists back to the sent presents and builds a result whose Type
 * picks a result or error dialog. It then reruns SetData.
 */
namespace Tiger.OutGame
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DBaccessor;
    using Message;
    using Caltenex.WebNetwork;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    /// <summary>
    /// Binds PresentItemControl rows to Present data through the generic table base; dataList and
    /// onSelect are inherited from that base.
    /// </summary>
    public class PresentTableControl : GenericTableControl<PresentItemControl, Present>
    {
        [Space]
        [SerializeField]
        private Text _tableCount = null;

        [SerializeField]
        private ButtonAdapter _sortButton = null;

        [SerializeField]
        private Text _emptyText = null;

        [SerializeField]
        private ButtonAdapter _allOpenButton = null;

        [SerializeField]
        private PresentSortDialog _sortDialog = null;

        [Header("SingleOpen")]
        [SerializeField]
        private DialogControl _openResultDialog = null;

        [SerializeField]
        private Text _openResultText = null;

        [SerializeField]
        private RewardIconControl _openResultIcon = null;

        [Header("AllOpen")]
        [SerializeField]
        private DialogControl _allOpenConfirmDialog = null;

        [SerializeField]
        private Text _allOpenConfirmText = null;

        [SerializeField]
        private DialogControl _allOpenResultDialog = null;

        [SerializeField]
        private Scrollbar _allOpenResultScrollbar = null;

        [SerializeField]
        private Text _allOpenResultText = null;

        [SerializeField]
        private Text _allOpenResultErrorText = null;

        [Header("Error")]
        [SerializeField]
        private DialogControl _errorDialog = null;

        [SerializeField]
        private Text _errorText = null;


        /// <summary>
        /// Set at the end of Initialize so that later LoadData calls skip it; running Initialize
        /// twice would add every listener a second time.
        /// </summary>
        private bool                                                _isInitialized = false;

        /// <summary>
        /// Read once in Initialize from the common key-value table and used only as a message
        /// argument in the count and confirm texts.
        /// </summary>
        private int                                                 _maxPresentCount = 0;

        /// <summary>
        /// Maps the two kinds of failed open result, capacity over and expired, to message text,
        /// and ShowErrorDialog indexes it directly; Success, ReceiptSomething and UnknownError have
        /// no entry.
        /// </summary>
        private Dictionary<OpenResult.ResultType, string> _errorTextTable = null;


        /// <summary>
        /// Reads through to the player status on every access instead of caching, so after a
        /// request it returns whatever list the player status then holds.
        /// </summary>
        public List<Present> PresentList { get { return PlayerStatus.current.presentList; } }


        #region Initialize

        private void Initialize()
        {
            // The sort dialog starts hidden; the sort button below shows it, and its next event
            // reloads the table with the new sort.
            _sortDialog.gameObject.SetActive(false);

            _sortDialog.Initialize();
            _sortDialog.OnNextEvent = OnSort;

            _allOpenResultDialog.gameObject.SetActive(false);

            // The table base is given the same list object that PresentList returns.
            dataList = PlayerStatus.current.presentList;

            // Selecting a row opens its present straight away, with no confirm step.
            onSelect.AddListener(OnSelect);

            _sortButton.onClick.AddListener(_sortDialog.Show);

            _allOpenButton.onClick.AddListener(OnAllOpenShow);

            // Confirming this dialog sends every listed present in one request.
            _allOpenConfirmDialog.OnNext(OnAllOpenConfirm);

            // Each time the result dialog opens, its scrollbar is set to value 1, so a long result
            // list does not keep the previous scroll position.
            _allOpenResultDialog.onOpen.AddListener((dlg) =>
            {
                _allOpenResultScrollbar.value = 1.0f;
            });


            _maxPresentCount = DBaccessor.DB.Instance.CommonKeyValue.IntValue(7000u);

            _allOpenConfirmText.text = MessageManager.Instance.GetMessage(10090u, _maxPresentCount);


            _errorTextTable = new Dictionary<OpenResult.ResultType, string>();

            // The capacity entries cover item, card and tank, one message each.
            _errorTextTable.Add(OpenResult.ResultType.CapacityOver_Item, MessageManager.Instance.GetMessage(10091u));
            _errorTextTable.Add(OpenResult.ResultType.CapacityOver_Card, MessageManager.Instance.GetMessage(10092u));
            _errorTextTable.Add(OpenResult.ResultType.CapacityOver_Tank, MessageManager.Instance.GetMessage(10093u));
            _errorTextTable.Add(OpenResult.ResultType.Expired, MessageManager.Instance.GetMessage(10094u));

            _isInitialized = true;
        }

        #endregion Initialize

        #region Data

        public IEnumerator LoadData()
        {
            // Only the first load initializes; OnSort later calls LoadData again and skips this
            // step.
            if (_isInitialized == false)
            {
                Initialize();
            }

            int          order     = 0;
            List<uint> condition = new List<uint>();

            // The sort dialog fills order and condition; every list and receipt request in this
            // class sends the pair read the same way.
            _sortDialog.GetSortSituation(ref order, ref condition);

            // No callback is passed; SetData afterwards reads the refreshed list through
            // PresentList.
            yield return ApiControl.PresentList(order, condition.ToArray(), null);

            // サーバー情報からデータを設定する.
            yield return SetData();
        }

        private IEnumerator SetData()
        {
            // スクロール位置を先頭に戻す.
            yield return SetScroll();

            // Example: 3 presents with a stored maximum of 100 gives message 10089 the arguments 3
            // and 100; with 0 presents the bulk-open button is disabled and the empty text is
            // shown.
            int presentCount = PresentList.Count;

            // 件数の表示更新.
            _tableCount.text = MessageManager.Instance.GetMessage(10089u, presentCount, _maxPresentCount);

            // ソート.
            _sortButton.text = _sortDialog.OrderText;

            // 一括開封.
            _allOpenButton.interactable = (presentCount != 0);

            // 空のテキストを表示制御.
            _emptyText.gameObject.SetActive(presentCount == 0);
        }

        /// <summary>
        /// Adds a click listener on each given row's open button that routes to OnSelect; a null or
        /// empty argument does nothing.
        /// </summary>
        private void AddButtonClickListner(params PresentItemControl[] contents)
        {
            if (contents.IsNullOrEmpty())
            {
                return;
            }

            contents.ForEach((c) =>
            {
                c.openButton.onClick.AddListener(() =>
                {
                    this.OnSelect(c);
                });
            });
        }

        #endregion Data

        #region ButtonEvents

        /// <summary>
        /// Invoked by the sort dialog's next event; the reload reruns SetData, which also updates
        /// the sort button label.
        /// </summary>
        private void OnSort()
        {
            StartCoroutine(LoadData());
        }

        private void OnSelect(PresentItemControl icon)
        {
            Debug.Log("選択: " + icon.present);

            // 選択したアイテムを開封する.
            ReceiveSingle(icon.present);
        }

        #endregion ButtonEvents


        #region SingleOpen

        /// <summary>
        /// A null present is ignored; otherwise the request runs as a coroutine on this component,
        /// which Unity stops if the component's object is deactivated.
        /// </summary>
        private void ReceiveSingle(Present present)
        {
            if (present == null)
            {
                return;
            }

            StartCoroutine(CallApiPresentReceiptSingle(present, present.Id));
        }

        /// <summary>
        /// Sends a single id and reduces each returned id list to either the sent present or null.
        /// </summary>
        private IEnumerator CallApiPresentReceiptSingle(Present present, long id)
        {
            int          order = 0;
            List<uint> condition = new List<uint>();

            _sortDialog.GetSortSituation(ref order, ref condition);

            yield return ApiControl.PresentReceipt(id, order, condition.ToArray(), (ApiPresentReceipt res) =>
            {
                var respace = ((ApiPresentReceipt.Respace)res.response.respace);

                // Example: with the present's Id 42 and receipt_ids [42], receiptInfo is the
                // present, and empty over and expired lists give null, so the result is Success.
                var receiptInfo = FindPresent(present, respace.receipt_ids);
                var overInfo = FindPresent(present, respace.over_ids);
                var expiredInfo = FindPresent(present, respace.expired_ids);

                SingleOpenResult result = new SingleOpenResult(receiptInfo, overInfo, expiredInfo);

                // 開封したプレゼントの種類によってダイアログを表示する.
                ShowReceiveSingleDialog(result);

                // プレゼント情報を更新しテーブルを再組み立てする.
                StartCoroutine(SetData());
            });
        }
        /// <summary>
        /// Success shows the received present's reward icon and name; the four error types go to
        /// the shared error dialog; UnknownError matches no case and shows nothing.
        /// </summary>
        private void ShowReceiveSingleDialog(SingleOpenResult result)
        {
            switch (result.Type)
            {
                case OpenResult.ResultType.Success:
                {
                    _openResultIcon.Reward = result.Receipt.Content;
                    _openResultText.text = result.Receipt.DisplayName;
                    _openResultDialog.Show();
                }
                break;

                case OpenResult.ResultType.CapacityOver_Item:
                case OpenResult.ResultType.CapacityOver_Card:
                case OpenResult.ResultType.CapacityOver_Tank:
                case OpenResult.ResultType.Expired:
                {
                    ShowErrorDialog(result.Type);
                }
                break;
            }
        }
        #endregion SingleOpen


        #region AllOpen

        /// <summary>
        /// Does nothing when the list is null or empty, so the confirm dialog only appears when
        /// there are presents to open.
        /// </summary>
        private void OnAllOpenShow()
        {
            if (PresentList == null || PresentList.Count <= 0)
            {
                return;
            }

            _allOpenConfirmDialog.Show();
        }

        private void OnAllOpenConfirm()
        {
            // The list is copied so the array that is sent, and later matched against, does not
            // follow changes to PresentList while the request runs.
            List<Present> presents = new List<Present>(PresentList);

            // Presentの一覧を受け取るか確認して受け取る.
            ReceiveAll(presents.ToArray());
        }

        /// <summary>
        /// Builds the id array from the given presents, skipping null entries and repeated ids, and
        /// keeps the full array for matching the response.
        /// </summary>
        private void ReceiveAll(Present[] presents)
        {
            if (presents.IsNullOrEmpty())
            {
                return;
            }

            List<long> idList = new List<long>();

            // Example: presents with Ids 5, 7, 5 give idList [5, 7].
            presents.ForEach((p) =>
            {
                if (p == null || idList.Contains(p.Id))
                {
                    return;
                }

                idList.Add(p.Id);
            });


            StartCoroutine(CallApiPresentReceiptAll(presents, idList.ToArray()));
        }

        private IEnumerator CallApiPresentReceiptAll(Present[] presents, long[] idList)
        {
            // ソートの状況を取得.
            int order = 0;
            List<uint> condition = new List<uint>();

            _sortDialog.GetSortSituation(ref order, ref condition);

            // Each response id list is turned into an array and matched to the sent presents by
            // FindPresents.
            yield return ApiControl.PresentReceipt(idList, order, condition.ToArray(), (ApiPresentReceipt res) =>
            {
                var respace = ((ApiPresentReceipt.Respace)res.response.respace);

                var receiptInfo = FindPresents(presents, respace.receipt_ids.ToArray());
                var overInfo = FindPresents(presents, respace.over_ids.ToArray());
                var expiredInfo = FindPresents(presents, respace.expired_ids.ToArray());

                AllOpenResult result = new AllOpenResult(receiptInfo, overInfo, expiredInfo);

                // 開封したプレゼントの種類によってダイアログを表示する.
                ShowReceiveAllDialog(result);

                // プレゼント情報を更新しテーブルを再組み立てする.
                StartCoroutine(SetData());
            });
        }
        /// <summary>
        /// Full and partial success both show the result dialog, which marks the partial case with
        /// the error text. The four error types reach the error dialog only when nothing was
        /// received, and UnknownError shows nothing.
        /// </summary>
        private void ShowReceiveAllDialog(AllOpenResult result)
        {
            switch (result.Type)
            {
                // 受け取り成功.
                case OpenResult.ResultType.Success:
                // 上限を超えて受け取れなかった分があるが受け取れた分だけ表示する.
                case OpenResult.ResultType.ReceiptSomething:
                {
                    // 結果表示ダイアログを表示する.
                    ShowAllOpenResultDialog(result);
                }
                break;

                case OpenResult.ResultType.CapacityOver_Item:
                case OpenResult.ResultType.CapacityOver_Card:
                case OpenResult.ResultType.CapacityOver_Tank:
                case OpenResult.ResultType.Expired:
                // 全て上限を超えており受け取ることができなかった.
                {
                    ShowErrorDialog(result.Type);
                }
                break;
            }
        }

        /// <summary>
        /// Merges the received rewards with CombineToReward and lists each merged reward's display
        /// string on its own line.
        /// </summary>
        private void ShowAllOpenResultDialog(AllOpenResult result)
        {
            Reward[] contents = CombineToReward(result.Receipt.ToArray());

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < contents.Length; ++i)
            {
                Reward content = contents[i];

                if (content == null)
                {
                    continue;
                }

                // A line break goes before every non-null entry after the first index, so rewards
                // A and B give A, a newline, then B.
                if (i > 0)
                {
                    sb.AppendLine();
                }

                sb.Append(content.DisplayString);
            }

            // The error text line is optional; when assigned, it is shown for ReceiptSomething,
            // the only other type that reaches this method.
            if (_allOpenResultErrorText != null)
            {
                bool isErrorTextView = (result.Type != OpenResult.ResultType.Success);
                _allOpenResultErrorText.gameObject.SetActive(isErrorTextView);
            }

            _allOpenResultText.text = sb.ToString();

            _allOpenResultDialog.Show();
        }

        #endregion AllOpen

        /// <summary>
        /// Both callers pass only the four types that Initialize added as keys.
        /// </summary>
        private void ShowErrorDialog(OpenResult.ResultType type)
        {
            _errorText.text = _errorTextTable[type];
            _errorDialog.Show();
        }

        /// <summary>
        /// Returns the present only when the first id in the list equals its Id; a null or empty
        /// list gives null.
        /// </summary>
        private Present FindPresent(Present present, List<long> id)
        {
            return (present != null && !id.IsNullOrEmpty() && present.Id == id[0]) ? present : null;
        }

        /// <summary>
        /// The result has one slot per id, in the same order, and an id with no matching present
        /// leaves its slot null: ids [7, 9] with only present 7 sent give [present 7, null]. Null
        /// or empty input returns null rather than an empty array.
        /// </summary>
        private Present[] FindPresents(Present[] presents, long[] ids)
        {
            Present[] results = null;

            if (presents.IsNullOrEmpty() || ids.IsNullOrEmpty())
            {
                return results;
            }

            results = new Present[ids.Length];

            for (int index = 0; index < results.Length; ++index)
            {
                // Each lookup scans the whole presents array for the id at this index.
                Present findPresent = presents.Find((p) => p.Id == ids[index]);

                if (findPresent == null)
                {
                    continue;
                }

                results[index] = findPresent;
            }

            return results;
        }

        /// <summary>
        /// Merges presents whose rewards IsSame reports as the same into one Reward each, in
        /// first-seen order. The buffer starts with every present's content. Each present that
        /// still has matches in it combines with all of them and removes them, so later presents of
        /// that kind find none and add nothing. Example: contents gold, gem, gold, where IsSame
        /// matches the two golds, give two results: the golds combined, then the gem alone.
        /// </summary>
        private Reward[] CombineToReward(Present[] presents)
        {
            List<Reward> results = new List<Reward>();


            List<Reward> contentsBuff = new List<Reward>(presents.Select((p) => p.Content));

            for (int presentIndex = 0; presentIndex < presents.Length; ++presentIndex)
            {
                Present present = presents[presentIndex];

                if (present == null || present.Content == null)
                {
                    continue;
                }

                Reward[] sameContents = contentsBuff.Where((c) => c.IsSame(present.Content)).ToArray();

                if (sameContents.IsNullOrEmpty())
                {
                    continue;
                }

                Reward combinedContents = Reward.Combine(present.Content, sameContents);
                results.Add(combinedContents);

                // 結合済みのデータを取り除く.
                sameContents.ForEach((c) => contentsBuff.Remove(c));
            }


            return results.ToArray();
        }

        /// <summary>
        /// Base for both result kinds: each subclass sets _type once in its constructor through
        /// GetResultType, and until then Type reads UnknownError.
        /// </summary>
        private abstract class OpenResult
        {
            public enum ResultType
            {
                Success                       = 0,  // 成功.
                ReceiptSomething              = 1,  // 一部のプレゼントだけ受け取った.
                CapacityOver_Item             = 2,  // アイテムの保持上限を超えた.
                CapacityOver_Card             = 3,  // カードの保持上限を超えた.
                CapacityOver_Tank             = 4,  // タンクの保持上限を超えた.
                Expired                       = 5,  // 期限切れ.

                UnknownError                  = 9999,  // 不明なエラー.
            }

            public ResultType Type { get { return _type; } }

            protected ResultType _type = ResultType.UnknownError;

            protected abstract ResultType GetResultType();
        }

        private class SingleOpenResult : OpenResult
        {
            public Present Receipt { get { return _receipt; } }

            public Present Over { get { return _over; } }

            public Present Expired { get { return _expired; } }

            private Present _receipt = null;

            private Present _over = null;

            private Present _expired = null;


            public SingleOpenResult(Present receipt, Present over, Present expired)
            {
                _receipt = receipt;

                _over = over;

                _expired = expired;

                _type = GetResultType();
            }

            /// <summary>
            /// Priority is received, then over capacity, then expired. An over-capacity present
            /// whose group is none of the four listed falls out of the switch, and the else skips
            /// the expired check, so it becomes UnknownError. DrawCard and Item both map to the
            /// item capacity error.
            /// </summary>
            protected override ResultType GetResultType()
            {
                // 選択した報酬を受け取れた.
                if (_receipt != null)
                {
                    return ResultType.Success;
                }

                // 選択した報酬のカテゴリが受け取る上限を超えている.
                if (_over != null)
                {
                    switch ((Present.ContentGroup)_over.Content.Group)
                    {
                        case Present.ContentGroup.DrawCard:
                        case Present.ContentGroup.Item:
                            return ResultType.CapacityOver_Item;
                        case Present.ContentGroup.NormalCard:
                            return ResultType.CapacityOver_Card;
                        case Present.ContentGroup.NormalTank:
                            return ResultType.CapacityOver_Tank;
                    }
                }
                // 選択した報酬を受け取るのが期限切れになっていた.
                else if (_expired != null)
                {
                    return ResultType.Expired;
                }

                return ResultType.UnknownError;
            }
        }

        /// <summary>
        /// Result of a bulk open; its arrays come from FindPresents, so each is null or aligned
        /// with a response id list, and may contain null slots.
        /// </summary>
        private class AllOpenResult : OpenResult
        {
            public Present[] Receipt { get { return _receipt; } }

            public Present[] Over { get { return _over; } }

            public Present[] Expired { get { return _expired; } }

            private Present[] _receipt = null;

            private Present[] _over = null;

            private Present[] _expired = null;


            public AllOpenResult(Present[] receipt, Present[] over, Present[] expired)
            {
                _receipt = receipt;

                _over = over;

                _expired = expired;

                _type = GetResultType();
            }

            /// <summary>
            /// If anything was received, the result is Success when nothing was over or expired and
            /// ReceiptSomething otherwise; for example, received [p1] with over [p2] gives
            /// ReceiptSomething. The capacity and expired errors apply only when nothing was
            /// received, and over capacity takes precedence over expired.
            /// </summary>
            protected override ResultType GetResultType()
            {
                // プレゼントを受け取れた.
                if (!_receipt.IsNullOrEmpty())
                {
                    return _over.IsNullOrEmpty() && _expired.IsNullOrEmpty() ?
                        ResultType.Success :
                        ResultType.ReceiptSomething;
                }

                // プレゼントのカテゴリが受け取る上限を超えている.
                if (!_over.IsNullOrEmpty())
                {
                    switch ((Present.ContentGroup)RetrieveGroupFromPresents(_over))
                    {
                        case Present.ContentGroup.DrawCard:
                        case Present.ContentGroup.Item:
                            return ResultType.CapacityOver_Item;
                        case Present.ContentGroup.NormalCard:
                            return ResultType.CapacityOver_Card;
                        case Present.ContentGroup.NormalTank:
                            return ResultType.CapacityOver_Tank;
                    }
                }
                // プレゼントを受け取るのが期限切れになっていた.
                else if (!_expired.IsNullOrEmpty())
                {
                    return ResultType.Expired;
                }

                return ResultType.UnknownError;
            }

            /// <summary>
            /// Picks one group for the error when several are over capacity: item or draw card
            /// first, both reported as Item, then normal card, then normal tank. No match, or an
            /// empty array, returns 0, which the caller's switch turns into UnknownError.
            /// </summary>
            private uint RetrieveGroupFromPresents(Present[] presents)
            {
                // カテゴリが0なら何も保持していない上に上限値もセットされていない状態.
                if (!presents.IsNullOrEmpty())
                {
                    if (IsContainGroup(presents, (uint)Present.ContentGroup.DrawCard) ||
                        IsContainGroup(presents, (uint)Present.ContentGroup.Item))
                    {
                        return (uint)Present.ContentGroup.Item;
                    }

                    if (IsContainGroup(presents, (uint)Present.ContentGroup.NormalCard))
                    {
                        return (uint)Present.ContentGroup.NormalCard;
                    }

                    if (IsContainGroup(presents, (uint)Present.ContentGroup.NormalTank))
                    {
                        return (uint)Present.ContentGroup.NormalTank;
                    }
                }

                return 0;
            }

            /// <summary>
            /// True when any present's content group equals the given value; callers cast the
            /// ContentGroup values to uint for the comparison.
            /// </summary>
            private bool IsContainGroup(Present[] presents, uint group)
            {
                return presents.Find((p) => p.Content.Group == group) != null;
            }
        }
    }
}
