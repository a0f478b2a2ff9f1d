/*
 * Stores the received club master flag on the current player's club data.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubMaster
	{
		public static void Replace(bool club_master)
		{
			PlayerStatus.current.club.isClubMaster = club_master;
		}
	}
}
