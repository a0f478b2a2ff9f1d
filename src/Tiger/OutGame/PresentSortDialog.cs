/*
 * Dialog for choosing the present list's order and category conditions, backed by the rule stored
 * in PlayerStatus.current.presentSort. Initialize wires the close handler and the all-off button,
 * then restores the toggles from the stored rule. Closing with Yes saves the toggles to the rule
 * and then runs the next-event callback. Any other result puts the toggles back as the rule has
 * them. GetSortSituation turns the current toggles into an order value and a list of category ids
 * for callers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;

namespace Tiger.OutGame
{
    /// <summary>
    /// プレゼント一覧の並び順とフィルタ条件指定ダイアログ
    /// </summary>
    public class PresentSortDialog : MonoBehaviour
    {
        [SerializeField]
        private DialogControl _dialog;
        [SerializeField]
        private ButtonAdapter _allOffButton;
        [SerializeField]
        private ToggleGroup _orderGroup;
        [SerializeField]
        private ToggleBag _conditionGroup;

        public delegate void OnNextEventFunc();
        /// <summary>
        /// Set through the write-only OnNextEvent. It is called only after a Yes close, once the
        /// rule has been saved.
        /// </summary>
        private OnNextEventFunc _onNextEvent;

        public DialogControl.DialogControlEvent onClose
        {
            get
            {
                return _dialog.onClose;
            }
        }

        public OnNextEventFunc OnNextEvent
        {
            set
            {
                _onNextEvent = value;
            }
        }

        /// <summary>
        /// 選択可能なタイプ条件の個数
        /// </summary>
        public int ConditionPaternCount
        {
            get
            {
                // Counts every condition toggle, whether on or off.
                return _conditionGroup.ChildrenToggles().Length;
            }
        }

        /// <summary>
        /// 次のダイアログに行く時にもわかるようにOrder条件を記憶しておく
        /// </summary>
        private string _orderText;

        /// <summary>
        /// 選択中の並び順の表示名
        /// </summary>
        public string OrderText
        {
            get
            {
                return _orderText;
            }
        }

        /// <summary>
        /// Call this once before Show. Calling it again registers both listeners a second time.
        /// </summary>
        public void Initialize()
        {
            _dialog.onClose.AddListener(OnClose);

            // Turning every condition off is valid, because GetSortSituation treats no selection
            // as all selected.
            _allOffButton.onClick.AddListener(() => { OnAll(false); });

            RevertToOrigin();
        }

        /// <summary>
        /// Maps order toggle names to CommonKeyValue ids. The keys match Present's sort names.
        /// </summary>
        static Dictionary<string, uint> _orderTable = new Dictionary<string, uint>
        {
            {"FindSort", 23003},
            {"ExpireSort", 23004}
        };

        /// <summary>
        /// Maps condition toggle names to PRESENTCATEGORY values. A toggle name missing here throws
        /// KeyNotFoundException in AddCondition.
        /// </summary>
        static Dictionary<string, uint> _conditionTable = new Dictionary<string, uint>
        {
            {"Card", (uint)ItemGroup.PRESENTCATEGORY.Card},
            {"Costume", (uint)ItemGroup.PRESENTCATEGORY.Costume},
            {"Tank", (uint)ItemGroup.PRESENTCATEGORY.Tank},
            {"Money", (uint)ItemGroup.PRESENTCATEGORY.Money},
            {"Enhance", (uint)ItemGroup.PRESENTCATEGORY.Enhancing},
            {"Others", (uint)ItemGroup.PRESENTCATEGORY.Others}
        };

        /// <summary>
        /// Read from PlayerStatus.current on each access.
        /// </summary>
        public PresentSortRule sortRule
        {
            get
            {
                return PlayerStatus.current.presentSort;
            }
        }

        public void Show()
        {
            _dialog.Show();
        }

        /// <summary>
        /// 外部から条件を取得するAPI
        /// </summary>
        public void GetSortSituation(ref int order, ref List<uint> condition)
        {
            // With no active order toggle, the caller's order value is left as passed in.
            Toggle t = _orderGroup.ActiveToggleFirst();
            if (t != null)
            {
                order = GetCommonKeyValue(_orderTable[t.name]);
            }
            // Appends to the caller's list without clearing it. For example, with Card and Money
            // on, it adds those two category values.
            AddCondition(_conditionGroup.ActiveToggles(), ref condition);

            // 1つも選択されていなければ、全部を選択しているということにする
            if (condition.IsNullOrEmpty())
            {
                AddCondition(_conditionGroup.ChildrenToggles(), ref condition);
            }
        }

        void AddCondition(Toggle[] toggles, ref List<uint>list)
        {
            if (toggles.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < toggles.Length; ++i)
            {
                list.Add(_conditionTable[toggles[i].name]);
            }
        }

        /// <summary>
        /// The order value is the integer stored in CommonKeyValue under the toggle's id.
        /// </summary>
        int GetCommonKeyValue(uint id)
        {
            return DBaccessor.DB.Instance.CommonKeyValue.IntValue(id);
        }

        void OnAll(bool isOn)
        {
            _conditionGroup.SetAllToggles(isOn);
        }

        void OnClose(DialogControl dlg)
        {
            if (dlg.result == DialogControl.DialogResult.Yes)
            {
                // Saves before the callback runs, so the callback sees the updated rule.
                SaveOrigin();

                if (_onNextEvent != null)
                {
                    _onNextEvent();
                }
            }
            else
            {
                // Cancel or any other result discards toggle changes made since the last save.
                RevertToOrigin();
            }
        }

        void SaveOrigin()
        {
            Toggle t = _orderGroup.ActiveToggleFirst();

            // With no order toggle on, the conditions are not saved either, yet OnClose still
            // invokes the next event.
            if (t == null)
            {
                Debug.LogWarning("選択されていません: " + _orderGroup);
                return;
            }

            // The toggle name becomes the sort name later passed to Present.GetComparison.
            sortRule.sortName = t.name;

            // Stores the names of the active condition toggles under the "Condition" key. The list
            // is empty when none is on.
            sortRule.SetFilter(conditionFilter, _conditionGroup.ActiveToggles().GetNames());

            SetOrderText(_orderGroup.GetToggleText(sortRule.sortName));
        }

        void RevertToOrigin()
        {
            // Restores the order and conditions from the stored rule, then recomputes the order
            // text to match.
            _orderGroup.NotifyToggleOn(sortRule.sortName);

            _conditionGroup.SetAnyToggles(sortRule.GetFilter(conditionFilter));

            SetOrderText(_orderGroup.GetToggleText(sortRule.sortName));
        }

        void SetOrderText(string orderName)
        {
            _orderText = orderName;
        }

        #region ----- LBCondition

        /// <summary>
        /// Key under which condition toggle names are saved in and read from the sort rule.
        /// </summary>
        const string conditionFilter = "Condition";

        #endregion
    }
}
