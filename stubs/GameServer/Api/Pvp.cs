// Stand-in for the game server's pvp/* actions: the league points a user holds and those a finished
// match gives (CommonKeyValue 38011 is the ticket a match costs; a win gives points, a win streak more),
// and the league's ranking by those points. The tickets (at most CommonKeyValue 38003) are filled again for
// a recovery item or cash points.
using System.Linq;
using Caltenex.WebNetwork;
using DBaccessor;

namespace GameServer
{
	public partial class User
	{
		public NwoUserleague league = new NwoUserleague { league_class = 1, pvp_ticket_num = MasterData.Key(COMMONKEYVALUE.PVP_TICKET_NUM_MAX), pvp_ticket_max = MasterData.Key(COMMONKEYVALUE.PVP_TICKET_NUM_MAX), deck_id = 1 };
	}

	static class PvpApi
	{
		const int WinPoint = 10, StreakPoint = 2, LosePoint = 3;
		// The ranking's top places, and the places either side of the user's own.
		const int TopCount = 100, AroundCount = 5;

		[Route("pvp/info")]
		static void Info(Call call)
		{
			call.Put("update", "user_league", call.User.league);
			call.Put("update", "pvp_ticket_num", call.User.league.pvp_ticket_num);
			call.Put("update", "next_win_bonus_point", WinPoint + StreakPoint * call.User.league.league_battle_win_in_row);
			// Leagues run a week each, from Monday 00:00 UTC.
			System.DateTime today = System.DateTime.UtcNow.Date;
			var start = new System.DateTimeOffset(today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), System.TimeSpan.Zero);
			call.Put("update", "league_start_time", start.ToUnixTimeSeconds());
			call.Put("update", "league_end_time", start.AddDays(7).ToUnixTimeSeconds() - 1);
		}

		// The players of the user's league by their points (ties by who joined first).
		[Route("pvp/ranking")]
		static void Ranking(Call call)
		{
			var ranks = call.Server.Users.All().Where(u => u.league.league_class == call.User.league.league_class)
				.OrderByDescending(u => u.league.league_point_sum).ThenBy(u => u.user_profile_id)
				.Select((u, i) => new NwoLeaguerank { rank = i + 1, point = u.league.league_point_sum, friend_info = ClubApi.FriendOf(u) }).ToList();
			int own = ranks.FindIndex(r => r.friend_info.friend_id == call.User.user_profile_id);
			call.Put("replace", "top_ranking", ranks.Take(TopCount).ToList());
			call.Put("replace", "user_ranking", ranks.Skip(System.Math.Max(0, own - AroundCount)).Take(2 * AroundCount + 1).ToList());
			call.Put("replace", "update_time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}

		// A user's deck as a rival sees it.
		static NwoFriendDeck DeckOf(User user, int deckId)
		{
			NwoDeck deck = user.decks.FirstOrDefault(d => d.deck_id == deckId) ?? user.decks.First();
			return new NwoFriendDeck { friend_info = ClubApi.FriendOf(user), team_list = deck.team_list.Select(t => ClubApi.TeamOf(user, t)).ToList() };
		}

		// Every other player, with the deck they last fought with.
		[Route("pvp/matchinglist")]
		static void Matchinglist(Call call)
		{
			call.Put("replace", "rival_deck_list", call.Server.Users.All().Where(u => u.uuid != call.User.uuid && u.decks.Count > 0)
				.Select(u => DeckOf(u, u.league.deck_id)).ToList());
		}

		// A match against the chosen rival costs its tickets; the deck chosen is the one others meet.
		[Route("pvp/vsinfo")]
		static void Vsinfo(Call call)
		{
			NwoUserleague league = call.User.league;
			User rival = call.Server.Users.FindByProfileId(call.Get<long>("vs_user_profile_id")) ?? throw new Refused(1, 0, "no such rival");
			int cost = MasterData.Key(38011);
			if (league.pvp_ticket_num < cost) throw new Refused(User.Short, 0, "too few tickets");
			league.pvp_ticket_num -= cost;
			league.deck_id = call.Get<int>("deck_id");
			call.Put("replace", "vs_user_info", DeckOf(rival, rival.league.deck_id));
			call.Put("replace", "vs_user_fav_card_uid", rival.cards.Where(c => c.id == rival.fav_card_id).Select(c => c.card_id).FirstOrDefault());
			call.Put("update", "pvp_ticket_num", league.pvp_ticket_num);
		}

		// Once no more than CommonKeyValue 38006 tickets are left, a recovery item (consume type 38009) or
		// cash points (38010) are taken, 38007 and 38008 of them, and a full set of tickets is added.
		[Route("pvp/fillticket")]
		static void Fillticket(Call call)
		{
			NwoUserleague league = call.User.league;
			int consume = call.Get<int>("consume_type");
			if (league.pvp_ticket_num > MasterData.Key(COMMONKEYVALUE.USER_PVPTICKET_ENABLE_RECOV_MIN)) throw new Refused(1, 0, "tickets left");
			if (consume == MasterData.Key(COMMONKEYVALUE.USER_PVPTICKET_RECOV_USE_ITEM))
				call.User.Spend(User.Item, ITEMINFO.PvpTicketRecovery, MasterData.Key(COMMONKEYVALUE.USER_PVPTICKET_RECOV_TICKET_COST), call);
			else if (consume == MasterData.Key(COMMONKEYVALUE.USER_PVPTICKET_RECOV_USE_CASH_POINT))
				call.User.Spend(User.CashPoint, 0, MasterData.Key(COMMONKEYVALUE.USER_PVPTICKET_RECOV_CASH_POINT_COST), call);
			else
				throw new Refused(1, 0, "no such consume type");
			league.pvp_ticket_num += league.pvp_ticket_max;
			call.Put("update", "pvp_ticket_num", league.pvp_ticket_num);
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
