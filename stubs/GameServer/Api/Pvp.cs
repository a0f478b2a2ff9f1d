// Stand-in for the game server's pvp/* actions: the league points a user holds and those a finished
// match gives (CommonKeyValue 38011 is the ticket a match costs; a win gives points, a win streak more).
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public NwoUserleague league = new NwoUserleague { league_class = 1, pvp_ticket_num = 5, pvp_ticket_max = 5, deck_id = 1 };
	}

	static class PvpApi
	{
		const int WinPoint = 10, StreakPoint = 2, LosePoint = 3;

		[Route("pvp/info")]
		static void Info(Call call)
		{
			call.Put("update", "user_league", call.User.league);
			call.Put("update", "pvp_ticket_num", call.User.league.pvp_ticket_num);
			call.Put("update", "next_win_bonus_point", WinPoint + StreakPoint * call.User.league.league_battle_win_in_row);
		}

		// battle_result 0 is a win.
		[Route("pvp/finish")]
		static void Finish(Call call)
		{
			NwoUserleague league = call.User.league;
			bool win = call.Get<int>("battle_result") == 0;
			int add = win ? WinPoint + StreakPoint * league.league_battle_win_in_row : -System.Math.Min(LosePoint, league.league_point_sum);
			league.league_battle_win_in_row = win ? league.league_battle_win_in_row + 1 : 0;
			league.league_point_sum += add;
			call.Put("update", "add_point", add);
			call.Put("update", "user_league", league);
		}
	}
}
