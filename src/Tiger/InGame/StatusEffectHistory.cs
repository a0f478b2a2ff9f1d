/*
 * Keeps a per-actor queue of status-effect results plus per-command marks. Enqueue adds results
 * and counts each one that is not Remove as visualized. MarkOnCommandEnd records how many
 * visualized results were added since the previous mark, tagged with the command's action def uid.
 * Directions then pull marks with GetMarkedVisualizeCount and results with Dequeue. HistoryElem is
 * a struct, so each method edits a copy and writes it back into the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame
{
	public class StatusEffectHistory
	{
		private struct HistoryElem
		{
			public Queue<StatusEffectResult> resultQueue;
			public Queue<CommandMark> commandVisulizeCountQueue;
			public int visualizeCount;
			/// <summary>
			/// Snapshot of visualizeCount taken at the previous mark, used as the base for the next
			/// mark's count.
			/// </summary>
			public int lastVisualizeCount;
		}

		private Dictionary<Actor, HistoryElem> results = new Dictionary<Actor, HistoryElem>();

		public StatusEffectHistory()
		{
		}

		public void Clear()
		{
			this.results.Clear();
		}

		public int GetCount(Actor who)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				return 0;
			}

			return value.resultQueue.Count;
		}

		public int GetVisualizeCount(Actor who)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				return 0;
			}

			return value.visualizeCount;
		}

		public void Enqueue(Actor who, StatusEffectResult result)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				value = this.Register(who);
			}
			
			value.resultQueue.Enqueue(result);

			// Remove results are queued but not counted, since they chain into the next result.
			if (!result.CanWhileNext())
			{
				++value.visualizeCount;
			}

			// Required because value is a struct copy; without this the count change would be
			// lost.
			this.results[who] = value;
		}

		public StatusEffectResult Dequeue(Actor who)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				return new StatusEffectResult();
			}

			// Queue.Dequeue throws when the actor is registered but its queue is empty.
			StatusEffectResult result = value.resultQueue.Dequeue();
			if (!result.CanWhileNext())
			{
				--value.visualizeCount;
			}

			this.results[who] = value;
			return result;
		}

		// ターン終了時にどのActionでどれだけ進んだか記録を行い、
		// Directionで使用出来るようにする
		public void MarkOnCommandEnd(Actor who, uint commandActionDefUid)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				value = this.Register(who);
			}

			var mark = new CommandMark();
			mark.actionDefUid = commandActionDefUid;
			// Example: visualizeCount 5 and lastVisualizeCount 2 give a mark of 3, and last
			// becomes 5.
			mark.visualizeCount = value.visualizeCount - value.lastVisualizeCount;
			value.commandVisulizeCountQueue.Enqueue(mark);

			value.lastVisualizeCount = value.visualizeCount;
			this.results[who] = value;
		}

		public CommandMark GetMarkedVisualizeCount(Actor who)
		{
			HistoryElem value;
			if (!this.results.TryGetValue(who, out value))
			{
				return new CommandMark();
			}

			if (0 >= value.commandVisulizeCountQueue.Count)
			{
				// An actor with no pending marks gets an empty mark with uid 0 and count 0.
				return new CommandMark() { actionDefUid = 0, visualizeCount = 0 };
			}

			CommandMark dest = value.commandVisulizeCountQueue.Dequeue();
			this.results[who] = value;

			return dest;
		}
		
		private HistoryElem Register(Actor who)
		{
			HistoryElem value;

			value.resultQueue = new Queue<StatusEffectResult>();
			value.commandVisulizeCountQueue = new Queue<CommandMark>();
			value.lastVisualizeCount = 0;
			value.visualizeCount = 0;

			this.results.Add(who, value);
			return value;
		}
	}

	public static class StatusEffectResultExtensions
	{
		public static bool CanWhileNext(this StatusEffectResult self)
		{
			// True only for Remove, meaning the result chains to the next one without using a
			// visualize slot.
			return self.condition == StatusEffectResult.Condition.Remove;
		}

		public static bool IsRemove(this StatusEffectResult self)
		{

			return self.condition == StatusEffectResult.Condition.Clear || self.condition == StatusEffectResult.Condition.Remove;
		}

		public static bool IsSuccess(this StatusEffectResult self)
		{
			// Clear counts as both a success and a removal.
			return self.condition == StatusEffectResult.Condition.Success || self.condition == StatusEffectResult.Condition.Clear;
		}
	}
}
