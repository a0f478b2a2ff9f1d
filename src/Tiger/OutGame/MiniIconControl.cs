/*
 * A small item icon whose item setter immediately redraws the image and the count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class MiniIconControl : MonoBehaviour
    {
        public Image iconImage;

        public Text numberText;

        private Item _item;

        public Item item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;

                if (_item != null)
                {
                    // The count is formatted as a plain integer; for example, a count of 5 shows
                    // "5".
                    ImageCache.SubscribeToImage(iconImage, _item.mini_icon, false);
                    numberText.text = string.Format("{0}", _item.count);
                }
                else
                {
                    // A null item hides the image and clears the count text.
                    iconImage.enabled = false;
                    numberText.text = null;
                }
            }
        }
    }
}
