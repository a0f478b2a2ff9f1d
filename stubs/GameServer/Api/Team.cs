// Stands in for the game server's team/* actions: saving a deck's teams.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	static class TeamApi
	{
		// The deck takes the teams sent; the tanks and cards must be the user's.
		[Route("team/set")]
		static void Set(Call call)
		{
			User user = call.User;
			int deckId = call.Get<int>("deck_id");
			NwoTeam[] teams = call.Get<NwoTeam[]>("team_list") ?? new NwoTeam[0];
			foreach (NwoTeam team in teams)
			{
				if (team.tank_id != 0 && !user.tanks.Any(t => t.id == team.tank_id)) throw new Refused(1, 0, "no such tank");
				if ((team.members ?? new long[0]).Any(m => m != 0 && !user.cards.Any(c => c.id == m))) throw new Refused(1, 0, "no such card");
			}
			NwoDeck deck = user.decks.FirstOrDefault(d => d.deck_id == deckId);
			if (deck == null) user.decks.Add(deck = new NwoDeck { deck_id = deckId });
			deck.team_list = teams;
			call.Put("update", "deck_list", new List<NwoDeck> { deck });
		}
	}
}
