/*
 * Fills the gasha purchase confirmation panel each time its button property is set. The setter
 * stores the button, refreshes the detail, cost icon, frame and limit texts, then reads the
 * player's balance for the button's cost type. Whether that balance covers the cost decides the
 * colors and texts of the balance and remainder fields and which of the draw and shop buttons
 * shows. Setting null only stores it and leaves the previous texts on screen.
 */
using DBaccessor;
using Message;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class GashaShopControl : MonoBehaviour
    {
        /// <summary>
        /// The base color is used when the balance covers the cost; the error color is used when it
        /// doesn't.
        /// </summary>
        [SerializeField]
        Color resultsTextBaseColor = Color.black;
        [SerializeField]
        Color resultsTextErrorColor = Color.black;

        [SerializeField]
        ItemIconControl[] costItemIcon;
        [SerializeField]
        GameObject freeFlame;
        [SerializeField]
        GameObject cacheFlame;
        [SerializeField]
        Text[] itemNumText;
        [SerializeField]
        Text[] resultsText;

        [Space]
        [SerializeField]
        Text detailText;

        [Space]
        [SerializeField]
        Text limitText;


        [Space]
        [SerializeField]
        Text bottomLabel;

        [Space]
        [SerializeField]
        ButtonAdapter gashaButton;
        [SerializeField]
        ButtonAdapter shopButton;

        Gasha.Button _button;

        public Gasha.Button button
        {
            get => _button;
            set
            {
                _button = value;
                if (_button == null) { return; }

                Debug.LogWarningFormat(this, "GashaShopControl: {0}, {1}, {2}/{3}", button.gasha, button, PlayerStatus.current.cardList.Count, PlayerStatus.current.cardMax);
                SetDetailText();
                SetCostItem();
                SetCostFlame();
                SetLimitText();

                // possession stays 0 for any cost type not handled below, so such a button counts
                // as enough only when its cost is 0.
                var possession = 0u;
                switch (button.cost_type)
                {
                    // Free cash point costs are checked against the total balance, while paid
                    // costs are checked against the paid balance only.
                    case Gasha.Button.CostType.FreeCashPoint:
                        possession = (uint)PlayerStatus.current.totalCashPoint;
                        break;
                    case Gasha.Button.CostType.PaidCashPoint:
                        possession = (uint)PlayerStatus.current.paidCashPoint;
                        break;
                    case Gasha.Button.CostType.GashaTicket:
                        var item = PlayerStatus.current.FindItem(button.cost_item.item_id);
                        possession = (uint)(item != null ? item.count : 0);
                        break;

                }

                // Example: a cost of 300 against a balance of 250 is not enough, so the remainder
                // shows the not-enough message in the error color and the shop button replaces the
                // draw button.
                var enough = button.cost_item.count <= possession;
                SetItemNumText(possession, enough);
                SetResultText(possession, enough);
                SetButton(enough);
            }
        }

        void SetDetailText()
        {
            if (button == null || button.cost_item == null || detailText == null) { return; }

            // The detail message gets the item name, the cost with thousands separators and
            // button_num; for example a count of 3000 is formatted as 3,000. Free cash point
            // buttons get an extra line appended.
            detailText.text = Message.MessageManager.Instance.GetMessage((uint)(Message.GashaID.Detail), button.cost_item.name, button.cost_item.count.ToString("#,0"), button.button_num.ToString());
            if ((Gasha.Button.CostType)button.cost_type == Gasha.Button.CostType.FreeCashPoint)
            {
                detailText.text += Message.MessageManager.Instance.GetMessage((uint)(Message.GashaID.Free));
            }
        }

        void SetCostItem()
        {
            if (button == null || button.cost_item == null || costItemIcon.IsNullOrEmpty() == true) { return; }

            for (uint i = 0; i < costItemIcon.Length; ++i)
            {
                // A null entry stops the loop, so icons after it keep their previous item.
                if (costItemIcon[i] == null) { return; }
                costItemIcon[i].item = button.cost_item;
            }
        }

        void SetCostFlame()
        {
            if (button == null) { return; }

            var paid = button.cost_type == Gasha.Button.CostType.PaidCashPoint;
            if (freeFlame != null)
            {
                freeFlame.SetActive(!paid);
            }
            if (cacheFlame != null)
            {
                cacheFlame.SetActive(paid);
            }
        }

        void SetLimitText()
        {
            if (button == null || limitText == null)
            {
                return;
            }

            string labelTxt = string.Empty;
            // Same label rules as the limit text in GashaResultControl.Start: a limit message,
            // then the remaining count on a new line when remain_times is 0 or more and flagged
            // visible.
            var limited = button != null && button.data.limit_type != (uint)DBaccessor.GashaLimitType.None;
            if (limited == true)
            {
                if (DBaccessor.DB.Instance.GashaLimitType.get_text_type(button.data.limit_type) == (uint)DBaccessor.GashaLimitTextType.Normal)
                {//通常ガシャ
                    labelTxt = Message.MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(button.data.limit_type), button.data.max_times);
                }
                else
                {//特別なメッセージのガシャ
                    labelTxt = Message.MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(button.data.limit_type));
                }
            }
            var isVisibleRemainTimes = button != null && button.data.remain_times >= 0 && button.data.is_visible_remain_times;
            if (isVisibleRemainTimes == true)
            {
                if (limited == true) labelTxt += '\n';
                labelTxt += Message.MessageManager.Instance.GetMessage(18494, button.data.remain_times);
            }
            limitText.text = labelTxt;
            limitText.gameObject.SetActive(limited || isVisibleRemainTimes);

        }

        /// <summary>
        /// Every count text shows the balance with thousands separators, colored by whether it
        /// covers the cost; a null entry ends the loop early.
        /// </summary>
        void SetItemNumText(uint possession, bool enough)
        {
            if (button == null || itemNumText.IsNullOrEmpty() == true) { return; }

            var col = enough ? resultsTextBaseColor : resultsTextErrorColor;
            var text = possession.ToString("#,0");
            for (uint i = 0; i < itemNumText.Length; ++i)
            {
                if (itemNumText[i] == null) { return; }
                itemNumText[i].text = text;
                itemNumText[i].color = col;
            }
        }
        void SetResultText(uint possession, bool enough)
        {
            if (button == null || resultsText.IsNullOrEmpty() == true) { return; }

            var col = enough ? resultsTextBaseColor : resultsTextErrorColor;
            // The remainder is worked out only when the balance is enough, so the unsigned
            // subtraction can't wrap; for example 1200 minus 300 shows 900.
            var text = enough ? (possession - button.cost_item.count).ToString("#,0") : Message.MessageManager.Instance.GetMessage((uint)(Message.GashaID.NotEnough));
            for (uint i = 0; i < resultsText.Length; ++i)
            {
                if (resultsText[i] == null) { return; }
                resultsText[i].text = text;
                resultsText[i].color = col;
            }
        }

        /// <summary>
        /// Exactly one of the draw and shop buttons is active. When the balance is short, the
        /// bottom label names the cost item.
        /// </summary>
        void SetButton(bool enoughs)
        {
            if (gashaButton != null)
            {
                gashaButton.gameObject.SetActive(enoughs);
            }
            if (shopButton != null)
            {
                shopButton.gameObject.SetActive(!enoughs);
            }
            if (bottomLabel)
            {
                bottomLabel.text = enoughs ? Message.MessageManager.Instance.GetMessage((uint)(Message.GashaID.ConfirmEnough)) : Message.MessageManager.Instance.GetMessage((uint)(Message.GashaID.ConfirmNotEnough), button.cost_item.name);
            }
        }
    }
}
