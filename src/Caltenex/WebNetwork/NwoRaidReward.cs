/*
 * Serializable raid reward record with defeat, ranking and level reward lists, plus a start and an
 * end rank.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidReward
	{
		public List<NwoContent> defeat_rewards;
		public List<NwoContent> ranking_rewards;
		public List<NwoContent> level_rewards;
		public uint start_rank;
		public uint end_rank;

	}
}
