/*
 * Serializable league status: class, rank, win streak, point sum, PvP ticket count and maximum,
 * and deck id.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoUserleague
	{

		public uint league_class;
		public int current_rank;
		public int league_battle_win_in_row;
		public int league_point_sum;
		public int pvp_ticket_num;
		public int pvp_ticket_max;
		public int deck_id;
	}
}
