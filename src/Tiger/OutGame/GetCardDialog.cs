/*
 * Dialog showing a received card: Show puts the card in the icon, fills the label from the message
 * table with the card's name, and opens the dialog. WaitOnClose lets a coroutine wait until it
 * closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class GetCardDialog : StageSelectDialogBase
    {
        [SerializeField]
        private CardIconControl _cardIcon;

        [SerializeField]
        private Text _label;

        public void Show(Card card)
        {
            _cardIcon.card = card;
            
            _label.text = Message.MessageManager.Instance.GetMessage(13056u, new object[] { card.CardName });
            
            _dialog.Show();
        }

        public IEnumerator WaitOnClose()
        {
            yield return _dialog.WaitOnClose();
        }
    }
}
