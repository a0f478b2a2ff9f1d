/*
 * Serializable raid start data: rival parameter id, level, current HP and round count.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRaidStart
	{
		public uint battle_rival_param_id;
		public uint level;
		public uint current_hp;
		public uint round_count;
	}
}
