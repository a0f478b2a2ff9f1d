/*
 * Fills a stamina-recovery panel that shows the item spent, its count before and after, and
 * stamina before and after. Callers push values in through write-only properties and two set
 * methods, and nothing is read back. Every setter checks its Inspector reference first, so a
 * prefab can leave out any of these parts. Image slots are filled through
 * ImageCache.SubscribeToImage from a resource id rather than from a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;
using Message;
using Tiger.Photon;

namespace Tiger.OutGame
{
    public class StaminaRecoveryControl : MonoBehaviour
    {
        public enum RecoveryMode
        {
            Ticket,
            Money,
            Shop,
        }

        #region タイトルラベル
        [Header("Label")]
        [SerializeField]
        private Text topLabel;
        [SerializeField]
        private Text bottomLabel;
        #endregion

        #region 消費アイテム
        [Header("Used Item")]
        [SerializeField]
        private ItemIconControl itemIcon;
        [SerializeField]
        private Image usedItemMiniIcon;
        [SerializeField]
        private Text usedItemName;
        [SerializeField]
        private Text beforeItemNumber;
        [SerializeField]
        private Text afterItemNumber;
        #endregion

        #region スタミナ数値
        [Header("Stamina")]
        [SerializeField]
        private Image staminaMiniIcon;
        [SerializeField]
        private Text staminaName;
        [SerializeField]
        private Text beforeStaminaNumber;
        [SerializeField]
        private Text afterStaminaNumber;
        #endregion

        #region プロパティ
        public string TopLabel
        {
            set
            {
                if (topLabel != null)
                {
                    topLabel.text = value;
                }
            }
        }

        public string BottomLabel
        {
            set
            {
                if (bottomLabel != null)
                {
                    bottomLabel.text = value;
                }
            }
        }

        public string UsedItemName
        {
            set
            {
                if (usedItemName != null)
                {
                    usedItemName.text = value;
                }
            }
        }

        /// <summary>
        /// Both the large item icon and the mini icon come from the same Item. When
        /// usedItemMiniIcon is assigned, value must not be null, because value.mini_icon is read.
        /// </summary>
        public Item UsedItem
        {
            set
            {
                if (itemIcon != null)
                {
                    itemIcon.item = value;
                }

                if (usedItemMiniIcon != null)
                {
                    ImageCache.SubscribeToImage(usedItemMiniIcon, value.mini_icon);
                }
            }
        }

        /// <summary>
        /// The value is a resource uid that goes straight to the image cache, not a sprite.
        /// </summary>
        public uint StaminaMiniIconResUid
        {
            set
            {
                if (staminaMiniIcon != null)
                {
                    ImageCache.SubscribeToImage(staminaMiniIcon, value);
                }
            }
        }

        public string StaminaName
        {
            set
            {
                if (staminaName != null)
                {
                    staminaName.text = value;
                }
            }
        }

        public string BeforeItemNum
        {
            set
            {
                if (beforeItemNumber != null)
                {
                    beforeItemNumber.text = value;
                }
            }
        }

        public string AfterItemNum
        {
            set
            {
                if (afterItemNumber != null)
                {
                    afterItemNumber.text = value;
                }
            }
        }
        #endregion

        #region セットメソッド
        /// <summary>
        /// The before and after texts are formatted with different message ids (12864 and 12965),
        /// each given the stamina value and the maximum. StaminaTimer.ToNumber uses the same id
        /// 12864.
        /// </summary>
        public void SetBeforeStaminaNumber(int before, int max)
        {
            if (beforeStaminaNumber != null)
            {
                beforeStaminaNumber.text = MessageManager.Instance.GetMessage(12864, before, max);
            }
        }
        public void SetAfterStaminaNumber(int after, int max)
        {
            if (afterStaminaNumber != null)
            {
                afterStaminaNumber.text = MessageManager.Instance.GetMessage(12965, after, max);
            }
        }

        #endregion
    }
}
