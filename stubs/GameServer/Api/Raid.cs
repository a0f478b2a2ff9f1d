// Stand-in for the game server's raid/* actions: the raids a user found (kept in the finder's record),
// the raid BP each sortie spends, and the damage each player deals until the boss falls.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// The raids this user found; the helpers' damage is kept in each raid's join list.
		public List<NwoRaidInformation> raids = new List<NwoRaidInformation>();
		public Dictionary<long, List<NwoRaidJoinuser>> raid_join_users = new Dictionary<long, List<NwoRaidJoinuser>>();
		public uint raid_lp = uint.MaxValue;
		// The raid a sortie was started for, finished by raid/finish.
		public long raid_sortie;
	}

	public static class RaidApi
	{
		// CommonKeyValue: raid states and the support request types (RaidDetailControl)
		const uint StateDefeated = 34014, StateEscaped = 34015, StateOver = 34106;
		const uint SupportFollower = 34016, SupportClub = 34017, SupportGeneral = 34018;
		const uint LpMax = 5;

		static int Key(uint id)
		{
			var row = MasterData.Rows("CommonKeyValue").FirstOrDefault(r => r["uid"] == id.ToString());
			return row == null ? 0 : int.Parse(row["value_int"]);
		}

		// The boss of Data/RaidBoss.txt (raidboss_base_id, battle_rival_param_id, use_lp, hours, rounds: a sortie's round limit).
		static Dictionary<string, string> Boss(uint id)
		{
			return MasterData.Rows("RaidBoss").FirstOrDefault(r => r["raidboss_base_id"] == id.ToString()) ?? throw new Refused(1, 0, "no such boss");
		}

		// A raid found by user (on a go-out): the boss at a level, its HP its rival's (BattleRivalParam hp),
		// the full HP its battle shows.
		public static NwoRaidDiscovery Discover(User user, uint raidBossBaseId, uint level)
		{
			var boss = Boss(raidBossBaseId);
			var raid = new NwoRaidInformation {
				raid_id = user.user_profile_id * 1000 + user.NextId(), owner_user_name = user.user_name ?? "", level = level,
				expiration_time = (uint)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 * long.Parse(boss["hours"])),
				current_hp = (uint)MasterData.Number("BattleRivalParam", uint.Parse(boss["battle_rival_param_id"]), "hp"), raidboss_base_id = raidBossBaseId,
				battle_rival_param_id = uint.Parse(boss["battle_rival_param_id"]), use_lp = int.Parse(boss["use_lp"]),
				defeat_reward = new List<NwoContent>(), ranking_reward_list = new List<NwoRaidRankingReward>() };
			user.raids.Add(raid);
			user.raid_join_users[raid.raid_id] = new List<NwoRaidJoinuser>();
			return new NwoRaidDiscovery { raid_id = raid.raid_id, raidboss_base_id = raidBossBaseId, level = level, discovery_rewards = new List<NwoContent>() };
		}

		static uint Lp(User user)
		{
			if (user.raid_lp > LpMax) user.raid_lp = LpMax;
			return user.raid_lp;
		}

		// The raids a user sees: the own ones and those a helper was asked to by the owner.
		static IEnumerable<(User owner, NwoRaidInformation raid)> Visible(Call call)
		{
			foreach (User owner in call.Server.Users.All())
			{
				foreach (NwoRaidInformation raid in owner.raids)
				{
					bool asked = raid.support_request_general
						|| raid.support_request_club && owner.club_id != 0 && owner.club_id == call.User.club_id;
					if (owner == call.User || asked) yield return (owner, raid);
				}
			}
		}

		static (User owner, NwoRaidInformation raid) Find(Call call)
		{
			long id = call.Get<long>("raid_id");
			var found = Visible(call).FirstOrDefault(x => x.raid.raid_id == id);
			if (found.raid == null) throw new Refused(1, 0, "no such raid");
			return found;
		}

		static NwoRaidInformation ForUser(Call call, User owner, NwoRaidInformation raid)
		{
			var joined = owner.raid_join_users[raid.raid_id];
			var mine = joined.FirstOrDefault(j => j.profile_id == call.User.user_profile_id);
			raid.current_join_num = (uint)joined.Count;
			raid.is_owner = owner == call.User;
			raid.current_lp = Lp(call.User);
			raid.total_damage = mine?.total_damage ?? 0;
			raid.current_rank = mine?.ranking ?? 0;
			return raid;
		}

		static void PutRaid(Call call, User owner, NwoRaidInformation raid)
		{
			call.Put("replace", "raid_information", ForUser(call, owner, raid));
			call.Put("replace", "join_user_list", owner.raid_join_users[raid.raid_id]);
		}

		// home/information's raid_status: a boss the user can fight, found or asked to help with, else
		// none. A raid reward waiting for the user (34021) is never sent: no reward is kept here.
		internal static int HomeStatus(Call call)
		{
			bool alive = Visible(call).Any(x => Open(x.raid) && x.raid.current_hp > 0 && x.raid.expiration_time > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			return Key(alive ? 34020u : 34019u);
		}

		[Route("raid/list")]
		static void List(Call call)
		{
			call.Put("replace", "raid_list", Visible(call).Select(x => (NwoRaid)Listed(ForUser(call, x.owner, x.raid))).ToList());
			call.Put("replace", "current_lp", Lp(call.User));
		}

		static NwoRaid Listed(NwoRaidInformation r)
		{
			return new NwoRaid { raid_id = r.raid_id, owner_user_name = r.owner_user_name, level = r.level, expiration_time = r.expiration_time,
				current_join_num = r.current_join_num, current_hp = r.current_hp, state = r.state, is_owner = r.is_owner,
				raidboss_base_id = r.raidboss_base_id, battle_rival_param_id = r.battle_rival_param_id };
		}

		[Route("raid/information")]
		static void Information(Call call)
		{
			var (owner, raid) = Find(call);
			PutRaid(call, owner, raid);
		}

		[Route("raid/supportrequest")]
		static void Supportrequest(Call call)
		{
			var (owner, raid) = Find(call);
			if (owner != call.User) throw new Refused(1, 0, "not the owner");
			int type = call.Get<int>("type");
			if (type == Key(SupportFollower)) raid.support_request_follower = true;
			else if (type == Key(SupportClub)) raid.support_request_club = true;
			else if (type == Key(SupportGeneral)) raid.support_request_general = true;
			else throw new Refused(1, 0, "no such request");
			PutRaid(call, owner, raid);
		}

		// Full recovery fills the BP; else one point. The items it costs are the item stock's.
		[Route("raid/recover")]
		static void Recover(Call call)
		{
			var (owner, raid) = Find(call);
			call.User.raid_lp = call.Get<bool>("all_recover") ? LpMax : Math.Min(LpMax, Lp(call.User) + 1);
			PutRaid(call, owner, raid);
		}

		static bool Open(NwoRaidInformation raid)
		{
			return raid.state != Key(StateDefeated) && raid.state != Key(StateEscaped) && raid.state != Key(StateOver);
		}

		[Route("raid/start")]
		static void Start(Call call)
		{
			var (owner, raid) = Find(call);
			if (!Open(raid)) throw new Refused(1, 0, "raid over");
			if (Lp(call.User) < raid.use_lp) throw new Refused(1, 0, "not enough BP");
			call.User.raid_lp -= (uint)raid.use_lp;
			call.User.raid_sortie = raid.raid_id;
			call.User.playing_deck = call.Get<int>("deck_id");
			call.Put("replace", "raid_start", new NwoRaidStart { battle_rival_param_id = raid.battle_rival_param_id, level = raid.level, current_hp = raid.current_hp,
				round_count = uint.Parse(Boss(raid.raidboss_base_id)["rounds"]) });
		}

		// ApiRaidFinish.RESULT_CODE: 0 recorded; 1 (unknown) when the raid is over or was not started.
		[Route("raid/finish")]
		static void Finish(Call call)
		{
			var (owner, raid) = Find(call);
			if (call.User.raid_sortie != raid.raid_id || !Open(raid)) throw new Refused((int)ApiRaidFinish.RESULT_CODE.ERROR_UNKNOWN, 0, "no sortie");
			call.User.raid_sortie = 0;
			uint damage = (uint)Math.Max(0, call.Get<int>("damage"));
			var joined = owner.raid_join_users[raid.raid_id];
			var mine = joined.FirstOrDefault(j => j.profile_id == call.User.user_profile_id);
			if (mine == null)
			{
				mine = new NwoRaidJoinuser { profile_id = call.User.user_profile_id, player_name = call.User.user_name ?? "" };
				joined.Add(mine);
			}
			// The fighter's leader card: the first card of the first team of the deck the sortie played.
			NwoCard leader = RpcApi.TeamOf(call.User, call.User.playing_deck, 1).team_card_list[0];
			mine.leader_card_uid = leader.card_id;
			mine.leader_card_level = leader.level;
			mine.leader_card_luck_level = leader.luck_level;
			mine.join_count++;
			mine.total_damage += damage;
			raid.current_hp -= Math.Min(raid.current_hp, damage);
			if (raid.current_hp == 0) raid.state = (uint)Key(StateDefeated);
			uint rank = 1;
			foreach (var j in joined.OrderByDescending(j => j.total_damage)) j.ranking = rank++;
			if (owner != call.User) call.Server.Users.Save(owner);
		}
	}
}
