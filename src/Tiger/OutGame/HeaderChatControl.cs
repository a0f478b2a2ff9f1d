/*
 * Unity component that holds Inspector-set references to a header chat message's UI elements, plus
 * private message data and a flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class HeaderChatControl : MonoBehaviour {
		/// <summary>
		/// Shows the public fields below under a "Chat Message" heading in the Unity Inspector.
		/// </summary>
		[Header("Chat Message")]
		public GameObject chatMessage;
		public CompositeAnimatorGroup chatMessageAnimator;
		public ButtonAdapter chatMessageButtonAdaptor;
		public Text chatMessagePlayerName;
		public Text chatMessageText;
		public GameObject chatMessageJoinButton;

		private Tiger.EvdevanJackpot.ChatMessage chatMessageData;
		private bool isSkipWait;
	}
}
