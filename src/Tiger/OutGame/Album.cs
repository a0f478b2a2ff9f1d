namespace Tiger.OutGame
{
	/// <summary>
	/// One album entry: a card the player has seen, and whether it is still marked new.
	/// </summary>
	public class Album
	{
		public uint card_id;

		public bool isNew;

		public Album(Caltenex.WebNetwork.NwoAlbum data)
		{
			card_id = data.card_id;
			isNew = data.isNew;
		}

		public Album(Card card)
		{
			card_id = card.info.uid;
			isNew = card.isNew;
		}
	}
}
