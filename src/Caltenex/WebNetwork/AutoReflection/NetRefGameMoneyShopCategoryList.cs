/*
 * Accepts a shop category list but stores nothing; the empty check returns early and no step
 * follows it.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefGameMoneyShopCategoryList
	{
		public static void Replace(List<NwoShopcategory> game_money_shop_category_list)
		{
			if (game_money_shop_category_list.IsNullOrEmpty<NwoShopcategory>())
			{
				return;
			}
		}
	}
}
