// Stand-in for the game server's user/* actions.
using System;

namespace GameServer
{
	static class UserApi
	{
		[Route("user/create", Open = true)]
		static void Create(Call call)
		{
			string uuid = call.Get<string>("uuid");
			if (string.IsNullOrEmpty(uuid) || call.Server.Users.Find(uuid) != null) throw new Refused(1, 0, "uuid in use");
			User user = call.Server.Users.Create(uuid, call.Get<string>("user_name"));
			call.User = user;
			call.Put("replace", "token_key", user.token_key);
			call.Put("replace", "user_profile_id", user.user_profile_id);
			call.Put("replace", "uuid", user.uuid);
			call.Put("replace", "user_name", user.user_name);
		}

		[Route("user/prelogin", Open = true)]
		static void Prelogin(Call call)
		{
			User user = call.Server.Users.Find(call.Get<string>("uuid")) ?? throw new Refused(1, 1, "no such user");
			user.session_key = Guid.NewGuid().ToString("N");
			call.User = user;
			call.Put("replace", "session_key", user.session_key);
		}
	}
}
