/*
 * Serializable player summary: id, name, rank, degree, leader card uid and levels, last login,
 * follow flag and comment; both strings start empty rather than null.
 */
using System;

namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoFriend
	{

		public long friend_id;
		public string player_name = string.Empty;
		public int player_rank;
		public uint degree_id;
		public uint leader_card_uid;
		public int leader_card_level;
		public int leader_card_luck_level;
		public long last_login;
		public bool follow;
		public string player_comment = string.Empty;

	}
}
