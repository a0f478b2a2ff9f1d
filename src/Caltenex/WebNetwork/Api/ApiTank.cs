/*
 * Builds the tank requests and folds each reply into client state. SetRequest stores named
 * parameters through Set and returns the same object, so it can be chained after new. Apply reads
 * the inherited response, checks each section for null and hands its lists to Put along with the
 * NetRef handler for that list. Reinforcement refreshes tanks and items, Setstate refreshes only
 * tanks, and Sell refreshes items and then deletes tanks by id.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiTankReinforcement : ApiCore<ApiTankReinforcement.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public List<NwoTank> tank_list;
			public List<NwoItem> item_list;
		}

		public ApiTankReinforcement SetRequest(long tank_id, NwoItem[] item_list)
		{
			Set("tank_id", tank_id);
			Set("item_list", item_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.tank_list, NetRefTankList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiTankSetstate : ApiCore<ApiTankSetstate.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public List<NwoTank> tank_list;
		}

		public ApiTankSetstate SetRequest(NwoTankflag[] flag_list)
		{
			Set("flag_list", flag_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.tank_list, NetRefTankList.Update);
			}
		}
	}

	public class ApiTankSell : ApiCore<ApiTankSell.Response>
	{
		public class Response
		{
			public Update update;
			public Delete delete;
		}

		public class Update
		{
			public List<NwoItem> item_list;
		}

		public class Delete
		{
			public List<long> tank_ids;
		}

		public ApiTankSell SetRequest(long[] tank_ids)
		{
			Set("tank_ids", tank_ids);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
			}
			// Items are put before the sold ids are deleted. A reply may carry either section, and
			// each is checked for null on its own.
			var delete = response.delete;
			if (delete != null) {
				Put(delete.tank_ids, NetRefTankList.Delete);
			}
		}
	}
}
