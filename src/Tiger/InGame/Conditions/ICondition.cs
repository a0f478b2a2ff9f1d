/*
 * A condition that reports whether it currently matches, then is disposed.
 */
namespace Tiger.InGame.Conditions
{
	public interface ICondition
	{
		bool IsMatch();
		void Dispose();
	}
}
