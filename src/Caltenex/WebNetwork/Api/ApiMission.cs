/*
 * Fetches missions and applies two independent sections of the reply: the current list is
 * replaced, and the cleared list goes through Respace to its own store. Either section may be
 * missing, and each is checked on its own.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiMissionList : ApiCore<ApiMissionList.Response>
	{
		public class Response
		{
			public Replace replace;
			public Respace respace;
		}

		public class Replace
		{
			public List<NwoMission> mission_list;
		}

		public class Respace
		{
			public List<NwoMission> cleared_mission_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.mission_list, NetRefMissionList.Replace);
			}
			var respace = response.respace;
			if (respace != null) {
				Put(respace.cleared_mission_list, NetRefClearedMissionList.Respace);
			}
		}
	}
}
