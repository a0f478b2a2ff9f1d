/*
 * Replaces the club invited list with a new Club built from each server entry and discards the
 * previous list.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubInvitedList
	{
		public static void Replace(List<NwoClub> club_inviter_list)
		{
			PlayerStatus.current.club.clubInvitedList = (from a in club_inviter_list
				select new Tiger.OutGame.Club(a)).ToList();
		}
	}
}
