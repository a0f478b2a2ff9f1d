using System.Collections;

namespace Tiger.OutGame
{
	/// <summary>
	/// One mode of the card and tank list: ListControl runs Exit of the old mode, then Enter of the new one.
	/// </summary>
	public interface StateBase
	{
		IEnumerator Enter();
		IEnumerator Exit();
	}
}
