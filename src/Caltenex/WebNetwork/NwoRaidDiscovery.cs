/*
 * Serializable record of a discovered raid: id, boss base id, level and its discovery rewards.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidDiscovery
	{
		public long raid_id;
		public uint raidboss_base_id;
		public uint level;
		public List<NwoContent> discovery_rewards;
	}
}
