/*
 * Serializable shop category: id, name, priority, cost group and id, and the NwoShop products it
 * lists.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoShopcategory
	{

		public uint category_id;
		public string category_name = string.Empty;
		public int priority;
		public int cost_group;
		public uint cost_id;
		public List<NwoShop> shop_list;
	}
}
