/*
 * Overwrites the current player's club point total with the received value.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClubPoint
	{
		public static void Update(int data)
		{
			PlayerStatus.current.club.clubPoint = data;
		}
	}
}
