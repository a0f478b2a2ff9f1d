using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	/// <summary>
	/// Start-up settings. Sent to the url it is given (the built-in base url when none); the reply
	/// names the game server, the resource server and their versions.
	/// </summary>
	public class ApiAppInit : ApiCore<ApiAppInit.Response>
	{
		private readonly string url;

		protected override string BaseUrl
		{
			get { return url; }
		}

		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string url;
			public string res_url;
			public string res_version;
			public string tos_version;
			public string privacy_version;
			public string[] product_id_list;
			public List<NwoBookmark> url_list;
		}

		public ApiAppInit(string url)
		{
			this.url = url ?? Tiger.Common.NetworkData.base_url;
			Set("app_version", Tiger.Common.Data.Instance.network_data.app_version);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				var network_data = Tiger.Common.Data.Instance.network_data;
				network_data.url = string.IsNullOrEmpty(replace.url) ? url : replace.url;
				network_data.res_url = replace.res_url ?? network_data.res_url;
				network_data.res_version = replace.res_version ?? network_data.res_version;
				network_data.tos_version = replace.tos_version;
				network_data.privacy_version = replace.privacy_version;
				NetRefProductIdList.Replace(replace.product_id_list);
				Put(replace.url_list, NetRefTransitionUrlList.Replace);
			}
		}
	}
}
