/*
 * Three calls over the present box: listing, history and receiving. The list and receipt calls
 * send the same order_by and view_conditions parameters. Each Apply takes the reply sections that
 * are present and hands their fields to shared stores. A receipt also inserts newly granted cards,
 * tanks, characters, costumes and talk entries, and updates items and cash points.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiPresentList : ApiCore<ApiPresentList.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoPresentInfo> present_list;
		}

		/// <summary>
		/// Parameters are set in the constructor, so the object is ready to send once built, unlike
		/// the classes here that use a chained SetRequest.
		/// </summary>
		public ApiPresentList(int order_by, uint[] view_conditions)
		{
			Set("order_by", order_by);
			Set("view_conditions", view_conditions);
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.present_list, NetRefPresent.RespacePresentList);
			}
		}
	}

	public class ApiPresentHistory : ApiCore<ApiPresentHistory.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoPresentInfo> present_history_list;
		}

		/// <summary>
		/// History goes to its own store method, RespacePresentHistoryList, separate from the
		/// method that takes the box list.
		/// </summary>
		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.present_history_list, NetRefPresent.RespacePresentHistoryList);
			}
		}
	}

	/// <summary>
	/// Receives presents; the reply sorts the asked ids into received, over the limit and expired.
	/// </summary>
	public class ApiPresentReceipt : ApiCore<ApiPresentReceipt.Response>
	{
		public class Response
		{
			public Respace respace;
			public Insert insert;
			public Update update;
		}

		public class Respace
		{
			public List<long> receipt_ids;
			public List<long> over_ids;
			public List<long> expired_ids;
			public long? last_receipt_time;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
			public List<NwoTank> tank_list;
			public List<NwoCharacter> character_list;
			public List<NwoCostumeInfo> costume_list;
			public List<NwoTalkinfo> talk_info_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		/// <summary>
		/// present_ids is the set the reply splits into receipt, over and expired ids; order_by and
		/// view_conditions match those of ApiPresentList.
		/// </summary>
		public ApiPresentReceipt(long[] present_ids, int order_by, uint[] view_conditions)
		{
			Set("present_ids", present_ids);
			Set("order_by", order_by);
			Set("view_conditions", view_conditions);
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				// The last receipt time is stored before the three id lists, all from the same
				// respace section.
				Put(respace.last_receipt_time, NetRefPresent.Receipt.RespaceLastReceiptTime);
				Put(respace.receipt_ids, NetRefPresent.Receipt.Success);
				Put(respace.over_ids, NetRefPresent.Receipt.Over);
				Put(respace.expired_ids, NetRefPresent.Receipt.Expired);
			}
			// Granted content is applied after the receipt outcome. New objects go to Insert
			// stores, while item and cash point values go through Update stores instead.
			var insert = response.insert;
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.tank_list, NetRefTankList.Insert);
				Put(insert.character_list, NetRefCharacterList.Insert);
				Put(insert.costume_list, NetRefCostume.Insert);
				Put(insert.talk_info_list, NetRefTalkList.Insert);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}
}
