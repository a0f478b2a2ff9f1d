// Stand-in for the game server's mission/* actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// What the missions count, kept as it happens.
		public int character_touches;
		public int touches_today;
		public long touch_day;

		// Mission steps already answered as cleared ("mission:step", daily ones with their day).
		public List<string> reported_missions = new List<string>();

		public static long Today { get { return Now / 86400; } }

		partial void ListMissions(ref List<NwoMission> missions)
		{
			missions = Missions(null);
		}

		// Each mission of MissionInfo at the step the user's count reaches; steps reached and not yet
		// answered go to cleared.
		public List<NwoMission> Missions(List<NwoMission> cleared)
		{
			var clearTypes = MasterData.Rows("MissionClearType").ToDictionary(r => r["uid"], r => r["search_key"]);
			var missions = new List<NwoMission>();
			foreach (var row in MasterData.Rows("MissionInfo"))
			{
				uint id = uint.Parse(row["uid"], CultureInfo.InvariantCulture);
				int[] cells = row["progress_list"].Split(',').Select(v => v.Trim().Length == 0 ? 0 : int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				var needs = new List<int>();
				for (int i = 0; i < cells.Length; i += 4)
				{
					if (cells[i] > 0) needs.Add(cells[i]);
				}
				if (needs.Count == 0) continue;
				clearTypes.TryGetValue(row["clear_type"], out string key);
				bool daily = row["tab_type"] == "1";
				int done = MissionCount(key);
				int progress = Math.Min(needs.Count(n => n <= done), needs.Count - 1);
				missions.Add(new NwoMission
				{
					mission_id = id,
					count = Math.Min(done, needs[progress]),
					progress = progress,
					end_time = daily ? (Today + 1) * 86400 : 0,
				});
				for (int step = 0; cleared != null && step < needs.Count && needs[step] <= done; step++)
				{
					string mark = id + ":" + step + (daily ? ":" + Today : "");
					if (reported_missions.Contains(mark)) continue;
					reported_missions.Add(mark);
					cleared.Add(new NwoMission { mission_id = id, count = needs[step], progress = step });
				}
			}
			return missions;
		}

		int MissionCount(string key)
		{
			switch (key)
			{
				case "character_touch": return character_touches;
				case "character_touch_daily": return touch_day == Today ? touches_today : 0;
				default: return 0;
			}
		}
	}

	static class MissionApi
	{
		[Route("mission/list")]
		static void List(Call call)
		{
			var cleared = new List<NwoMission>();
			call.Put("replace", "mission_list", call.User.Missions(cleared));
			call.Put("respace", "cleared_mission_list", cleared);
		}
	}
}
