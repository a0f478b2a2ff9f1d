/*
 * Chat requests: checking a text against the server's word filter, and sending a multi-player
 * invite whose reply carries a wait time.
 */
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiChatCheckword : ApiCore<ApiChatCheckword.Response>
	{
		public static class RESULT_CODE
		{
			public const int ERROR_NG_WORD = 1;
		}

		/// <summary>
		/// A filtered word comes back as ERROR_NG_WORD in Result. The Response is empty, so a
		/// passing check applies nothing.
		/// </summary>
		public int ResultCode
		{
			get { return Result; }
		}

		public class Response
		{
		}

		public ApiChatCheckword(string text)
		{
			Set("text", text);
		}
	}

	public class ApiChatMultiinvite : ApiCore<ApiChatMultiinvite.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public uint? wait_time;
		}

		public ApiChatMultiinvite(string message, string room_name)
		{
			Set("message", message);
			Set("room_name", room_name);
		}

		/// <summary>
		/// wait_time is nullable, so the struct overload of Put forwards it only when the reply
		/// sets it.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.wait_time, NetRefChat.ReplaceWaitTime);
			}
		}
	}
}
