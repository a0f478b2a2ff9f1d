/*
 * Replaces the current player's club list with a new list holding one Club built from each
 * received NwoClub, in received order.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubList
	{
		public static void Replace(List<NwoClub> data)
		{
			PlayerStatus.current.club.clubList = new List<Club>();
			data.ForEach(delegate (NwoClub c)
			{
				PlayerStatus.current.club.clubList.Add(new Club(c));
			});
		}
	}
}
