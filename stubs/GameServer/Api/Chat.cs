// Stand-in for the game server's chat/* actions: the word check before a talk is sent, and the
// multiplayer room invitation it posts into the inviter's club channel of the chat service.
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class ChatApi
	{
		// Words refused in a talk, from the server's own list Data/NgWord.txt (column word).
		static bool Refuses(string text)
		{
			return MasterData.Rows("NgWord").Any(r => text.Contains(r["word"]));
		}

		[Route("chat/checkword")]
		static void Checkword(Call call)
		{
			string text = call.Get<string>("text") ?? "";
			if (Refuses(text)) throw new Refused(ApiChatCheckword.RESULT_CODE.ERROR_NG_WORD);
		}

		// Without a club there is no one to invite (result 1).
		[Route("chat/multiinvite")]
		static void Multiinvite(Call call)
		{
			User user = call.User;
			string room = call.Get<string>("room_name") ?? "";
			uint stage = RpcApi.StageOf(call, room);
			if (user.club_id == 0 || stage == 0) throw new Refused(1, 0, "no club or room");
			var invite = new Tiger.EvdevanJackpot.ChatMessage { channelName = ClubApi.ChannelOf(user), playerId = user.user_profile_id,
				playerName = user.user_name ?? "", message = call.Get<string>("message") ?? "", roomName = room, stageId = stage };
			Jackpot.Messaging.MessagingServer.Post(call.Server.ChatUrl, call.Server.ChatApplication, invite.channelName,
				user.user_profile_id.ToString(), UnityEngine.JsonUtility.ToJson(invite));
		}
	}
}
