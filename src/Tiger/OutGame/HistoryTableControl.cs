/*
 * Displays the player's gift history in a table. LoadData runs as a coroutine: it fills the header
 * description once, then requests the history from the server. In the request callback, SetData
 * binds PlayerStatus.current.historyList to the table, refreshes the rows and starts the scroll
 * coroutine.
 */
namespace Tiger.OutGame
{
    using System.Collections;
    using System.Collections.Generic;
    using DBaccessor;
    using Message;
    using Caltenex.WebNetwork;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// テーブル管理者
    /// 贈呈品の履歴を管理する
    /// </summary>
    public class HistoryTableControl : GenericTableControl<HistoryItemControl, Present>
    {
        // 履歴がないとき
        [SerializeField]
        private Text _emptyText;
        
        // 上部に表示する説明文
        [SerializeField]
        private Text _description;
        
        /// <summary>
        /// Set by Initialize so that the description text is built only on the first LoadData call.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// 贈呈品の履歴リストを返す
        /// </summary>
        public List<Present> HistoryList
        {
            get { return PlayerStatus.current.historyList; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Initialize()
        {
            // Common key values 23002 and 23001 are passed as day and count into message 13057.
            int day = GetCommonKeyValue(23002u);
            int count = GetCommonKeyValue(23001u);
            _description.text = MessageManager.Instance.GetMessage(13057u, day, count);
            _isInitialized = true;
        }

        /// <summary>
        /// 汎用キー値取得
        /// </summary>
        private int GetCommonKeyValue(uint id)
        {
            return DB.Instance.CommonKeyValue.IntValue(id);
        }

        /// <summary>
        /// サーバから履歴一覧を問い合わせる
        /// </summary>
        public IEnumerator LoadData()
        {
            if(!_isInitialized)
            {
                Initialize();
            }
            // The coroutine waits on the history request, and SetData runs in its callback, so the
            // table is refreshed only after a response arrives.
            yield return ApiControl.PresentHistory((ApiPresentHistory res) =>
            {
                SetData();
            });
        }

        /// <summary>
        /// 履歴リストをセットして表示を更新する
        /// </summary>
        public void SetData()
        {
            // The object is activated first because StartCoroutine below cannot start a coroutine
            // on an inactive GameObject.
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            dataList = HistoryList;
            Refresh();
            // Scrolling starts after Refresh so it acts on the rebuilt list.
            StartCoroutine(SetScroll(1));
        }
    }
}
