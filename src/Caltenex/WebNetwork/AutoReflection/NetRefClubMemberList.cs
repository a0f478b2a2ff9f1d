/*
 * Replaces the current player's club member list with a new list of ClubMember objects, one per
 * received entry, keeping the received order.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubMemberList
	{
		public static void Replace(List<NwoClubMember> club_member_list)
		{
			PlayerStatus.current.club.clubMember = new List<ClubMember>();
			club_member_list.ForEach(delegate (NwoClubMember a)
			{
				PlayerStatus.current.club.clubMember.Add(new ClubMember(a));
			});
		}
	}
}
