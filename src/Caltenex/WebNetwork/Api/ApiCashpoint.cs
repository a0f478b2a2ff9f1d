/*
 * Requests for the cash point shop and the Google Play purchase flow. Each class posts its fields
 * to a path built from its own class name (ApiCashpointGooglepurchase → cashpoint/googlepurchase).
 * When the reply's result is 0, Apply passes each section that arrived to a NetRef applier. The
 * pre-purchase call stores the server's developer payload, and the purchase call sends the store's
 * receipt data and updates the cash point.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiCashpointShoplist : ApiCore<ApiCashpointShoplist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoCashpointshopcategory> cash_point_shop_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.cash_point_shop_list, NetRefCashpointshoplist.Replace);
			}
		}
	}

	public class ApiCashpointGoogleprepurchase : ApiCore<ApiCashpointGoogleprepurchase.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string developer_payload;
		}

		/// <summary>
		/// product_id is the only request field. On success, the returned developer_payload is
		/// handed to NetRefCashPoint.UpdateDeveloperPayload.
		/// </summary>
		public ApiCashpointGoogleprepurchase SetRequest(string product_id)
		{
			Set("product_id", product_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.developer_payload, NetRefCashPoint.UpdateDeveloperPayload);
			}
		}
	}

	public class ApiCashpointGooglepurchase : ApiCore<ApiCashpointGooglepurchase.Response>
	{
		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_GOOGLE_PURCHASE_ALREADY_PROCESSED = 1,
		}

		/// <summary>
		/// Casts the raw Result. A failed send or an unreadable reply sets Result to -1, which
		/// matches no named member, so such a call is neither SUCCESS nor the already-processed
		/// code.
		/// </summary>
		public RESULT_CODE ResultCode
		{
			get { return (RESULT_CODE)Result; }
		}

		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoCashpointshop cash_point_shop;
			public NwoCashpoint cash_point;
		}

		/// <summary>
		/// Both strings go into the JSON body unchanged, each under its own key.
		/// </summary>
		public ApiCashpointGooglepurchase SetRequest(string original_json, string signature)
		{
			Set("original_json", original_json);
			Set("signature", signature);
			return this;
		}

		/// <summary>
		/// Only cash_point is applied; cash_point_shop stays on response after Apply.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}

	public class ApiCashpointErrorlog : ApiCore<ApiCashpointErrorlog.Response>
	{
		public class Response
		{
		}

		/// <summary>
		/// The log text is the whole request. The empty Response means nothing is applied on
		/// success.
		/// </summary>
		public ApiCashpointErrorlog(string error_log)
		{
			Set("error_log", error_log);
		}
	}
}
