using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	/// <summary>
	/// One card of the album: which card the player has met and whether it is new.
	/// </summary>
	public class Album
	{
		public uint card_id;
		public bool isNew;

		public Album(NwoAlbum data)
		{
			card_id = data.card_id;
			isNew = data.isNew;
		}

		public Album(Card card)
		{
			card_id = card.card_id;
			isNew = card.isNew;
		}
	}
}
