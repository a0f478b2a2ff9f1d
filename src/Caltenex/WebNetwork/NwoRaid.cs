/*
 * Serializable raid summary: id, owner name, level, expiry, participant count, current HP, state,
 * owner flag, boss base id and rival parameter id.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaid
	{
		public long raid_id;
		public string owner_user_name = string.Empty;
		public uint level;
		public uint expiration_time;
		public uint current_join_num;
		public uint current_hp;
		public uint state;
		public bool is_owner;
		public uint raidboss_base_id;
		public uint battle_rival_param_id;
	}
}
