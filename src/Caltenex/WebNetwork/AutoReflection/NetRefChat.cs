/*
 * Copies chat login data, chat server settings, a chat wait time and two club result codes from
 * server responses into PlayerStatus.current. The two object Replace methods overwrite every field
 * they cover. A null argument resets those fields to empty strings, so no stale values remain.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefChat
	{
		public string evdevan_url = string.Empty;

		public string application_code = string.Empty;

		public string application_key = string.Empty;

		public static void ReplaceChatUserInfo(NwoChatuserinfo chat_user_info)
		{
			if (chat_user_info != null)
			{
				PlayerStatus.current.chatUserInfo.user_id = chat_user_info.user_id;
				PlayerStatus.current.chatUserInfo.token = chat_user_info.token;
				PlayerStatus.current.chatUserInfo.name = chat_user_info.name;
				PlayerStatus.current.chatUserInfo.channel_id = chat_user_info.channel_id;
				PlayerStatus.current.chatUserInfo.channel_name = chat_user_info.channel_name;
			}
			else
			{
				// All five fields are cleared together, so no part of an earlier token or channel
				// is kept next to new data.
				PlayerStatus.current.chatUserInfo.user_id = string.Empty;
				PlayerStatus.current.chatUserInfo.token = string.Empty;
				PlayerStatus.current.chatUserInfo.name = string.Empty;
				PlayerStatus.current.chatUserInfo.channel_id = string.Empty;
				PlayerStatus.current.chatUserInfo.channel_name = string.Empty;
			}
		}

		public static void ReplaceChatInfo(NwoChatinfo chat_info)
		{
			if (chat_info != null)
			{
				PlayerStatus.current.chatInfo.evdevan_url = chat_info.evdevan_url;
				PlayerStatus.current.chatInfo.application_code = chat_info.application_code;
				PlayerStatus.current.chatInfo.application_key = chat_info.application_key;
			}
			else
			{
				PlayerStatus.current.chatInfo.evdevan_url = string.Empty;
				PlayerStatus.current.chatInfo.application_code = string.Empty;
				PlayerStatus.current.chatInfo.application_key = string.Empty;
			}
		}

		public static void ReplaceWaitTime(uint wait_time)
		{
			PlayerStatus.current.chatInfo.wait_time = wait_time;
		}

		public static void ReplaceInviteResultCode(int invite_result_code)
		{
			// The invite and approve result codes are stored on PlayerStatus.current.club, not on
			// chatInfo.
			PlayerStatus.current.club.inviteResultCode = invite_result_code;
		}

		public static void ReplaceApproveResultCode(int approve_result_code)
		{
			PlayerStatus.current.club.approveResultCode = approve_result_code;
		}
	}
}
