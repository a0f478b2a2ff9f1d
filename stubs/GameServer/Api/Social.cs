// Stand-in for the game server's social/* actions: the account transfer id and password, the SNS links,
// and taking an account over on another device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class User
	{
		// The transfer id issued by social/idissue and the password social/iddecision sets for it.
		public string inheritance_id;
		public string inheritance_password;

		// SNS account id by service id (social/snscooperation).
		public Dictionary<long, string> sns_links = new Dictionary<long, string>();
	}

	static class SocialApi
	{
		const string IdLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		[Route("social/idissue")]
		static void Idissue(Call call)
		{
			User user = call.User;
			if (user.inheritance_id == null)
			{
				var random = new Random();
				do
				{
					user.inheritance_id = new string(Enumerable.Range(0, 10).Select(_ => IdLetters[random.Next(IdLetters.Length)]).ToArray());
				}
				while (call.Server.Users.All().Any(u => u != user && u.inheritance_id == user.inheritance_id));
			}
			call.Put("replace", "inheritance_id", user.inheritance_id);
			call.Put("replace", "password", user.inheritance_password);
		}

		[Route("social/iddecision")]
		static void Iddecision(Call call)
		{
			User user = call.User;
			string password = call.Get<string>("password");
			if (user.inheritance_id == null) throw new Refused(1, 0, "no transfer id issued");
			if (string.IsNullOrEmpty(password)) throw new Refused(1, 0, "no password");
			user.inheritance_password = password;
			call.Put("replace", "inheritance_id", user.inheritance_id);
			call.Put("replace", "password", user.inheritance_password);
		}

		[Route("social/snscooperation")]
		static void Snscooperation(Call call)
		{
			long service = call.Get<long>("service_id");
			string id = call.Get<string>("sns_user_id");
			if (string.IsNullOrEmpty(id)) throw new Refused(1, 0, "no sns id");
			User other = call.Server.Users.All().FirstOrDefault(u => u != call.User && u.sns_links.TryGetValue(service, out string s) && s == id);
			if (other != null)
			{
				if (!call.Get<bool>("is_forced_update")) throw new Refused(1, 0, "linked to another account");
				other.sns_links.Remove(service);
				call.Server.Users.Save(other);
			}
			call.User.sns_links[service] = id;
		}

		// The account an id and password (or an SNS id with an empty password) name. Result 1: no such
		// id; 2: the password does not match (the receiving screen shows the message of either).
		static User Owner(Call call)
		{
			string id = call.Get<string>("inheritance_id");
			string password = call.Get<string>("password");
			long service = call.Get<long>("service_id");
			if (string.IsNullOrEmpty(id)) throw new Refused(1, 0, "no id given");
			if (string.IsNullOrEmpty(password))
			{
				return call.Server.Users.All().FirstOrDefault(u => u.sns_links.TryGetValue(service, out string s) && s == id)
					?? throw new Refused(1, 0, "no account is linked to this id");
			}
			User user = call.Server.Users.All().FirstOrDefault(u => u.inheritance_id == id) ?? throw new Refused(1, 0, "no such transfer id");
			if (user.inheritance_password != password) throw new Refused(2, 0, "the password does not match");
			return user;
		}

		// The stand-in serves one platform, so no coins are lost in a transfer.
		[Route("social/confirm", Open = true)]
		static void Confirm(Call call)
		{
			Owner(call);
			call.Put("replace", "platform_id", 0);
			call.Put("replace", "compensation_coin_num", 0);
			call.Put("replace", "is_other_platform", false);
		}

		// The account moves to the new device's uuid with a new token; the old device's session ends and
		// the transfer id is used up.
		[Route("social/inheritanceid", Open = true)]
		static void Inheritanceid(Call call)
		{
			User user = Owner(call);
			string uuid = call.Get<string>("uuid");
			if (string.IsNullOrEmpty(uuid) || call.Server.Users.Find(uuid) != null) throw new Refused(1, 0, "uuid in use");
			call.Server.Users.Move(user, uuid);
			user.token_key = Guid.NewGuid().ToString("N");
			user.session_key = null;
			user.inheritance_id = null;
			user.inheritance_password = null;
			call.User = user;
			call.Put("respace", "user_profile_id", user.user_profile_id);
			call.Put("respace", "token_key", user.token_key);
		}
	}
}
