// Stands in for the game server's shop/* actions: the game-money shop of Data/ShopCategory.txt and
// Data/Shop.txt, and buying from it.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// Purchases made of each shop item (shop_id → count), against its max_times.
		public Dictionary<uint, int> shop_bought = new Dictionary<uint, int>();
	}

	static class ShopApi
	{
		static NwoShop Item(User user, Dictionary<string, string> row)
		{
			uint id = uint.Parse(row["shop_id"]);
			int max = int.Parse(row["max_times"]);
			user.shop_bought.TryGetValue(id, out int bought);
			return new NwoShop
			{
				shop_id = id,
				product_name = row["product_name"],
				priority = int.Parse(row["priority"]),
				cost = int.Parse(row["cost"]),
				remain_times = max > 0 ? max - bought : -1,
				content_list = new List<NwoContent> { new NwoContent { group = int.Parse(row["group"]), id = uint.Parse(row["id"]), num = int.Parse(row["num"]) } },
			};
		}

		static List<NwoShopcategory> Categories(User user)
		{
			var items = MasterData.Rows("Shop");
			return MasterData.Rows("ShopCategory").Select(c => new NwoShopcategory
			{
				category_id = uint.Parse(c["category_id"]),
				category_name = c["category_name"],
				priority = int.Parse(c["priority"]),
				cost_group = int.Parse(c["cost_group"]),
				cost_id = uint.Parse(c["cost_id"]),
				shop_list = items.Where(i => i["category_id"] == c["category_id"]).Select(i => Item(user, i)).ToList(),
			}).ToList();
		}

		[Route("shop/list")]
		static void List(Call call)
		{
			call.Put("replace", "game_money_shop_category_list", Categories(call.User));
		}

		// The category's cost is taken and the contents given; a used-up item or too little to pay is refused.
		[Route("shop/purchase")]
		static void Purchase(Call call)
		{
			User user = call.User;
			uint shopId = call.Get<uint>("shop_id");
			var row = MasterData.Rows("Shop").FirstOrDefault(r => r["shop_id"] == shopId.ToString()) ?? throw new Refused(1, 0, "no such item");
			var category = MasterData.Rows("ShopCategory").First(c => c["category_id"] == row["category_id"]);
			NwoShop item = Item(user, row);
			if (item.remain_times == 0) throw new Refused(2, 0, "sold out");
			user.Spend(int.Parse(category["cost_group"]), uint.Parse(category["cost_id"]), item.cost, call);
			foreach (NwoContent content in item.content_list) user.Grant(content.group, content.id, content.num, call);
			user.shop_bought[shopId] = user.shop_bought.TryGetValue(shopId, out int bought) ? bought + 1 : 1;
			call.Put("replace", "game_money_shop_category_list", Categories(user));
		}
	}
}
