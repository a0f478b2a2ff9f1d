// Stand-in for Cinema Director's RevertInfo, the state record named by Helpers.IRevertable.
namespace CinemaDirector
{
	public class RevertInfo
	{
	}
}
