/*
 * Requests no parameters. It passes the reply's schoolship resource id, a non-nullable uint that
 * is 0 unless set, to NetRefSchoolship.Replace.
 */
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiWorldmapInformation : ApiCore<ApiWorldmapInformation.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public uint schoolship_resource_id;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefSchoolship.Replace(replace.schoolship_resource_id);
			}
		}
	}
}
