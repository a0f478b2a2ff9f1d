namespace Tiger.Common
{
	/// <summary>
	/// An event of an escalation chain; returning true passes on to the next handler.
	/// </summary>
	public interface IEscalatableEvent
	{
		bool OnInvoke();
	}
}
