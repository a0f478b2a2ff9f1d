/*
 * Serializable shop product: id, name, priority, cost, remaining purchases, next reset time,
 * content list, icon and background ids, and end time.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoShop
	{

		public uint shop_id;
		public string product_name = string.Empty;
		public int priority;
		public int cost;
		public int remain_times;
		public int next_reset_time;
		public List<NwoContent> content_list;
		public uint icon_id;
		public uint background_res_id;
		public long end_time;
	}
}
