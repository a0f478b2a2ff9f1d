/*
 * Fills one chat row from a ChatMessage: the timestamp, stamp or face image, the sender name, the
 * text and the join hint. Each UI field is checked for null, so one component serves both the
 * speak and stamp templates.
 */
using Tiger.EvdevanJackpot;
using UnityEngine;
using UnityEngine.UI;
using Message;

namespace Tiger.OutGame
{
	public class GuildChatMessageControl : MonoBehaviour
	{
	    public Image charaFace;
	    public Image stampIcon;
		public Text timeText;
	    public Text playerName;
		public Text messageText;
		public ButtonAdapter button;
		public ButtonAdapter joinButton;
		public Text joinText;
	    public Card card;

		public void SetMessage(ChatMessage chatMessage, string optionString = "")
		{
			// 本日チャット取得した場合、時/分のみの表示、前日以前のチャット取得した場合、年月日/時/分の表示になる
			if (System.DateTime.Now.ToString("yyyy/M/d") == chatMessage.dateTime.ToString("yyyy/M/d"))
			{
				timeText.text = chatMessage.dateTime.ToString(Message.MessageManager.Instance.GetMessage( 13008 ));
			}
			else
			{
				timeText.text = chatMessage.dateTime.ToString("yyyy/M/d H:m");
			}

	        // A stampId or cardId of 0 means none, and the image is then left as it is.
	        if (stampIcon != null && chatMessage.stampId != 0)
	        {
		        var resourceId = DBaccessor.DB.Instance.StampInfo.get_res(chatMessage.stampId);
		        ImageCache.SubscribeToImage(stampIcon, resourceId);
			}

	        if (charaFace != null && chatMessage.cardId != 0)
	        {
		        ImageCache.SubscribeToImage(charaFace, DBaccessor.DB.Instance.CardInfo.get_BustshotGraphicId(chatMessage.cardId));
	        }	        
	        if (playerName != null && string.IsNullOrEmpty(chatMessage.playerName) == false)
		    {
		       // The sender's own name goes through message 13009 and other players' names through
		       // 13010.
		       if( PlayerStatus.current.playerIdValue == chatMessage.playerId )
				    playerName.text = MessageManager.Instance.GetMessage( 13009, chatMessage.playerName );
				else
					playerName.text = MessageManager.Instance.GetMessage( 13010, chatMessage.playerName );
		    }

		    if (messageText != null && string.IsNullOrEmpty(chatMessage.message) == false)
		    {
			    messageText.text = chatMessage.message + optionString;
		    }

		    if (joinText != null)
		    {
			    // This is the same condition GuildChatControl uses before adding the join
			    // listener, so the hint appears only on recruiting messages from other players.
			    if (chatMessage.stageId != 0 && chatMessage.playerId != PlayerStatus.current.playerIdValue)
			    {
				    joinText.gameObject.SetActive(true);
				    joinText.text = MessageManager.Instance.GetMessage(13011, chatMessage.stageId);
			    }
			    else
			    {
				    joinText.gameObject.SetActive(false);
			    }
		    }
	    }
	}
}
