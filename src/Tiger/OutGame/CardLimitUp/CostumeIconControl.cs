/*
 * Shows a card's hair or body costume icon with a caption that joins the character name and the
 * costume name. SetData picks one path by the isBody flag, and both paths look up the icon
 * resource and name from their own database table by the card's costume type. Either UI element
 * may be left unassigned and is then skipped.
 */
using Tiger.Common;
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardLimitUp
{
    using Message = global::Message.MessageManager;

    /// <summary>衣装画像表示</summary>
    public class CostumeIconControl : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Text _name;

        /// <summary>カード情報</summary>
        private Card _card;

        public void SetData(Card data, bool isBody)
        {
            // The card is stored before the chosen setter runs, but the setters only use the
            // argument they receive.
            _card = data;
            if (isBody)
            {
                SetBody(_card);
            }
            else
            {
                SetHair(_card);
            }
        }

        /// <summary>衣装アイコンセット:BODY</summary>
        /// <param name="card"></param>
        private void SetBody(Card card)
        {
            uint costumeBodyType = card.CostumeBodyType;
            if (_image)
            {
                ImageCache.SubscribeToImage(_image, DB.Instance.CostumeBody.get_iconResource(costumeBodyType));
            }
            if (_name)
            {
                string costumeName = Message.Instance.GetMessage(DB.Instance.CostumeBody.get_name(costumeBodyType));
                // Message 13077 gets the character name first and the costume name second, and the
                // hair path uses the same order.
                _name.text = Message.Instance.GetMessage(13077, card.CharacterName, costumeName);
            }
        }

        /// <summary>衣装アイコンセット:HAIR</summary>
        /// <param name="card"></param>
        private void SetHair(Card card)
        {
            uint costumeHairType = card.CostumeHairType;
            if (_image)
            {
                ImageCache.SubscribeToImage(_image, DB.Instance.CostumeHair.get_iconResource(costumeHairType));
            }
            if (_name)
            {
                string costumeName = Message.Instance.GetMessage(DB.Instance.CostumeHair.get_name(costumeHairType));
                _name.text = Message.Instance.GetMessage(13077, card.CharacterName, costumeName);
            }
        }
    }
}
