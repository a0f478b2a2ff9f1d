/*
 * Holds the card requests: each class fills its request fields by name through Set in a SetRequest
 * that returns this so it can be chained. Apply passes the reply's optional blocks to the NetRef
 * card, item and costume lists through Put. Every block is checked for null first, so a reply
 * without one calls no Put for those lists. ApiCardEvolve reuses ApiCardBreakthroughlimit's
 * response type and its shared update step, and adds the costume insert.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiCardEnhance : ApiCore<ApiCardEnhance.Response>
	{
		public int enhanceResult
		{
			// Read from the reply's replace block; 0 when the reply carries none.
			get { return response.replace != null ? response.replace.enhance_result : 0; }
		}

		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public int enhance_result;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoItem> item_list;
		}

		/// <summary>
		/// Sends the card under card_id and the given items as a whole under item_list, then
		/// returns this so the call chains.
		/// </summary>
		public ApiCardEnhance SetRequest(long card_id, NwoItem[] item_list)
		{
			Set("card_id", card_id);
			Set("item_list", item_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiCardBreakthroughlimit : ApiCore<ApiCardBreakthroughlimit.Response>
	{
		public class Response
		{
			public Update update;
			public Insert insert;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoItem> item_list;
		}

		// The costumes a rarity-up grants.
		public class Insert
		{
			public List<NwoCostumeInfo> costume_list;
		}

		public ApiCardBreakthroughlimit SetRequest(long card_id)
		{
			Set("card_id", card_id);
			return this;
		}

		protected override void Apply()
		{
			ApplyUpdate(response.update);
		}

		// ApiCardEvolve answers with the same lists.
		internal static void ApplyUpdate(Update update)
		{
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiCardEvolve : ApiCore<ApiCardBreakthroughlimit.Response>
	{
		public ApiCardEvolve SetRequest(long card_id)
		{
			Set("card_id", card_id);
			return this;
		}

		protected override void Apply()
		{
			// The shared update runs before the costume insert, and the insert is skipped when the
			// reply has none.
			ApiCardBreakthroughlimit.ApplyUpdate(response.update);
			if (response.insert != null) {
				Put(response.insert.costume_list, NetRefCostume.Insert);
			}
		}
	}

	public class ApiCardSkillenhance : ApiCore<ApiCardSkillenhance.Response>
	{
		public class Response
		{
			public Insert insert;
			public Update update;
		}

		public class Insert
		{
			public int result_code;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoItem> item_list;
		}

		public ApiCardSkillenhance SetRequest(long card_id, int skill_index, NwoItem[] item_list)
		{
			Set("card_id", card_id);
			Set("skill_index", skill_index);
			Set("item_list", item_list);
			return this;
		}

		protected override void Apply()
		{
			// Cards and items are updated together; a reply without an update block changes
			// neither.
			var update = response.update;
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiCardReinforcement : ApiCore<ApiCardReinforcement.Response>
	{
		public class Response
		{
			public Update update;
			public Delete delete;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoItem> item_list;
		}

		public class Delete
		{
			public List<long> card_ids;
		}

		public ApiCardReinforcement SetRequest(long card_id, long[] material_card_ids)
		{
			// The material ids go as an array under material_card_ids, next to the target card_id.
			Set("card_id", card_id);
			Set("material_card_ids", material_card_ids);
			return this;
		}

		protected override void Apply()
		{
			// The card and item lists are updated first, then the cards listed in delete.card_ids
			// go to NetRefCardList.Delete; each block is applied only when present.
			var update = response.update;
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
			var delete = response.delete;
			if (delete != null) {
				Put(delete.card_ids, NetRefCardList.Delete);
			}
		}
	}

	public class ApiCardSetstate : ApiCore<ApiCardSetstate.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public List<NwoCard> card_list;
		}

		public ApiCardSetstate SetRequest(NwoCardflag[] flag_list)
		{
			// Each NwoCardflag is sent as given, and the reply's update block brings back the
			// changed cards.
			Set("flag_list", flag_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
			}
		}
	}

	public class ApiCardSell : ApiCore<ApiCardSell.Response>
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
			public List<long> card_ids;
		}

		public ApiCardSell SetRequest(long[] card_ids)
		{
			Set("card_ids", card_ids);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
			}
			// The sold cards are removed by id through NetRefCardList.Delete after the item list
			// is updated.
			var delete = response.delete;
			if (delete != null) {
				Put(delete.card_ids, NetRefCardList.Delete);
			}
		}
	}
}
