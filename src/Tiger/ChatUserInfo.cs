/*
 * Holds five string fields for a user, token and channel, each defaulting to an empty string.
 */
using Caltenex.WebNetwork;

namespace Tiger
{
	namespace OutGame
	{
        public class ChatUserInfo
        {
			public string user_id = string.Empty;
			public string token = string.Empty;
			public string name = string.Empty;
			public string channel_id = string.Empty;
			public string channel_name = string.Empty;
        }
    }
}
