/*
 * Sends a deck id with its team list and passes the returned decks to NetRefDeckList.Update
 * through Put when the reply has an update section; SetRequest returns itself for chaining.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiTeamSet : ApiCore<ApiTeamSet.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public List<NwoDeck> deck_list;
		}

		public ApiTeamSet SetRequest(int deck_id, NwoTeam[] team_list)
		{
			Set("deck_id", deck_id);
			Set("team_list", team_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.deck_list, NetRefDeckList.Update);
			}
		}
	}
}
