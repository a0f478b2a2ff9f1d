// Stand-in for the game server's user/* actions.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// The day (UTC) of the last login bonus and how far each bonus has gone.
		public string login_bonus_date;
		public Dictionary<uint, int> login_bonus_days = new Dictionary<uint, int>();

		// The first login of a day moves each bonus of Data/LoginBonus.txt on a day (after its last
		// day it starts again) and grants that day's content; later logins that day get none.
		public List<NwoLoginbonus> LoginBonuses()
		{
			var list = new List<NwoLoginbonus>();
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (login_bonus_date == today) return list;
			login_bonus_date = today;
			foreach (var bonus in MasterData.Rows("LoginBonus").GroupBy(r => uint.Parse(r["bonus_id"])))
			{
				var days = bonus.OrderBy(r => int.Parse(r["day"])).ToList();
				login_bonus_days.TryGetValue(bonus.Key, out int done);
				int day = done % days.Count + 1;
				login_bonus_days[bonus.Key] = day;
				var schedule = days.Select(r => new NwoContent { group = int.Parse(r["group"]), id = uint.Parse(r["id"]), num = int.Parse(r["num"]) }).ToList();
				Grant(schedule[day - 1], null);
				list.Add(new NwoLoginbonus
				{
					bonus_id = bonus.Key,
					title = days[0]["title"],
					bundle = days[0]["bundle"],
					image = days[0]["image"],
					priority = int.Parse(days[0]["priority"]),
					bonus_schedule = schedule,
					more_precious_date = days.Where(r => r["precious"] == "1").Select(r => int.Parse(r["day"])).ToList(),
					day = day,
				});
			}
			return list.OrderBy(b => b.priority).ToList();
		}
	}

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

		[Route("user/login")]
		static void Login(Call call)
		{
			User user = call.User;
			List<NwoLoginbonus> bonuses = user.LoginBonuses();
			Server server = call.Server;
			bool chat = server.ChatUrl.Length > 0;
			call.Put("replace", "user_name", user.user_name);
			call.Put("replace", "user_profile_id", user.user_profile_id);
			call.Put("replace", "level", user.level);
			call.Put("replace", "exp", user.LevelExp());
			call.Put("replace", "comment", user.comment);
			call.Put("replace", "max_card_available", user.max_card_available);
			call.Put("replace", "max_tank_available", user.max_tank_available);
			call.Put("replace", "user_birthday", user.user_birthday);
			call.Put("replace", "stamina", user.stamina);
			call.Put("replace", "last_update_at", user.last_update_at);
			call.Put("replace", "degree_id", user.degree_id);
			call.Put("replace", "friend_coin", user.friend_coin);
			call.Put("replace", "cash_point", user.cash_point);
			call.Put("replace", "configuration", user.configuration ?? Defaults());
			call.Put("replace", "chat_info", new NwoChatinfo
			{
				evdevan_url = server.ChatUrl,
				application_code = chat ? server.ChatApplication : "",
				application_key = chat ? server.ChatApplication : "",
			});
			call.Put("replace", "chat_user_info", new NwoChatuserinfo
			{
				user_id = chat ? user.user_profile_id.ToString() : "",
				token = chat ? user.session_key : "",
				name = user.user_name ?? "",
				channel_id = ClubApi.ChannelOf(user),
			});
			call.Put("replace", "service_maintenance", new List<uint>());
			call.Put("respace", "loginbonus_list", bonuses);
		}

		// The settings of a player who has sent none (Data/Configuration.txt).
		internal static NwoConfiguration Defaults()
		{
			var row = MasterData.Rows("Configuration").ToDictionary(r => r["name"], r => int.Parse(r["value"]));
			return new NwoConfiguration
			{
				bgm_volume = row["bgm_volume"],
				se_volume = row["se_volume"],
				voice_volume = row["voice_volume"],
				is_push_notification = row["is_push_notification"] != 0,
				is_battle_use_extra_on_auto = row["is_battle_use_extra_on_auto"] != 0,
				is_scenario_skip = row["is_scenario_skip"] != 0,
			};
		}

		[Route("user/information")]
		static void Information(Call call)
		{
			User user = call.User;
			call.Put("respace", "card_list", user.cards);
			call.Put("respace", "tank_list", user.tanks);
			call.Put("respace", "character_list", user.characters);
			call.Put("respace", "team_list", user.Teams());
			call.Put("respace", "degree_list", user.degrees);
			call.Put("respace", "album_list", user.albums);
			call.Put("respace", "costume_list", user.costumes);
			call.Put("replace", "item_list", user.items);
			call.Put("replace", "deck_list", user.decks);
			call.Put("replace", "fav_card_id", user.fav_card_id);
			call.Put("replace", "talk_info_list", user.talk_info);
		}

		[Route("user/registertime")]
		static void Registertime(Call call)
		{
			call.Put("replace", "server_time", User.Now);
		}

		// Stamina back to full on top of what is left, for tickets (CommonKeyValue 5002 of them) or
		// cash points (5003).
		[Route("user/recoverstamina")]
		static void Recoverstamina(Call call)
		{
			User user = call.User;
			if (call.Get<int>("consume_type") == (int)ApiUserRecoverstamina.ConsumeType.Ticket)
			{
				user.Spend(User.Item, DBaccessor.ITEMINFO.StaminaRecovery, MasterData.Key(DBaccessor.COMMONKEYVALUE.USER_STAMINA_RECOV_TICKET_COST), call);
			}
			else
			{
				user.Spend(User.CashPoint, 0, MasterData.Key(DBaccessor.COMMONKEYVALUE.USER_STAMINA_RECOV_CASH_POINT_COST), call);
			}
			user.SetStamina(user.StaminaNow() + user.StaminaMax());
			call.Put("replace", "stamina", user.stamina);
			call.Put("replace", "last_update_at", user.last_update_at);
		}
	}
}
