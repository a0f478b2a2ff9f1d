/*
 * Assigns the server list of invited profile ids to club.invitedList by reference, so both names
 * refer to the same List object.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubInviedUserProfileIdList
	{
		public static void Replace(List<long> inviedUserProfileIdList)
		{
			PlayerStatus.current.club.invitedList = inviedUserProfileIdList;
		}
	}
}
