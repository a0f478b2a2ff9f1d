/*
 * Fills one row of the gift history list from a Present. SetData, the IDataHandler entry point,
 * goes through the present setter. The setter writes the name, the description and the formatted
 * open time into the text fields, then subscribes the icon image when the content has one.
 */
namespace Tiger.OutGame
{
    using DBaccessor;
    using Message;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 贈呈品履歴リストの要素
    /// </summary>
    public class HistoryItemControl : MonoBehaviour, IDataHandler<Present>
    {
        public ItemIconControl itemIcon;
        
        public Text nameText;
        
        public Text descriptionText;
        
        public Text dateText;

        private Present _present;

        /// <summary>
        /// 贈呈品の紐付け
        /// </summary>
        public Present present
        {
            set
            {
                _present = value;
                // A null present only replaces the stored reference, so the texts and icon keep
                // what the previous present showed.
                if(_present == null)
                {
                    return;
                }
                nameText.text = _present.DisplayName;
                descriptionText.text = _present.DescriptionText;
                // Message 13092 receives the open time already formatted by
                // Present.ToDateTimeString.
                dateText.text = MessageManager.Instance.GetMessage(13092u, Present.ToDateTimeString(_present.open_time));
                uint iconResId = _present.Content.IconResId;
                // アイコンの設定のできる贈呈品はしっかり設定する
                if(iconResId != 0)
                {
                    // With an icon id of 0 no subscription is made, so the icon keeps its previous
                    // image.
                    ImageCache.SubscribeToImage(itemIcon.itemIcon, iconResId, false);
                }
            } 
        }

        /// <summary>
        /// リスト要素の情報のセット
        /// </summary>
        public void SetData(Present present)
        {
            this.present = present;
        }
    }
}
