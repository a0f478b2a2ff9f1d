/*
 * Replaces the current player's single club notification with one built from the received data.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubNotification
	{
		public static void Insert(NwoClubnotification data)
		{
			PlayerStatus.current.club.clubnotification = new Clubnotification(data);
		}
	}
}
