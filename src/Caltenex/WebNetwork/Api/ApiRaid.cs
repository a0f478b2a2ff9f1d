/*
 * Request and reply shapes for raid calls: listing, information, support requests, recovery,
 * start, finish, reward and a lose check. Only ApiRaidRecover and ApiRaidStart override Apply,
 * copying item and cash point updates or the start data into shared stores. The other classes
 * define request fields and reply types, and no code in this file writes their replies to any
 * store.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiRaidList : ApiCore<ApiRaidList.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoRaid> raid_list;
			/// <summary>
			/// current_lp and full_recovery_time are plain uints, not nullable like most reply
			/// fields here.
			/// </summary>
			public uint current_lp;
			public uint full_recovery_time;
		}
	}

	public class ApiRaidInformation : ApiCore<ApiRaidInformation.Response>
	{
		public class Response
		{
			/// <summary>
			/// Reuses ApiRaidSupportrequest.Replace, so an information reply has the same
			/// raid_information and join_user_list fields as a support request reply.
			/// </summary>
			public ApiRaidSupportrequest.Replace replace;
		}

		public ApiRaidInformation SetRequest(long raid_id)
		{
			Set("raid_id", raid_id);
			return this;
		}
	}

	public class ApiRaidSupportrequest : ApiCore<ApiRaidSupportrequest.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoRaidInformation raid_information;
			public List<NwoRaidJoinuser> join_user_list;
		}

		/// <summary>
		/// type is sent as an int next to the raid id.
		/// </summary>
		public ApiRaidSupportrequest SetRequest(long raid_id, int type)
		{
			Set("raid_id", raid_id);
			Set("type", type);
			return this;
		}
	}

	public class ApiRaidRecover : ApiCore<ApiRaidRecover.Response>
	{
		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public NwoRaidInformation raid_information;
			public List<NwoRaidJoinuser> join_user_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		public ApiRaidRecover SetRequest(long raid_id, bool all_recover)
		{
			Set("raid_id", raid_id);
			Set("all_recover", all_recover);
			return this;
		}

		/// <summary>
		/// Reads only the update section, copying the returned item list and cash point to their
		/// stores.
		/// </summary>
		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}

	public class ApiRaidStart : ApiCore<ApiRaidStart.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoRaidStart raid_start;
		}

		public ApiRaidStart SetRequest(long raid_id, string device_id, string ad_id, string country_code, string currency_code, int deck_id)
		{
			Set("raid_id", raid_id);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("deck_id", deck_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.raid_start, NetRefRaidStart.Replace);
			}
		}
	}

	public class ApiRaidFinish : ApiCore<ApiRaidFinish.Response>
	{
		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_UNKNOWN = 1,
		}

		/// <summary>
		/// Casts the base Result to RESULT_CODE. Any value other than 0 or 1 still casts, giving an
		/// enum value with no name.
		/// </summary>
		public RESULT_CODE ResultCode
		{
			get { return (RESULT_CODE)Result; }
		}

		/// <summary>
		/// Empty: the reply has no fields that this class reads, and the outcome is available
		/// through ResultCode.
		/// </summary>
		public class Response
		{
		}

		/// <summary>
		/// survival_teams and retire are sent with damage in one request; the device, ad, country
		/// and currency fields match those sent by ApiRaidStart.
		/// </summary>
		public ApiRaidFinish SetRequest(long raid_id, int damage, string device_id, string ad_id, string country_code, string currency_code, int[] survival_teams, bool retire)
		{
			Set("raid_id", raid_id);
			Set("damage", damage);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("survival_teams", survival_teams);
			Set("retire", retire);
			return this;
		}
	}

	public class ApiRaidReward : ApiCore<ApiRaidReward.Response>
	{
		public class Response
		{
		}

		public ApiRaidReward SetRequest(long raid_id)
		{
			Set("raid_id", raid_id);
			return this;
		}
	}

	public class ApiRaidChecklose : ApiCore<ApiRaidChecklose.Response>
	{
		public class Response
		{
		}

		public ApiRaidChecklose SetRequest(long raid_id)
		{
			Set("raid_id", raid_id);
			return this;
		}
	}
}
