/*
 * Serializable raid participant entry: profile id, leader card uid and levels, player name, total
 * damage, join count and ranking.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidJoinuser
	{

		public long profile_id;
		public uint leader_card_uid;
		public int leader_card_level;
		public int leader_card_luck_level;
		public string player_name = string.Empty;
		public uint total_damage;
		public uint join_count;
		public uint ranking;
	}
}
