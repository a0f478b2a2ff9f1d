// Stand-in for the game server's app/* actions.
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class AppApi
	{
		// The stand-in names itself as the game server and the resource server, with the version
		// of the master data it built; the policy versions, products and bookmarks come from Data/.
		[Route("app/init", Open = true)]
		static void Init(Call call)
		{
			string url = call.Server.Url.TrimEnd('/');
			var settings = MasterData.Rows("Settings").ToDictionary(r => r["name"], r => r["value"]);
			call.Put("replace", "url", url);
			call.Put("replace", "res_url", url);
			call.Put("replace", "res_version", call.Server.ResVersion);
			call.Put("replace", "tos_version", settings["tos_version"]);
			call.Put("replace", "privacy_version", settings["privacy_version"]);
			call.Put("replace", "product_id_list", MasterData.Rows("Products").Select(r => r["product_id"]).ToArray());
			call.Put("replace", "url_list", MasterData.Rows("Bookmarks").Select(r => new NwoBookmark
			{
				uid = uint.Parse(r["uid"]),
				title = r["title"],
				url = url + "/" + r["path"],
			}).ToList());
		}
	}
}
