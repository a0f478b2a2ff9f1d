// Stand-in for the game server's stage/* actions: a stage's battle is laid out from the master tables
// at stage/start and kept on the user until stage/finish settles it.
using System;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using DBaccessor;

namespace GameServer
{
	public partial class User
	{
		// The stage being played (0: none), its rivals' drops by rival uid, and each stage's record.
		public uint playing_stage;
		public uint playing_chapter;
		public int playing_deck;
		// The team of the deck a room's battle plays (0: a solo stage's whole deck).
		public int playing_team;
		public Dictionary<int, List<NwoContent>> playing_drops = new Dictionary<int, List<NwoContent>>();
		public Dictionary<uint, NwoStage> stages = new Dictionary<uint, NwoStage>();
	}

	static class StageApi
	{
		static readonly Random random = new Random();

		internal static Dictionary<string, string> Row(string table, uint uid)
		{
			return MasterData.Rows(table).FirstOrDefault(r => r["uid"] == uid.ToString());
		}

		internal static uint[] Cells(Dictionary<string, string> row, string column)
		{
			return row[column].Split(',').Where(v => v.Trim().Length > 0).Select(v => uint.Parse(v)).ToArray();
		}

		// The user's record of a stage, or a new one that is not kept: reading a stage does not open it.
		internal static NwoStage State(User user, uint stageId)
		{
			if (!user.stages.TryGetValue(stageId, out NwoStage stage))
			{
				// StageInfo.count limits the plays; 0 there is unlimited, which the game reads as a negative count.
				int count = int.Parse(Row("StageInfo", stageId)?["count"] ?? "0");
				stage = new NwoStage { stage_id = stageId, is_new = true, remain_times = count > 0 ? count : -1 };
			}
			return stage;
		}

		// The record a play of the stage writes to, kept on the user.
		internal static NwoStage Record(User user, uint stageId)
		{
			return user.stages[stageId] = State(user, stageId);
		}

		// The stage's stamina is taken; its waves follow from its first one along nextTo.
		[Route("stage/start")]
		static void Start(Call call)
		{
			uint stageId = call.Get<uint>("stage_id");
			Pay(call, Row("StageInfo", stageId) ?? throw new Refused(1, 0, "no such stage"));
			Begin(call, stageId);
			call.User.playing_chapter = call.Get<uint>("chapter_id");
			call.User.playing_deck = call.Get<int>("deck_id");
			call.User.playing_team = 0;
		}

		// A play's stamina (StageInfo costStamina); refused when short.
		internal static void Pay(Call call, Dictionary<string, string> stage)
		{
			User user = call.User;
			int stamina = user.StaminaNow();
			int cost = int.Parse(stage["costStamina"]);
			if (stamina < cost) throw new Refused(User.Short, 0, "not enough stamina");
			user.SetStamina(stamina - cost);
			call.Put("replace", "stamina", user.stamina);
			call.Put("replace", "last_update_at", user.last_update_at);
		}

		internal static void Begin(Call call, uint stageId)
		{
			var (waves, rivals, drops) = Layout(call.User, stageId, true);
			call.User.playing_stage = stageId;
			call.Put("replace", "stage_wave_list", waves);
			call.Put("replace", "stage_rival_list", rivals);
			call.Put("replace", "stage_drop_list", drops);
			call.Put("replace", "continue_cost", MasterData.Key(COMMONKEYVALUE.STAGE_CONTINUE_COST));
		}

		// The battle of a stage: its waves, each rival with the drops rolled from its table (none where
		// drops is false), which the user keeps for the finish.
		internal static (List<NwoStagewave>, List<NwoStagerival>, List<NwoStagedrop>) Layout(User user, uint stageId, bool drops)
		{
			var waves = new List<NwoStagewave>();
			var rivals = new List<NwoStagerival>();
			var dropList = new List<NwoStagedrop>();
			user.playing_drops.Clear();
			foreach (var (waveId, next, tanks) in Waves(stageId))
			{
				var rivalUids = new List<int>();
				foreach (uint tank in tanks)
				{
					if (tank == 0)
					{
						rivalUids.Add(0);
						continue;
					}
					int uid = rivals.Count + 1;
					var rival = new NwoStagerival { uid = uid, table_id = (int)tank, drop = new int[0] };
					var contents = new List<NwoContent>();
					foreach (var (type, content) in drops ? RivalDrops(tank) : new (int, NwoContent)[0])
					{
						dropList.Add(new NwoStagedrop { uid = dropList.Count + 1, reality = type });
						rival.drop = rival.drop.Append(dropList.Count).ToArray();
						contents.Add(content);
					}
					user.playing_drops[uid] = contents;
					rivals.Add(rival);
					rivalUids.Add(uid);
				}
				waves.Add(new NwoStagewave { wave_id = (int)waveId, next_wave = next.Select(n => (int)n).ToArray(), rival_list = rivalUids.ToArray() });
			}
			return (waves, rivals, dropList);
		}

