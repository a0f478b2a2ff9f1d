/*
 * Serializable deck record: a deck id and its array of NwoTeam entries.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoDeck
	{

		public int deck_id;
		public NwoTeam[] team_list;
	}
}
