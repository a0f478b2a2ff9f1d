namespace Tiger.OutGame
{
	/// <summary>
	/// An icon whose item can be picked; SelectNumber is its place in the order of picking.
	/// </summary>
	public interface IDataSelector<T>
	{
		T Value { get; }
		bool Selected { get; set; }
		int SelectNumber { get; set; }
	}
}