		// A stage's waves from its first one along nextTo, each with its places' rivals (BattleRivalParam, 0: none).
		static IEnumerable<(uint wave, uint[] next, uint[] tanks)> Waves(uint stageId)
		{
			var stage = Row("StageInfo", stageId) ?? throw new Refused(1, 0, "no such stage");
			var param = Row("BattleStageParam", uint.Parse(stage["battleStage"])) ?? throw new Refused(1, 0, "no battle for the stage");
			var seen = new List<uint>();
			for (uint waveId = uint.Parse(param["beginWave"]); waveId != 0 && !seen.Contains(waveId);)
			{
				var wave = Row("BattleWaveParam", waveId) ?? throw new Refused(1, 0, "no such wave");
				uint[] next = Cells(wave, "nextTo");
				seen.Add(waveId);
				yield return (waveId, next, Cells(wave, "tanks"));
				waveId = next.Length > 0 ? next[0] : 0;
			}
		}

		// A rival's drops (BattleDropRivalParam): each try gives nothing at blankRate %, else the first of the
		// four drops (RewardInfo uids) its rate hits, with its type.
		static IEnumerable<(int type, NwoContent content)> RivalDrops(uint tank)
		{
			var rivalRow = Row("BattleRivalParam", tank);
			var dropRow = rivalRow == null ? null : Row("BattleDropRivalParam", uint.Parse(rivalRow["dropSettings"]));
			for (int i = 0; dropRow != null && i < int.Parse(dropRow["tryCount"]); i++)
			{
				if (random.Next(100) < int.Parse(dropRow["blankRate"])) continue;
				int slot = Enumerable.Range(0, 4).FirstOrDefault(s => dropRow["item" + s] != "0" && random.Next(100) < int.Parse(dropRow["rate" + s]), -1);
				if (slot < 0) continue;
				foreach (NwoContent content in Rewards(uint.Parse(dropRow["item" + slot]))) yield return (int.Parse(dropRow["type" + slot]), content);
			}
		}

		// The result of the battle stage/start began: a win (CommonKeyValue 21000) clears the stage, keeps
		// its shortest time (0: none yet), and gives the drops of the rivals taken down, the first clear's
		// and the challenges' rewards.
		[Route("stage/finish")]
		internal static void Finish(Call call)
		{
			User user = call.User;
			uint stageId = user.playing_stage;
			if (stageId == 0) throw new Refused(1, 0, "no battle started");
			user.playing_stage = 0;
			NwoStage record = Record(user, stageId);
			record.is_new = false;
			int win = int.Parse(Row("CommonKeyValue", 21000)?["value_int"] ?? "0");
			if (call.Get<int>("battle_result") != win)
			{
				call.Put("replace", "stage_info", record);
				return;
			}
			var stage = Row("StageInfo", stageId);
			var ordered = new List<NwoDropchest>();
			foreach (int rival in call.Get<int[]>("rival_list") ?? new int[0])
			{
				if (user.playing_drops.TryGetValue(rival, out var contents)) ordered.AddRange(contents.Select(c => new NwoDropchest { type = 1, content = c }));
			}
			var firstClear = new List<NwoContent>();
			if (!record.is_cleared)
			{
				record.is_cleared = true;
				firstClear.AddRange(Rewards(uint.Parse(stage["firstTimeClearBonus_item"])));
			}
			var challengeClear = new List<NwoContent>();
			uint[] pairs = Cells(stage, "challenge_list");
			int[] counts = call.Get<int[]>("challenge_list") ?? new int[0];
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				int bit = 1 << (i / 2);
				if (pairs[i] == 0 || (record.challenge_state & bit) != 0 || !Met(pairs[i], counts)) continue;
				record.challenge_state |= bit;
				challengeClear.AddRange(Rewards(pairs[i + 1]));
			}
			int time = counts.ElementAtOrDefault((int)Tiger.InGame.challenge_log_def.BATTLE_TIME);
			if (time > 0 && (record.best_clear_time == 0 || time < record.best_clear_time)) record.best_clear_time = time;
			user.playing_drops.Clear();
			foreach (var content in ordered.Select(o => o.content).Concat(firstClear).Concat(challengeClear)) user.Grant(content, call);
			var param = Row("BattleStageParam", uint.Parse(stage["battleStage"]));
			GainExp(call, int.Parse(param["clearPlayerExp"]), int.Parse(param["clearCardExp"]));
			call.Put("replace", "stage_info", record);
			call.Put("replace", "ordered_list", ordered);
			call.Put("replace", "first_clear_list", firstClear);
			call.Put("replace", "challenge_clear_list", challengeClear);
		}

		// A challenge (ChallengeInfo) is met when each of its conditions holds for the count the battle sent
		// at its type's place (ChallengeType): at least param0, or at most that for the counts of continues,
		// defeats, damage taken, time and bad statuses.
		static bool Met(uint challenge, int[] counts)
		{
			var info = Row("ChallengeInfo", challenge);
			for (int c = 0; info != null && c < 5; c++)
			{
				uint type = Cells(info, "type" + c).FirstOrDefault();
				if (type == 0) continue;
				var typeRow = Row("ChallengeType", type);
				int at = typeRow == null ? -1 : int.Parse(typeRow["battle_challenge_id"]);
				if (at < 0 || at >= counts.Length) return false;
				long limit = Cells(info, "param" + c).FirstOrDefault();
				bool atMost = type == CHALLENGETYPE.CONTINUE_COUNT || type == CHALLENGETYPE.DEFEATED_COUNT || type == CHALLENGETYPE.DAMAGED_NUM
					|| type == CHALLENGETYPE.FINISH_TIME || type == CHALLENGETYPE.BAD_STATUS_COUNT;
				if (atMost ? counts[at] > limit : counts[at] < limit) return false;
			}
			return info != null;
		}

