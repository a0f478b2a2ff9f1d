/*
 * Serializable reward bracket: a reward list for the ranks bounded by start_rank and end_rank.
 */
using System;
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidRankingReward
	{
		public List<NwoContent> rewards;
		public uint start_rank;
		public uint end_rank;
	}
}
