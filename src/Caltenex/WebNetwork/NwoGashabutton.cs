/*
 * Serializable gasha button record: cost amount, group and id, button count, remaining and maximum
 * uses, icon id, limit type and a flag for showing remaining uses.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoGashabutton
	{
		public int button_id;
		public int cost_num;
		public int cost_group;
		public uint cost_id;
		public int button_num;
		public int max_times;
		public int remain_times;
		public uint button_icon_id;
		public uint limit_type;
		public bool is_visible_remain_times;
	}
}
