/*
 * Replace checks the category list for null or empty and makes no other change to client state.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCashShopCategoryList
	{
		public static void Replace(List<NwoShopcategory> cash_shop_category_list)
		{
			if (cash_shop_category_list.IsNullOrEmpty())
			{
				return;
			}
		}
	}
}
