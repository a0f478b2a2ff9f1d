/*
 * Stores the received raid status number on the current player.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefHomeRaidStatus
	{
		public static void Replace(int raid_status)
		{
			PlayerStatus.current.raid_status = raid_status;
		}
	}
}
