/*
 * A tutorial event command, run with its arguments and later disposed.
 */
namespace Tiger.InGame.Tutorial
{
	public interface IEventCommand
	{
		void Execute(EventCommandArgs args);
		void Dispose();
	}
}
