/*
 * Gathers the command units produced by passive skills and turns them into UI reaction
 * descriptions. Add and Remove edit the unit list. ConvertReactions rebuilds the reaction queue
 * from it, skipping null units. Consumers then read GetCount and Pop until the queue is empty. The
 * stubbed class fills the same queue with two fixed entries for the UI manager.
 */
using System.Collections.Generic;
using Tiger.InGame.Directions;

/*
 * 패시브 스킬이 발생한 Reaction 모음
 */
namespace Tiger.InGame
{
	/*
	 * 패시브 스킬 reaction을 참조하기 위한 객체
	 */
	public class PassiveReactionList : IReceivePassiveReaction
	{
		private List<BattleCommandUnit> units = new List<BattleCommandUnit>( 160 );
		private Queue<DirectionUtility.ReactionUIDesc> reactions = new Queue<DirectionUtility.ReactionUIDesc>( 160 );

		public PassiveReactionList() {}

		public void Add( BattleCommandUnit unit )
		{
			units.Add( unit );
		}

		public void Remove( BattleCommandUnit unit )
		{
			units.Remove( unit );
		}

		/// <summary>
		/// Clears only the units; reactions already converted stay queued until popped or rebuilt.
		/// </summary>
		public void Clear()
		{
			units.Clear();
		}

		public void ConvertReactions()
		{
			BattleCommandUnit target = null;
			// Emptied first, so each conversion reflects only the current units and never appends
			// to old results.
			reactions.Clear();

			DirectionUtility.ReactionUIDesc reactionDesc = new DirectionUtility.ReactionUIDesc();
			for ( int i = 0; i < units.Count; ++i )
			{
				target = units[i];
				if ( null == target )
					continue;

				reactionDesc.amount = target.Value;
				reactionDesc.actionDefUid = target.RootCommand.ActionDefUid;
				reactionDesc.reactionType = DirectionUtility.GetReactionType( target );
				reactionDesc.isHit = target.IsHit;
				reactions.Enqueue( reactionDesc );
			}
		}

		public int GetCount()
		{
			return reactions.Count;
		}

		/// <summary>
		/// Dequeue throws InvalidOperationException on an empty queue, so callers should check
		/// GetCount first.
		/// </summary>
		public DirectionUtility.ReactionUIDesc Pop()
		{
			return reactions.Dequeue();
		}
	}

	/*
	 * UI Manager에 사용되는 IReceivePassiveReaction
	 */
	public class StubbedPassiveReactionList : IReceivePassiveReaction
	{
		private Queue<DirectionUtility.ReactionUIDesc> reactions = new Queue<DirectionUtility.ReactionUIDesc>( 160 );

		public StubbedPassiveReactionList() {}

		public void CreateDummy()
		{
			DirectionUtility.ReactionUIDesc reactionDesc = new DirectionUtility.ReactionUIDesc();

			reactionDesc.amount = 0;
			reactionDesc.actionDefUid = 1012u;
			reactionDesc.reactionType = UI.ReactionType.Default;
			reactionDesc.isHit = true;
			reactions.Enqueue( reactionDesc );

			reactionDesc.amount = 0;
			reactionDesc.actionDefUid = 1113u;
			reactionDesc.reactionType = UI.ReactionType.Default;
			reactionDesc.isHit = true;
			reactions.Enqueue( reactionDesc );
		}

		public void Clear()
		{
			reactions.Clear();
		}

		public int GetCount()
		{
			return reactions.Count;
		}

		public DirectionUtility.ReactionUIDesc Pop()
		{
			return reactions.Dequeue();
		}
	}
}
