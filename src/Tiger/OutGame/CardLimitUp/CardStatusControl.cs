/*
 * Shows one side of the before/after card comparison on the limit-up screen. The upgrade type
 * selects which message ids fill the title, label and level-cap text, and the card icon is always
 * updated.
 */
using Tiger.Common;
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardLimitUp
{
    using Message = global::Message.MessageManager;

    /// <summary>限界突破時のカードの説明</summary>
    public class CardStatusControl : MonoBehaviour
    {
        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _limitType;

        [SerializeField]
        private Text _limitValue;

        [SerializeField]
        private CardIconControl _cardIcon;

        public void SetData(Card card, CardLimitUpControl.Type type, bool before)
        {
            _cardIcon.card = card;
            switch (type)
            {
                case CardLimitUpControl.Type.LimitUp:
                default:
                    // Limit-up shows the card's own limit level in the title, so the before and
                    // after panels differ through the card passed in.
                    _title.text = Message.Instance.GetMessage(10040, card.limit_level);
                    _limitType.text = Message.Instance.GetMessage(10041);
                    _limitValue.text = Message.Instance.GetMessage(10042, card.LevelMax);
                    break;
                case CardLimitUpControl.Type.RarityUp:
                    // For rarity-up the title depends only on the before flag, while the level cap
                    // still comes from the card.
                    uint messageID = before ? 10045u : 10046u;
                    _title.text = Message.Instance.GetMessage(messageID);

                    _limitType.text = Message.Instance.GetMessage(10047);
                    _limitValue.text = Message.Instance.GetMessage(10048, card.LevelMax);
                    break;
            }
        }
    }
}
