// Stands in for the game server's cashpoint/* actions: the cash shop of Data/CashShop.txt, and the
// store purchase steps, whose receipts this stand-in cannot verify (it holds no store key).
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class CashpointApi
	{
		static List<NwoCashpointshopcategory> Categories()
		{
			return MasterData.Rows("CashShop").GroupBy(r => r["category_name"]).Select(g => new NwoCashpointshopcategory
			{
				category_name = g.Key,
				shop_list = g.Select(r => new NwoCashpointshop
				{
					product_id = r["product_id"],
					product_name = r["product_name"],
					banner_id = uint.Parse(r["banner_id"]),
					is_enable = true,
					content_list = new List<NwoContent> { new NwoContent { group = User.CashPoint, id = 1, num = int.Parse(r["paid_cash_point"]) } },
					loginbonus_list = new List<NwoContent>(),
				}).ToList(),
			}).ToList();
		}

		[Route("cashpoint/shoplist")]
		static void ShopList(Call call)
		{
			call.Put("replace", "cash_point_shop_list", Categories());
		}

		// A purchase may start for a product the shop sells.
		[Route("cashpoint/googleprepurchase")]
		static void PrePurchase(Call call)
		{
			string product = call.Get<string>("product_id");
			if (!MasterData.Rows("CashShop").Any(r => r["product_id"] == product)) throw new Refused(1, 0, "no such product");
			call.Put("replace", "developer_payload", "");
		}

		// A receipt is credited only once its store signature is verified; without the store's key
		// none is, so every receipt is refused and nothing is credited.
		[Route("cashpoint/googlepurchase")]
		static void Purchase(Call call)
		{
			throw new Refused(2, 0, "receipt not verified");
		}
	}
}
