/*
 * Serializable league ranking entry: rank, points and the player's NwoFriend summary.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoLeaguerank
	{

		public int rank;
		public int point;
		public NwoFriend friend_info;
	}
}
