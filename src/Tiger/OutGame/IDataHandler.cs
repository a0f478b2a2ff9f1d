namespace Tiger.OutGame
{
	/// <summary>
	/// An icon that shows one item of a list (the ICON of GenericTableControl).
	/// </summary>
	public interface IDataHandler<T>
	{
		void SetData(T data);
	}
}
