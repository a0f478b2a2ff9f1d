// Stand-in for the game server's user/setname, user/setcomment and user/setdegree actions, and the
// titles the user wins.
using System.Linq;

namespace GameServer
{
	public partial class User
	{
		// Titles of DegreeInfo whose condition (a MissionClearType, counted as the missions count)
		// has reached condition_num are won.
		public void WinTitles(Call call)
		{
			var clearTypes = MasterData.Rows("MissionClearType").ToDictionary(r => r["uid"], r => r["search_key"]);
			foreach (var row in MasterData.Rows("DegreeInfo"))
			{
				if (!clearTypes.TryGetValue(row["condition"], out string key)) continue;
				if (MissionCount(key) >= int.Parse(row["condition_num"])) GrantTitle(uint.Parse(row["uid"]), call);
			}
		}
	}

	static class ProfileApi
	{
		// A name of spaces only is refused, as the profile screen refuses it.
		[Route("user/setname")]
		static void Setname(Call call)
		{
			string name = (call.Get<string>("user_name") ?? string.Empty).Trim();
			if (name.Length == 0) throw new Refused(1, 0, "empty name");
			call.User.user_name = name;
			call.Put("replace", "user_name", name);
		}

		[Route("user/setcomment")]
		static void Setcomment(Call call)
		{
			call.User.comment = call.Get<string>("comment") ?? string.Empty;
			call.Put("replace", "comment", call.User.comment);
		}

		// Only a title the user has earned can be set.
		[Route("user/setdegree")]
		static void Setdegree(Call call)
		{
			uint degree = call.Get<uint>("degree_id");
			if (!call.User.degrees.Contains(degree)) throw new Refused(1, 0, "title not earned");
			call.User.degree_id = degree;
			call.Put("replace", "degree_id", degree);
		}
	}
}
