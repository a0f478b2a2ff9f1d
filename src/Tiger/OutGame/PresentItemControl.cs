/*
 * Shows one Present as a row. Assigning present, or calling SetData, fills the name, description,
 * drop-date, expiry and remaining-time texts and requests the content icon from ImageCache.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    /// <summary>
    /// プレゼント1件を表示するコンポーネント
    /// </summary>
    public class PresentItemControl : MonoBehaviour, IDataHandler<Present>
    {
        public ItemIconControl itemIcon;
        public Button openButton;
        public Text nameText;
        public Text descriptionText;
        public Text dropText;
        public Text limitText;
        public Text remainText;

        Present _present;

        void OnOpen()
        {
            Debug.Log("OnOpen");
            gameObject.SetActive(false);
        }

        public Present present
        {
            get
            {
                return _present;
            }

            set
            {
                _present = value;
                // A null present leaves the texts and icon from the previous present unchanged.
                if (_present != null)
                {
                    nameText.text = _present.DisplayName;
                    descriptionText.text = _present.DescriptionText;

                    dropText.text = Message.MessageManager.Instance.GetMessage(12934, Present.ToDateString(_present.drop_time));

                    // When no expiry is set, the limit text still shows ToDateTimeString's
                    // empty-date message.
                    limitText.text = Message.MessageManager.Instance.GetMessage(12935, Present.ToDateTimeString(_present.expire_time));

                    // The remaining-time line is blanked when there is no expiry, rather than
                    // showing the empty-date message.
                    remainText.text = _present.IsEmptyExpire ? string.Empty :
                        Message.MessageManager.Instance.GetMessage(12936, Present.AfterTimeNow(_present.expire_time));

                    uint iconId = _present.Content.IconResId;

                    // An icon id of 0 skips loading, so the icon image is not changed here.
                    if (iconId != 0)
                    {
                        ImageCache.SubscribeToImage(itemIcon.itemIcon, iconId, false);
                    }
                }
            }
        }

        public void SetData(Present present)
        {
            this.present = present;
        }
    }
}
