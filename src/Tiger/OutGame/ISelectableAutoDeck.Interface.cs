namespace Tiger.OutGame
{
	/// <summary>
	/// What automatic deck building compares a card or tank by.
	/// </summary>
	public interface ISelectableAutoDeck
	{
		uint Attribute { get; }
		int TotalPower { get; }
		int Attack { get; }
		int Defense { get; }
		bool IsMatchAttribute(uint attribute);
	}
}
