/*
 * Adapts an Action into an IEscalatableEvent that runs the action, plays its sound effect and
 * always returns false, so the chain stops at it.
 */
using System;
using Sound;
using DBaccessor;

namespace Tiger.Common
{
	/// <summary>
	/// inとoutにイベントが分かれている場合にinをブロックにしてやる.
	/// </summary>
	public class EscalationBlockEvent : IEscalatableEvent
	{
		Action action;
		SOUNDSE.Defs onInvokeSe;

		public EscalationBlockEvent( Action action, SOUNDSE.Defs onInvokeSe = SOUNDSE.Defs.NONE )
		{
			this.action = action;
			this.onInvokeSe = onInvokeSe;
		}
		public bool OnInvoke()
		{
			// A null action plays no sound but still blocks the chain.
			if ( null != action )
			{
				action();
				SoundManager.PlaySE( onInvokeSe );
			}
			return false;
		}
	}
}
