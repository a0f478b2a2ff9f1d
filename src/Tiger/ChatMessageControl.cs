/*
 * Fills one chat row from a ChatMessage: stamp image by stamp id, player name and message text.
 * Each part is skipped when its target is unassigned or its value is empty or zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Tiger.EvdevanJackpot;
using DBaccessor;
using UniRx;


namespace Tiger {
    namespace OutGame {
        public class ChatMessageControl : MonoBehaviour {

            public Text playerName;
            public Image playerIcon;
            public Text messageText;
            public Image stampIcon;


            public void SetMessage(ChatMessage chatMessage, string optionString = "")
            {
                if (stampIcon != null && chatMessage.stampId != 0) {
                    uint res = DB.Instance.StampInfo.get_res(chatMessage.stampId);
                    // The stamp id maps through StampInfo to an image resource id before loading.
                    ImageCache.SubscribeToImage(stampIcon, res);
                }

                if (playerName != null && !string.IsNullOrEmpty(chatMessage.playerName)) {
                    playerName.text = chatMessage.playerName;
                }

                if (messageText != null && !string.IsNullOrEmpty(chatMessage.message)) {
                    // An empty message keeps the old text, so optionString is then not shown
                    // either.
                    messageText.text = chatMessage.message + optionString;
                }


            }

        }
    }
}
