/*
 * Serializable multiplayer room listing: event and stage ids, room and host names, leader card uid
 * and levels, comment, and rank-limit and fast-mode flags.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoRoom
	{

		public uint event_id;
		public uint stage_id;
		public string room_name = string.Empty;
		public string host_name = string.Empty;
		public uint leader_card_uid;
		public int leader_card_level;
		public int leader_card_luck_level;
		public string room_comment = string.Empty;
		public bool rank_limit;
		public bool fast_mode;
	}
}
