/*
 * Requests for goout slots: listing, departing, cancelling, forcing and collecting results.
 * Departure, cancel and force share one reply type and ApiGooutDeparture.ApplyUpdate, so a change
 * to that Update class or method affects all three, though each posts to its own path. The result
 * call updates the slot and the character.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiGooutList : ApiCore<ApiGooutList.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoGooutslot> goout_list;
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.goout_list, NetRefGooutList.Respace);
			}
		}
	}

	public class ApiGooutDeparture : ApiCore<ApiGooutDeparture.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public NwoGooutslot goout_slot;
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		/// <summary>
		/// All five fields are sent on every call, and use_item is a JSON boolean. sort_id is the
		/// one field the cancel, force and result calls also send.
		/// </summary>
		public ApiGooutDeparture SetRequest(int sort_id, uint chara_uid, uint stage_id, bool use_item, uint cost_time_slotno)
		{
			Set("sort_id", sort_id);
			Set("chara_uid", chara_uid);
			Set("stage_id", stage_id);
			Set("use_item", use_item);
			Set("cost_time_slotno", cost_time_slotno);
			return this;
		}

		protected override void Apply()
		{
			ApplyUpdate(response.update);
		}

		// ApiGooutCancel and ApiGooutForce answer with the same slot, items and cash point.
		internal static void ApplyUpdate(Update update)
		{
			// The slot is updated first, then items, then cash point. Each is skipped when absent.
			if (update != null) {
				Put(update.goout_slot, NetRefGooutList.UpdateSingle);
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}

	/// <summary>
	/// Posts to goout/cancel with only sort_id and applies the departure's update section.
	/// </summary>
	public class ApiGooutCancel : ApiCore<ApiGooutDeparture.Response>
	{
		public ApiGooutCancel SetRequest(int sort_id)
		{
			Set("sort_id", sort_id);
			return this;
		}

		protected override void Apply()
		{
			ApiGooutDeparture.ApplyUpdate(response.update);
		}
	}

	/// <summary>
	/// Posts to goout/force with only sort_id and applies the departure's update section.
	/// </summary>
	public class ApiGooutForce : ApiCore<ApiGooutDeparture.Response>
	{
		public ApiGooutForce SetRequest(int sort_id)
		{
			Set("sort_id", sort_id);
			return this;
		}

		protected override void Apply()
		{
			ApiGooutDeparture.ApplyUpdate(response.update);
		}
	}

	public class ApiGooutResult : ApiCore<ApiGooutResult.Response>
	{
		public class Response
		{
			public Replace replace;
			public Update update;
			public Add add;
		}

		public class Replace
		{
			/// <summary>
			/// raid_discovery is not applied by Apply and stays on response.
			/// </summary>
			public NwoRaidDiscovery raid_discovery;
		}

		public class Update
		{
			public NwoGooutslot goout_slot;
			public NwoCharacter character;
		}

		public class Add
		{
			public List<NwoItem> add_item_list;
		}

		public ApiGooutResult SetRequest(int sort_id)
		{
			Set("sort_id", sort_id);
			return this;
		}

		// add_item_list is counted into the items by GooutResultControl's callback (clamped to the
		// item's max), so it is not added here a second time.
		protected override void Apply()
		{
			// Only the update section is applied: the slot first, then the character.
			var update = response.update;
			if (update != null) {
				Put(update.goout_slot, NetRefGooutList.UpdateSingle);
				Put(update.character, NetRefCharacterList.UpdateSingle);
			}
		}
	}
}
