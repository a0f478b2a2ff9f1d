/*
 * Replaces the current player's gasha list with a Gasha wrapper for each received entry, in
 * received order.
 */
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefGashaList
	{
		public static void Replace(List<NwoGasha> gasha_list)
		{
			PlayerStatus.current.gashaList = (from data in gasha_list
											  select new Gasha(data)).ToList<Gasha>();
		}
	}
}
