/*
 * Rebuilds the club approve list with one ClubMember per server entry and drops the old list; an
 * empty input gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubApproveList
	{
		public string evdevan_url = string.Empty;

		public string application_code = string.Empty;

		public string application_key = string.Empty;

		public static void Replace(List<NwoClubMember> club_approve_list)
		{
			PlayerStatus.current.club.clubApproveList = (from a in club_approve_list
				select new Tiger.OutGame.ClubMember(a)).ToList();
		}
	}
}
