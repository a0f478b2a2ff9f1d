/*
 * Rebuilds the current player's club inviter list, wrapping each received NwoClub in a new Club
 * and discarding the previous list.
 */
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubInviterList
	{
		public static void Replace(List<NwoClub> club_inviter_list)
		{
			PlayerStatus.current.club.clubInviterList = (from a in club_inviter_list
									 select new Club(a)).ToList<Club>();
		}
	}
}
