// Stand-in for the game server's chapter/* actions: the story chapters of ChapterInfo with the user's
// record of each stage; a chapter's stages open one after another as each is cleared. An event chapter
// that may be unlocked (EventChapterInfo enable_unlock) is, while it is not held, locked until the user
// unlocks it for a while with unlock tickets.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using DBaccessor;

namespace GameServer
{
	public partial class User
	{
		// When each event chapter the user unlocked locks again (unix seconds), by EventChapterInfo uid.
		public Dictionary<uint, long> unlocked_chapters = new Dictionary<uint, long>();

		partial void ListEventChapters(ref List<NwoEventchapter> chapters)
		{
			chapters.AddRange(ChapterApi.Events(this));
		}
	}

	static class ChapterApi
	{
		// The events held now (Data/EventChapter.txt), each with its stages (EventChapterInfo) opened so far,
		// then those not held that may be unlocked: open with their stages until the user's unlock ends,
		// else unscheduled, with none. Each carries the user's count of its event item (event_item_id, 0
		// for none) as its current and total points.
		internal static IEnumerable<NwoEventchapter> Events(User user)
		{
			var held = HomeApi.Running("EventChapter").Select(r => (uid: uint.Parse(r["uid"]), end: long.Parse(r["end"]))).ToList();
			var unlockable = MasterData.Rows("EventChapterInfo").Where(r => r["enable_unlock"] == "1").Select(r => uint.Parse(r["uid"])).Where(uid => held.All(h => h.uid != uid))
				.Select(uid => (uid, end: user.unlocked_chapters.TryGetValue(uid, out long end) && end > User.Now ? end : 0));
			return held.Concat(unlockable).Select(e => (e.uid, e.end, info: StageApi.Row("EventChapterInfo", e.uid))).Where(e => e.info != null).Select(e => new NwoEventchapter
			{
				uid = e.uid,
				priority = int.Parse(e.info["priority"]),
				end_date = e.end,
				chapter_state = (uint)MasterData.Key(e.end > 0 ? COMMONKEYVALUE.CHAPTER_STATE_OPEN : COMMONKEYVALUE.CHAPTER_STATE_UNSCHEDULED),
				stage_list = e.end > 0 ? Open(user, StageApi.Cells(e.info, "stage_list")) : new List<NwoStage>(),
				event_item = Points(user, e.info),
				event_current_item = Points(user, e.info),
			}).ToList();
		}

		static NwoItem Points(User user, Dictionary<string, string> info)
		{
			uint item = uint.Parse(info["event_item_id"]);
			return new NwoItem { item_id = item, value = user.Count(User.Item, item) };
		}

		// A locked event chapter is opened for CommonKeyValue 36004 seconds for 36003 unlock tickets.
		[Route("chapter/unlocklimited")]
		static void Unlocklimited(Call call)
		{
			uint id = call.Get<uint>("event_id");
			NwoEventchapter chapter = Events(call.User).FirstOrDefault(c => c.uid == id) ?? throw new Refused(1, 0, "no such event chapter");
			if (chapter.chapter_state != MasterData.Key(COMMONKEYVALUE.CHAPTER_STATE_UNSCHEDULED)) throw new Refused(1, 0, "not locked");
			call.User.Spend(User.Item, ITEMINFO.UnlockTicket, MasterData.Key(COMMONKEYVALUE.CHAPTER_UNLOCK_TICKET_COST), call);
			call.User.unlocked_chapters[id] = User.Now + MasterData.Key(COMMONKEYVALUE.CHAPTER_UNLOCK_TIME);
			call.Put("replace", "event_chapter_list", Events(call.User).ToList());
		}

		// The stages played or opened: the first of a chapter, and those a cleared stage unlocks.
		static List<NwoStage> Open(User user, uint[] stageIds)
		{
			var list = new List<NwoStage>();
			foreach (uint id in stageIds.Where(s => s != 0))
			{
				bool opened = list.Count == 0 || user.stages.ContainsKey(id) || list.Any(s => s.is_cleared && StageApi.Cells(StageApi.Row("StageInfo", s.stage_id), "unlock_stage").Contains(id));
				if (opened) list.Add(StageApi.State(user, id));
			}
			return list;
		}

		[Route("chapter/list")]
		static void List(Call call)
		{
			var chapters = MasterData.Rows("ChapterInfo").Select(row => new NwoChapter
			{
				uid = uint.Parse(row["uid"]),
				normal_stage_list = Open(call.User, StageApi.Cells(row, "stage_normal")),
				hard_stage_list = Open(call.User, StageApi.Cells(row, "stage_hard")),
			}).ToList();
			call.Put("replace", "chapter_list", chapters);
			call.Put("replace", "event_chapter_list", Events(call.User).ToList());
		}
	}
}
