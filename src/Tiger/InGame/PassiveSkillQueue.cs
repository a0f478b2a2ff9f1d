/*
 * Buffers passive actions sent by triggers until the turn logic drains them. Initialize must
 * allocate the queue before Enqueue or MightInterrupts are used, and Cleanup drops it again.
 * Enqueue refuses a null actor or a zero action id.
 */
using System.Collections.Generic;

/*
 * 여러 trigger의 구동으로 인해 발동된 커맨드 리스트
 */
namespace Tiger.InGame
{
	public class PassiveSkillQueue
	{
		private Queue<TurnEscalation.InterruptDesc> queue;

		public PassiveSkillQueue() { }

		public void Initialize()
		{
			queue = new Queue<TurnEscalation.InterruptDesc>( 40 );
		}

		public bool Enqueue( Actor actor, uint actionParamUid )
		{
			if ( null == actor || 0 == actionParamUid )
				return false;

			TurnEscalation.InterruptDesc desc;
			desc = new TurnEscalation.InterruptDesc();
			desc.actor = actor;
			desc.actionUid = actionParamUid;
			queue.Enqueue( desc );
			return true;
		}

		public bool MightInterrupts( IActionInterrupt interruptTo )
		{
			if ( null == interruptTo )
				return false;

			if ( 1 > queue.Count )
				return false;

			// Drains the whole queue and forwards only entries whose actor is still alive. It
			// returns true whenever the queue was non-empty, even if every entry was dropped.
			do
			{
				// 쌓인 패시브 스킬 특수효과 순차 발동
				TurnEscalation.InterruptDesc desc = queue.Dequeue();
				if (desc.actor.IsAlive)
					interruptTo.AddPassive( desc.actor, desc.actionUid );
			} while ( 0 < queue.Count );
			return true;
		}

		public void Clear()
		{
			queue.Clear();
		}

		public void Cleanup()
		{
			queue.Clear();
			queue = null;
		}
	}
}
