/*
 * Requests the home screen state and copies each field of the reply's replace section into its own
 * shared store in Apply. The reply fields are nullable, and the whole section is skipped when it
 * is absent. SetRequest fills the request and returns the same object, so calls can be chained.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiHomeInformation : ApiCore<ApiHomeInformation.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public int? present_num;
			public bool? shop_updated;
			public int? raid_status;
			public int? stamina;
			public long? last_update_at;
			public NwoHomeEventInfo home_event_info;
			public List<NwoCampaign> campaign_list;
			public NwoConfiguration configuration;
			public List<uint> service_maintenance;
			public bool? restricting_to_registe_club;
		}

		/// <summary>
		/// Returns this so it can be chained. configuration is sent as a whole object, and the
		/// reply can hand back a configuration that replaces the stored one.
		/// </summary>
		public ApiHomeInformation SetRequest(bool force_update, string device_id, string ad_id, string country_code, string currency_code, NwoConfiguration configuration)
		{
			Set("force_update", force_update);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("configuration", configuration);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.present_num, NetRefHomeInfo.PresentNum);
				Put(replace.shop_updated, NetRefHomeInfo.ShopUpdated);
				Put(replace.raid_status, NetRefHomeRaidStatus.Replace);
				// Stamina is applied only when present, and always with its timestamp; a missing
				// last_update_at is passed as 0 instead of skipping the stamina.
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
				Put(replace.home_event_info, NetRefHomeEventInfo.Replace);
				Put(replace.campaign_list, NetRefCampaign.Replace);
				Put(replace.configuration, NetRefConfiguration.ReplaceConfiguration);
				Put(replace.service_maintenance, NetRefServiceMaintenance.Replace);
				Put(replace.restricting_to_registe_club, NetRefRestrictingToRegisteClub.Replace);
			}
		}
	}
}
