/*
	イベントエンジンの補助クラス.
*/

using System;
using System.Text;

namespace Tiger.Common
{
	/// <summary>
	/// Stack of handlers: Push makes the newest handler the head, so Invoke runs the most recent
	/// first and reaches older ones only while each returns true.
	/// </summary>
	public class EscalationEvent
	{
		EscalatableEventHandler head = null;

		public EscalationEvent()
		{
		}

		/// <summary>
		/// A null action or entity returns null and leaves the stack unchanged.
		/// </summary>
		public EscalatableEventHandler Push( Action action, DBaccessor.SOUNDSE.Defs onInvokeSe = DBaccessor.SOUNDSE.Defs.NONE )
		{
			if ( null == action )
			{
				return null;
			}
			return Push( new EscalationBlockEvent( action, onInvokeSe ) );
		}

		public EscalatableEventHandler Push( IEscalatableEvent entity )
		{
			if ( null == entity )
			{
				return null;
			}

			EscalatableEventHandler h = new EscalatableEventHandler( entity );
			return Push( h );
		}

		public EscalatableEventHandler Push( EscalatableEventHandler handler )
		{
			if ( null == handler )
			{
				return null;
			}

			EscalatableEventHandler p = this.head;

			this.head = handler;

			if ( null != p )
			{
				// チェーンして次へします.
				this.head.SetNext( p );
			}
			return handler;
		}

		/// <summary>
		/// Returns the old head after unlinking it; its next is cleared, so the returned handler no
		/// longer reaches the rest of the stack.
		/// </summary>
		public EscalatableEventHandler Pop()
		{
			if ( null == this.head )
			{
				return null;
			}

			EscalatableEventHandler h = this.head;

			// 取得したハンドラは削除しとく.
			Remove( this.head );

			return h;
		}

		public void Clear()
		{
			// チェーンをどんどんハンドルを解放し消していく.
			while ( null != this.head )
			{
				// Each call detaches the current head and returns its successor, so the loop cuts
				// every link one node at a time.
				this.head = this.head.Remove( this.head, null );
			}
		}

		// 実行してみます.
		public void Invoke()
		{
			if ( null == head )
			{
				return;
			}
			// Starts at the newest handler; with only block events pushed, just the head's action
			// runs.
			this.head.OnInvoke();
		}

		// =======================================private section.
		private void Remove( EscalatableEventHandler handler )
		{
			// The chain's Remove returns the new head, which changes only when the head itself is
			// removed.
			if ( null == handler || null == head )
			{
				return;
			}

			{
				StringBuilder str = new StringBuilder();
				str.AppendFormat( "[RemoveHandler]\n" );
			}

			// チェーンせずに削除リストから取り除いてしまう.
			this.head = this.head.Remove( handler );
		}
	}
}
