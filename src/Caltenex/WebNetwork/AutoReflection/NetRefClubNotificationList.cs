/*
 * Discards the current player's club notification list and fills a new one with a Clubnotification
 * built from each received entry, in received order.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubNotificationList
	{
		public static void Replace(List<NwoClubnotification> data)
		{
			PlayerStatus.current.club.clubnotificationList = new List<Clubnotification>();
			data.ForEach(delegate (NwoClubnotification a)
			{
				PlayerStatus.current.club.clubnotificationList.Add(new Clubnotification(a));
			});
		}
	}
}
