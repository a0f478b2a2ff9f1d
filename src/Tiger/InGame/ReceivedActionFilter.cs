using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// Drops action requests received again: one an actor already had accepted for the same
	/// action in the same or a later turn.
	/// </summary>
	public class ReceivedActionFilter
	{
		private Dictionary<KeyValuePair<Actor, uint>, long> history = new Dictionary<KeyValuePair<Actor, uint>, long>();

		public bool IsBlock(Actor actor, uint actionUid, long turnCount)
		{
			long acceptedTurn;
			return history.TryGetValue(new KeyValuePair<Actor, uint>(actor, actionUid), out acceptedTurn) && turnCount <= acceptedTurn;
		}

		public void SetHistory(Actor actor, uint actionUid, long turnCount)
		{
			history[new KeyValuePair<Actor, uint>(actor, actionUid)] = turnCount;
		}

		public void Clear()
		{
			history.Clear();
		}
	}
}
