/*
 * Lists and buys entries in the game-money shop. Both calls replace the same category list store,
 * so a purchase reply overwrites what the list call stored. A purchase can also insert new cards,
 * tanks and costumes and update items.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiShopList : ApiCore<ApiShopList.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoShopcategory> game_money_shop_category_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.game_money_shop_category_list, NetRefGameMoneyShopCategoryList.Replace);
			}
		}
	}

	public class ApiShopPurchase : ApiCore<ApiShopPurchase.Response>
	{
		public class Response
		{
			public Replace replace;
			public Insert insert;
			public Update update;
		}

		public class Replace
		{
			public List<NwoShopcategory> game_money_shop_category_list;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
			public List<NwoTank> tank_list;
			public List<NwoCostumeInfo> costume_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
		}

		/// <summary>
		/// shop_id is sent as a uint. Apply handles the reply's three sections in order: replace,
		/// insert, update.
		/// </summary>
		public ApiShopPurchase SetRequest(uint shop_id)
		{
			Set("shop_id", shop_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.game_money_shop_category_list, NetRefGameMoneyShopCategoryList.Replace);
			}
			var insert = response.insert;
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.tank_list, NetRefTankList.Insert);
				Put(insert.costume_list, NetRefCostume.Insert);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}
}
