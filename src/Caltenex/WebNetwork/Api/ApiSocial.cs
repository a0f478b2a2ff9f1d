/*
 * Account transfer and linking calls. Issuing or deciding an id stores the inheritance id and
 * password from the reply. Confirming sends credentials and stores platform details. Linking an
 * external service sends its user id, and the inheritance call stores the account's token. Id
 * issue and decision write the same two stores, so the later reply's values are the ones kept.
 */
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiSocialIdissue : ApiCore<ApiSocialIdissue.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string inheritance_id;
			public string password;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.inheritance_id, NetRefIdIssue.ReplaceId);
				Put(replace.password, NetRefIdIssue.ReplacePassword);
			}
		}
	}

	public class ApiSocialIddecision : ApiCore<ApiSocialIddecision.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string inheritance_id;
			public string password;
		}

		/// <summary>
		/// Unlike ApiSocialIdissue, this sends a password; the reply is stored the same way.
		/// </summary>
		public ApiSocialIddecision SetRequest(string password)
		{
			Set("password", password);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.inheritance_id, NetRefIdIssue.ReplaceId);
				Put(replace.password, NetRefIdIssue.ReplacePassword);
			}
		}
	}

	public class ApiSocialConfirm : ApiCore<ApiSocialConfirm.Response>
	{
		/// <summary>
		/// Casts the base Result to the ResultCode type, which shares its name with this property.
		/// </summary>
		public ResultCode ResultCode
		{
			get { return (ResultCode)Result; }
		}

		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public int? platform_id;
			public int? compensation_coin_num;
			public bool? is_other_platform;
		}

		public ApiSocialConfirm SetRequest(string uuid, string password, string inheritance_id, int service_id)
		{
			Set("uuid", uuid);
			Set("password", password);
			Set("inheritance_id", inheritance_id);
			Set("service_id", service_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				// The three platform values go to separate NetRefIdIssue stores, beside the id and
				// password.
				Put(replace.platform_id, NetRefIdIssue.ReplaceComfirmPlatformId);
				Put(replace.compensation_coin_num, NetRefIdIssue.ReplaceCompensationCoinNum);
				Put(replace.is_other_platform, NetRefIdIssue.ReplaceOtherPlatform);
			}
		}
	}

	public class ApiSocialSnscooperation : ApiCore<ApiSocialSnscooperation.Response>
	{
		public class Response
		{
		}

		/// <summary>
		/// service_id is a long here but an int in the confirm and inheritance calls.
		/// </summary>
		public ApiSocialSnscooperation(long service_id, string sns_user_id, bool is_forced_update)
		{
			Set("service_id", service_id);
			Set("sns_user_id", sns_user_id);
			Set("is_forced_update", is_forced_update);
		}
	}

	/// <summary>
	/// Moves an account to this device under a new uuid; the reply carries the account's token.
	/// </summary>
	public class ApiSocialInheritanceid : ApiCore<ApiSocialInheritanceid.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public long user_profile_id;
			public string token_key;
		}

		/// <summary>
		/// Sends both uuid and current_uuid, with the same device, ad, country and currency fields
		/// as other calls, plus device model and info.
		/// </summary>
		public ApiSocialInheritanceid SetRequest(string uuid, string password, string inheritance_id, int service_id, string device_id, string ad_id, string country_code, string currency_code, string device_model, string device_info, string current_uuid)
		{
			Set("uuid", uuid);
			Set("password", password);
			Set("inheritance_id", inheritance_id);
			Set("service_id", service_id);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("device_model", device_model);
			Set("device_info", device_info);
			Set("current_uuid", current_uuid);
			return this;
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				// The uuid is read back from the request dictionary as a string, so SetRequest
				// must run first for that key to hold the uuid. Token, profile id and uuid are
				// stored together in one call.
				NetRefUser.ReplaceTokenKey(respace.token_key, respace.user_profile_id, (string)request["uuid"]);
			}
		}
	}
}
