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

		// Mission steps already cleared ("mission:step", daily ones with their day).
		public List<string> reported_missions = new List<string>();

		// Cleared steps not yet answered in mission/list's cleared_mission_list.
		public List<NwoMission> cleared_missions = new List<NwoMission>();

		public static long Today { get { return Now / 86400; } }

		// The present title (a PresentMessage text) of a mission step's reward.
		const uint MissionReward = 80001;

		partial void ListMissions(ref List<NwoMission> missions)
		{
			missions = Missions();
		}

		// Each mission of MissionInfo at the step the user's count reaches. A step reached for the
		// first time is cleared: its reward (group, id, num beside the step's count) goes into the
		// present box, and the step waits in cleared_missions.
		public List<NwoMission> Missions()
		{
			var clearTypes = MasterData.Rows("MissionClearType").ToDictionary(r => r["uid"], r => r["search_key"]);
			var missions = new List<NwoMission>();
			foreach (var row in MasterData.Rows("MissionInfo"))
			{
				uint id = uint.Parse(row["uid"], CultureInfo.InvariantCulture);
				int[] cells = row["progress_list"].Split(',').Select(v => v.Trim().Length == 0 ? 0 : int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				var steps = new List<int>();
				for (int i = 0; i < cells.Length; i += 4)
				{
					if (cells[i] > 0) steps.Add(i);
				}
				if (steps.Count == 0) continue;
				clearTypes.TryGetValue(row["clear_type"], out string key);
				bool daily = row["tab_type"] == "1";
				int done = MissionCount(key);
				int progress = Math.Min(steps.Count(s => cells[s] <= done), steps.Count - 1);
				missions.Add(new NwoMission
				{
					mission_id = id,
					count = Math.Min(done, cells[steps[progress]]),
					progress = progress,
					end_time = daily ? (Today + 1) * 86400 : 0,
				});
				for (int step = 0; step < steps.Count && cells[steps[step]] <= done; step++)
				{
					string mark = id + ":" + step + (daily ? ":" + Today : "");
					if (reported_missions.Contains(mark)) continue;
					reported_missions.Add(mark);
					cleared_missions.Add(new NwoMission { mission_id = id, count = cells[steps[step]], progress = step });
					int at = steps[step];
					if (at + 3 < cells.Length && cells[at + 1] != 0) Give(cells[at + 1], (uint)cells[at + 2], cells[at + 3], MissionReward);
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
			User user = call.User;
			call.Put("replace", "mission_list", user.Missions());
			call.Put("respace", "cleared_mission_list", user.cleared_missions);
			user.cleared_missions = new List<NwoMission>();
		}
	}
}
