/*
 * Shows a card's full picture with frame, school icon, rarity stars, luck and limit marks. A null
 * card hides the object; for a non-zero card_id, the images are loaded and SetGraphic picks the
 * picture and whether it gets the holographic look. The static prevEvolution flag is shared by
 * every instance. It switches the picture, star count and holographic check to the previous form
 * when that form has a graphic, and its setter redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;

using DBDefsType = DBaccessor.MESSAGEGROUP.Defs;

namespace Tiger.OutGame
{
    public class CardImageControl : MonoBehaviour
    {
        private const int HolographicRare = 5;

        public Image cardImage;
        public Image cardFrontImage;
        public Image frameImage;
        public Image skillIcon;
        public Image schoolIcon;
        public CompositeAnimator[] limitIcon;
        public SnakeText luckNumber;
        private Card _card;

        public Card card
        {
            get { return _card; }
            set
            {
                _card = value;
                gameObject.SetActive(_card != null);
                // A card with card_id 0 keeps the object active but leaves the previous images and
                // marks in place.
                if (_card != null && _card.card_id != 0)
                {
                    SetRarity(_card);
                    ImageCache.SubscribeToImage(cardImage, cardGraphicId);
                    ImageCache.SubscribeToImage(schoolIcon, _card.SchoolIcon);
                    ImageCache.SubscribeToImage(frameImage, _card.CardImageFrame);
                    luck = _card.luck;
                    limitBreak = _card.displayLimitLevel;
                    SetGraphic();
                }
            }
        }
        public RarityIcon[] starIcon;

        void SetRarity(Card card)
        {
            // In previous-form view only the base stars count: Rarity 6 with RarityPlus 2 shows 4
            // stars, and the second flag marks stars 4 and above.
            int rarity = PrevEvolution ? _card.Rarity - _card.RarityPlus : _card.Rarity;

            for (var i = 0; i < starIcon.Length; ++i)
                starIcon[i].SetActiveAndType(i < rarity, i >= _card.Rarity - _card.RarityPlus);
        }

        public int luck
        {
            set
            {
                if (value > 0)
                {
                    luckNumber.head = string.Empty;
                    luckNumber.tail = value.ToString();
                }
                else
                {
                    luckNumber.head = string.Empty;
                    luckNumber.tail = string.Empty;
                }
            }
        }

        public int limitBreak
        {
            set
            {
                // Negative values leave the limit marks unchanged.
                if (value < 0)
                {
                    return;
                }

                for (int i = 0; i < limitIcon.Length; ++i)
                    limitIcon[i].gameObject.SetActive(i < value);
            }
        }

        public Kira holographicKira;
        public Material holographicMaterial;

        static bool prevEvolution = false;
        public bool PrevEvolution
        {
            // True only when the shared flag is set and the previous card's graphic id is not 0.
            // With no card, the flag alone decides.
            get { return prevEvolution && (_card == null ? true : DBaccessor.DB.Instance.CardInfo.CardGraphicId(_card.prevCardID) != 0); }
            set { prevEvolution = value; SetGraphic(); }
        }

        void SetGraphic()
        {
            // Holographic is decided from the displayed rarity. Rarity 6 with RarityPlus 2 is
            // holographic normally, but in previous-form view 4 is below 5, so it is not.
            bool holographic = (PrevEvolution ? _card.Rarity - _card.RarityPlus : _card.Rarity) >= HolographicRare;

            ImageCache.SubscribeToImage(cardImage, cardGraphicId);

            SetRarity(_card);
            
            cardImage.material = holographic ? holographicMaterial : null;    //ホログラフィック
            cardFrontImage.gameObject.SetActive(holographic);
            if(holographic)
                ImageCache.SubscribeToImage(cardFrontImage, DBaccessor.DB.Instance.CardInfo.CardFrontImage(_card.card_id));
            holographicKira.enabled = holographic;
        }

        private uint cardGraphicId
        {
            get { return PrevEvolution ? DBaccessor.DB.Instance.CardInfo.CardGraphicId(_card.prevCardID) : _card.info.CardGraphicId; }
        }
    }
}
