/*
 * Gacha listing and purchase. A purchase reply replaces the displayed result cards and the gasha
 * list, inserts new cards and costumes, and updates items and cash point, applied in that order.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiGashaList : ApiCore<ApiGashaList.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoGasha> gasha_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.gasha_list, NetRefGashaList.Replace);
			}
		}
	}

	public class ApiGashaPurchase : ApiCore<ApiGashaPurchase.Response>
	{
		public class Response
		{
			public Replace replace;
			public Insert insert;
			public Update update;
		}

		public class Replace
		{
			public List<NwoCard> display_card_list;
			public List<NwoGasha> gasha_list;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
			public List<NwoCostumeInfo> costume_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		/// <summary>
		/// button_id is the only request field, sent as an int.
		/// </summary>
		public ApiGashaPurchase SetRequest(int button_id)
		{
			Set("button_id", button_id);
			return this;
		}

		/// <summary>
		/// display_card_list goes to NetRefGashaResultList, while card_list is inserted into the
		/// card list. Each field is skipped on its own when absent.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.display_card_list, NetRefGashaResultList.Replace);
				Put(replace.gasha_list, NetRefGashaList.Replace);
			}
			var insert = response.insert;
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.costume_list, NetRefCostume.Insert);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}
}
