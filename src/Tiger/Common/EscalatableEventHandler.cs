/*
 * Singly linked chain of handlers, each wrapping an IEscalatableEvent. OnInvoke runs this node's
 * event and passes control on only when the event returns true, so a false result or a null event
 * ends the chain. Remove walks the chain recursively and relinks the predecessor around the
 * target.
 */
using UnityEngine;
namespace Tiger.Common
{
	/// <summary>
	/// プリプロセッサによるハンドル.
	/// </summary>
	/// <remarks>【仕様】
	/// このイベントハンドラチェーンは
	/// Nullの場合もあるクラスメンバを同じ名称でチェーンして上書きせず、
	/// 以前のデータに付与して保持する。
	/// </remarks>
	public class EscalatableEventHandler
	{
		protected IEscalatableEvent eventEntity;
		protected EscalatableEventHandler next;

		public EscalatableEventHandler( IEscalatableEvent eventEntity )
		{
			this.eventEntity = eventEntity;
		}

		private bool IsEndPoint
		{
			get { return ( null == next ); }
		}

		/// <summary>
		/// Returns the new next node, not this one, so calls can be chained along the list.
		/// </summary>
		public EscalatableEventHandler SetNext( EscalatableEventHandler next )
		{
			this.next = next;
			return this.next;
		}

		/// <remarks>【仕様】
		/// このイベントハンドラチェーンは
		/// Nullの場合もあるクラスメンバを同じ名称でチェーンして上書きせず、
		/// ハンドラオブジェクト自体を削除する場合に用いられる。
		/// </remarks>
		/// <param name="target">Target.</param>
		/// <param name="prev">Next.</param>
		public EscalatableEventHandler Remove( EscalatableEventHandler target, EscalatableEventHandler prev = null )
		{
			if ( null == target )
			{
				return this;
			}

			// A matching node is detached; with prev the predecessor is linked to the successor
			// and returned, otherwise the successor is returned as the new head. Example: for
			// A→B→C, A.Remove(B) links A to C and returns A.
			if ( this == target )
			{
				EscalatableEventHandler p = this.next;
				this.SetNext( null );
				if ( null != prev )
				{
					prev.SetNext( p );
					return prev;
				}
				return p;
			}
			else
			{
				if ( null != this.next )
				{//次に渡す前に今のをセットアップする必要がある.
					EscalatableEventHandler n = this.next.Remove( target, this );
					if ( null != n && null != prev )
					{
						prev.SetNext( n );
					}
				}
			}

			return ( null != prev ) ? prev : this;
		}

		public virtual void OnInvoke()
		{
			bool res = false;
			if ( null != eventEntity )
			{
				res = eventEntity.OnInvoke();
			}
			// A null or false-returning event stops propagation here.
			if ( res && null != next )
			{
				// 実行します.
				next.OnInvoke();
			}
		}
	}
}
