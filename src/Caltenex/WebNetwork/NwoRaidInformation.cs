/*
 * Serializable detailed raid record that repeats every NwoRaid field and adds defeat rewards,
 * NwoRaidRankingReward brackets and three support-request flags. It also carries the current LP
 * and full recovery time, the same pair NwoLpInformation holds, plus current rank, total damage
 * and LP used.
 */
using System;
using System.Collections.Generic;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidInformation
	{
		public long raid_id;
		public string owner_user_name = string.Empty;
		public uint level;
		public uint expiration_time;
		public uint current_join_num;
		public uint current_hp;
		public uint state;
		public List<NwoContent> defeat_reward;
		public List<NwoRaidRankingReward> ranking_reward_list;
		public bool support_request_follower;
		public bool support_request_club;
		public bool support_request_general;
		public uint current_lp;
		public uint full_recovery_time;
		public uint current_rank;
		public uint total_damage;
		public bool is_owner;
		public int use_lp;
		public uint raidboss_base_id;
		public uint battle_rival_param_id;
	}
}
