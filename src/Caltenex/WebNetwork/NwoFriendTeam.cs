/*
 * Serializable record of a friend's team: NwoFriend info, card list, tank and a target user type.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoFriendTeam
	{
		public NwoFriend friend_info;
		public List<NwoCard> team_card_list;
		public NwoTank team_tank;
		public int target_user_type;
	}
}
