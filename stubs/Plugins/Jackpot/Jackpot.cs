// Stand-in for the Jackpot SDK's base types (Jackpot.Version, Context, LoggerReport) that the game's
// Jackpot files and the messaging stand-in build on.
namespace Jackpot
{
	public sealed class Version
	{
		public readonly string Text;

		Version(string text)
		{
			Text = text;
		}

		public static Version Of(string text)
		{
			return new Version(text);
		}

		public override string ToString()
		{
			return Text;
		}
	}

	public abstract class Context
	{
	}

	public class LoggerReport
	{
	}
}
