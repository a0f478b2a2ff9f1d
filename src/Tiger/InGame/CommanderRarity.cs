namespace Tiger.InGame
{
	// A commander card's rarity, as the tank animations take it.
	public struct CommanderRarity
	{
		private int value;

		public static explicit operator CommanderRarity(int value)
		{
			return new CommanderRarity { value = value };
		}

		public static implicit operator int(CommanderRarity rarity)
		{
			return rarity.value;
		}
	}
}
