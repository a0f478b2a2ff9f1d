/*
 * Serializable record pairing one NwoFriend with a list of NwoFriendTeamData teams.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoFriendDeck
	{

		public NwoFriend friend_info;
		
		public List<NwoFriendTeamData> team_list;

	}
}
