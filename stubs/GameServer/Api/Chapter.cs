// Stand-in for the game server's chapter/* actions: the story chapters of ChapterInfo with the user's
// record of each stage; a chapter's stages open one after another as each is cleared.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		partial void ListEventChapters(ref List<NwoEventchapter> chapters)
		{
			chapters.AddRange(ChapterApi.Events(this));
		}
	}

	static class ChapterApi
	{
		// The events held now (Data/EventChapter.txt), each with its stages (EventChapterInfo) opened so far.
		internal static IEnumerable<NwoEventchapter> Events(User user)
		{
			return HomeApi.Running("EventChapter").Select(held => (held, info: StageApi.Row("EventChapterInfo", uint.Parse(held["uid"])))).Where(e => e.info != null).Select(e => new NwoEventchapter
			{
				uid = uint.Parse(e.held["uid"]),
				priority = int.Parse(e.info["priority"]),
				end_date = long.Parse(e.held["end"]),
				stage_list = Open(user, StageApi.Cells(e.info, "stage_list")),
			}).ToList();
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
