// Stand-in for the game server's chat/* actions: the word check before a talk is sent.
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
	}
}
