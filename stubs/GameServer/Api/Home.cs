// Stand-in for the game server's home/* actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// The home event info last answered, to tell the game whether it changed.
		public string home_event_sent;

		// What other parts keep, for the home screen: each part that keeps one implements its method.
		partial void CountPresents(ref int count);
		partial void HasEventGasha(ref bool exists);
		partial void ListMissions(ref List<NwoMission> missions);
		partial void ListEventChapters(ref List<NwoEventchapter> chapters);

		public int PresentNum()
		{
			int count = 0;
			CountPresents(ref count);
			return count;
		}

		public NwoHomeEventInfo HomeEventInfo()
		{
			bool gasha = false;
			var missions = new List<NwoMission>();
			var chapters = new List<NwoEventchapter>();
			HasEventGasha(ref gasha);
			ListMissions(ref missions);
			ListEventChapters(ref chapters);
			return new NwoHomeEventInfo
			{
				event_gasha_exists = gasha,
				home_banner_list = HomeApi.Running("HomeBanner").Select(r => new NwoHomeBanner
				{
					banner_id = uint.Parse(r["banner_id"]),
					event_type = uint.Parse(r["event_type"]),
					bundle = r["bundle"],
					image = r["image"],
					priority = int.Parse(r["priority"]),
					action = uint.Parse(r["action"]),
					end_datetime = long.Parse(r["end"]),
				}).OrderBy(b => b.priority).ToList(),
				mission_list = missions,
				event_chapter_list = chapters,
			};
		}
	}

	static class HomeApi
	{
		// The records of a Data/ list whose start..end (unix seconds) holds now.
		internal static IEnumerable<Dictionary<string, string>> Running(string list)
		{
			long now = User.Now;
			return MasterData.Rows(list).Where(r => long.Parse(r["start"]) <= now && now < long.Parse(r["end"]));
		}

		// The home screen's badges and events; settings the game sends are kept. The event info is
		// marked updated when asked for or when it differs from the last one answered.
		[Route("home/information")]
		static void Information(Call call)
		{
			User user = call.User;
			var configuration = call.Get<NwoConfiguration>("configuration");
			if (configuration != null) user.configuration = configuration;
			NwoHomeEventInfo info = user.HomeEventInfo();
			string sent = JsonSerializer.Serialize(info, Call.Json);
			info.updated = call.Get<bool>("force_update") || sent != user.home_event_sent;
			user.home_event_sent = sent;
			call.Put("replace", "present_num", user.PresentNum());
			call.Put("replace", "raid_status", RaidApi.HomeStatus(call));
			call.Put("replace", "stamina", user.stamina);
			call.Put("replace", "last_update_at", user.last_update_at);
			call.Put("replace", "campaign_list", Running("Campaign").Select(r => new NwoCampaign
			{
				type_id = uint.Parse(r["type_id"]),
				message_id = uint.Parse(r["message_id"]),
				home_icon_on = r["home_icon_on"] == "1",
				end_date = int.Parse(r["end"]),
				adapt_type = int.Parse(r["adapt_type"]),
			}).ToList());
			call.Put("replace", "configuration", user.configuration ?? UserApi.Defaults());
			call.Put("replace", "service_maintenance", new List<uint>());
			call.Put("replace", "home_event_info", info);
		}
	}
}
