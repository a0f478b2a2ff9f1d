/*
 * Serializable PvP result: previous info uid, previous and new league class, and resulting rank.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoPvpRankResult
	{

		public uint prev_pvp_info_uid;
		public uint prev_league_class;
		public uint new_league_class;
		public int result_rank;
	}
}
