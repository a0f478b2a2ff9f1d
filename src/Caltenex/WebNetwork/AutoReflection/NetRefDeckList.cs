/*
 * Keeps the current player's deck list in step with server data and re-derives the selected deck
 * from it after every change. Each entry point ends in ReplaceCurrentDeck, which clones the chosen
 * deck into both currentDeck and arrangedDeck.
 */
using System.Linq;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefDeckList
	{
		public static void Updatesingle(NwoDeck deck)
		{
			// deck_id is 1-based: deck 1 is stored at index 0, so the list must already hold that
			// slot.
			PlayerStatus.current.deckList[deck.deck_id - 1] = new Deck(deck);
			NetRefDeckList.ReplaceCurrentDeck();
		}
		public static void Update(List<NwoDeck> deck_list)
		{
			for (int i = 0; i < deck_list.Count; i++)
			{
				NetRefDeckList.Updatesingle(deck_list[i]);
			}
			NetRefDeckList.ReplaceCurrentDeck();
		}

		public static void Replace(List<NwoDeck> deck_list)
		{
			PlayerStatus.current.deckList = (from a in deck_list
							  select new Deck(a)).ToList<Deck>();
			NetRefDeckList.ReplaceCurrentDeck();
		}

		public static void Update(int deck_id, NwoTeam[] team_list)
		{
			PlayerStatus.current.deckList[deck_id - 1].team = (from a in team_list
												select new Team(a)).ToArray<Team>();
			PlayerStatus.current.deckList[deck_id - 1].team.ForEach(delegate (Team t)
			{
				t.deck_number = deck_id;
			});
			NetRefDeckList.ReplaceCurrentDeck();
		}

		public static void ReplaceCurrentDeck()
		{
			Deck currentDeck = PlayerStatus.current.currentDeck;
			// Keeps the previously selected deck number, so number 3 gives index 2; no current
			// deck, or a number of 0 or less, falls back to index 0.
			int deckIndex = (currentDeck != null && currentDeck.number > 0) ? (PlayerStatus.current.currentDeck.number - 1) : 0;
			PlayerStatus.current.currentDeckIndex = deckIndex;
			PlayerStatus.current.currentDeck = Deck.Clone(PlayerStatus.current.deckList[deckIndex]);
			PlayerStatus.current.arrangedDeck = Deck.Clone(PlayerStatus.current.currentDeck);
		}
	}
}