		// The clear's experience: the player's (PlayerExpTable: the last level whose SumExp it reaches)
		// and that of each card of the deck played, or of its team played in a room's battle (CardExpTable,
		// as card/enhance counts it), if any.
		static void GainExp(Call call, int playerExp, int cardExp)
		{
			User user = call.User;
			user.exp += playerExp;
			user.level = MasterData.Rows("PlayerExpTable").Where(r => int.Parse(r["SumExp"]) <= user.exp).Select(r => int.Parse(r["uid"])).DefaultIfEmpty(user.level).Max();
			call.Put("replace", "level", user.level);
			call.Put("replace", "exp", user.LevelExp());
			var members = user.decks.Where(d => d.deck_id == user.playing_deck).SelectMany(d => d.team_list)
				.Where(t => user.playing_team == 0 || t.team_id == user.playing_team).SelectMany(t => t.members).Where(id => id != 0).ToList();
			var cards = user.cards.Where(c => cardExp > 0 && members.Contains(c.id)).ToList();
			foreach (NwoCard card in cards)
			{
				CardApi.GainExp(card, cardExp);
			}
			if (cards.Count > 0) call.Put("update", "card_list", cards);
		}

		internal static IEnumerable<NwoContent> Rewards(uint rewardUid)
		{
			var row = rewardUid == 0 ? null : Row("RewardInfo", rewardUid);
			if (row != null) yield return new NwoContent { group = int.Parse(row["Group"]), id = uint.Parse(row["Value"]), num = int.Parse(row["Num"]) };
		}

		// A talk-only stage (no battle) is cleared by reading its talk, which opens the stages it unlocks.
		[Route("stage/talk")]
		static void Talk(Call call)
		{
			uint stageId = call.Get<uint>("stage_id");
			var stage = Row("StageInfo", stageId) ?? throw new Refused(1, 0, "no such stage");
			NwoStage record = Record(call.User, stageId);
			record.is_new = false;
			if (stage["battleStage"] == "0") record.is_cleared = true;
			call.Put("replace", "stage_info", record);
		}

		// A cleared stage played by speed ticket (CommonKeyValue 12000 of them) and its stamina: the drops
		// rolled for its rivals and the clear's experience.
		[Route("stage/skip")]
		static void Skip(Call call)
		{
			uint stageId = call.Get<uint>("stage_id");
			var stage = Row("StageInfo", stageId) ?? throw new Refused(1, 0, "no such stage");
			NwoStage record = Record(call.User, stageId);
			if (!record.is_cleared || stage["enableSpeedTicket"] == "0") throw new Refused(1, 0, "stage not skippable");
			User user = call.User;
			user.Spend(User.Item, ITEMINFO.SpeedTicket, MasterData.Key(COMMONKEYVALUE.STAGE_SPEED_TICKET_COST), call);
			Pay(call, stage);
			var drops = Waves(stageId).SelectMany(w => w.tanks).Where(t => t != 0).SelectMany(RivalDrops).Select(d => d.content).ToList();
			// The skip's result lists the cards among them, none or more.
			call.Put("insert", "card_list", new NwoCard[0]);
			foreach (NwoContent content in drops) user.Grant(content, call);
			var param = Row("BattleStageParam", uint.Parse(stage["battleStage"]));
			GainExp(call, int.Parse(param["clearPlayerExp"]), 0);
			call.Put("replace", "speedticket_drop_list", drops);
			call.Put("replace", "stage_info", record);
		}

		// Other players' first teams (a tank and its cards, null for an empty seat; the leader the first seat's card)
		// to take along as support.
		[Route("stage/friendteamlist")]
		static void FriendTeamList(Call call)
		{
			var list = new List<NwoFriendTeam>();
			foreach (User other in call.Server.Users.All().Where(u => u.uuid != call.User.uuid))
			{
				NwoFriendTeam team = ClubApi.FriendTeamOf(other);
				if (team.team_tank == null) continue;
				NwoCard leader = team.team_card_list.FirstOrDefault();
				team.friend_info.leader_card_uid = leader?.card_id ?? 0;
				team.friend_info.leader_card_level = leader?.level ?? 0;
				list.Add(team);
			}
			call.Put("replace", "friend_team_list", list);
		}

		[Route("stage/continue")]
		static void Continue(Call call)
		{
			if (call.User.playing_stage == 0) throw new Refused(1, 0, "no battle started");
			call.User.Spend(User.CashPoint, 0, MasterData.Key(COMMONKEYVALUE.STAGE_CONTINUE_COST), call);
		}
	}
}
