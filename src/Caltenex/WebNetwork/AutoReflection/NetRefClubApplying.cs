/*
 * Stores a Club built from the server object as the club being applied to, or null when the server
 * sends none.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubApplying
	{
		public static void Replace(NwoClub nwoClub)
		{
			if (nwoClub != null)
			{
				PlayerStatus.current.club.clubApplying = new Tiger.OutGame.Club(nwoClub);
			}
			else
			{
				PlayerStatus.current.club.clubApplying = null;
			}
		}
	}
}
