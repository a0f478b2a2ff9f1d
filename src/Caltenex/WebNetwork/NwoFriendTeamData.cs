/*
 * Serializable team record holding a card list and one NwoTank, without friend info.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoFriendTeamData
	{
		public List<NwoCard> team_card_list;
		
		public NwoTank team_tank;

	}
}
