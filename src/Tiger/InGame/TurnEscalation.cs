/*
 * Two ITurnBegin variants advance an actor's active-skill gauge, and its extra gauge if it has
 * one, at turn start. They then refresh the gauge display and let a bot choose its action; the PvP
 * variant uses one shared step and the rival variant uses per-rival rates. TurnEscalation picks
 * who acts next: GetNext serves the oldest queued interrupt first and only otherwise pulls from a
 * picker built over the registered actor list. Each turn is expected to run GetNext, then
 * TurnBegin, which refuses new interrupts, then TurnEnd, which drops the served interrupt and
 * reopens the queue. Initialize must run before Add, Remove or Clear, because it creates the list
 * and picker.
 */
using System.Collections.Generic;
using DBaccessor;
using brivovio;

namespace Tiger.InGame
{
	/// <summary>
	/// 通常ターバトルに準じた進行操作
	/// </summary>
	public class TurnBeginPvPRival : ITurnBegin
	{
		public TurnBeginPvPRival()
		{
		}

		public void OnTurnBegin(Actor actor)
		{
			// One step read from the common key-value table by a fixed key is applied to both
			// gauges.
			var speedDecimal = DB.Instance.CommonKeyValue.FixedValue(20027u);

			actor.ActiveSkill.ClockForward(speedDecimal);
			if (actor.HasExtra) actor.Extra.ClockForward(speedDecimal);
			// The display is refreshed after both gauges have moved, and the bot decision runs
			// last on the updated gauges.
			BattleManager.Instance.Views.FixUI.MightApplyGauges(actor);

			actor.TryBotDecideAction();
		}
	}
	/// <summary>
	/// 通常ターバトルに準じた進行操作
	/// </summary>
	public class TurnBeginRival : ITurnBegin
	{
		private uint rivalUid;


		public TurnBeginRival(uint rivalUid)
		{
			this.rivalUid = rivalUid;
		}

		public void OnTurnBegin(Actor actor)
		{
			BattleRivalParam_accessor rivalParam = DB.Instance.BattleRivalParam;
			// The rates come from the rival parameter table keyed by the uid given at
			// construction; the extra rate is only read when the actor has an extra gauge.
			var seedDecimal = new TBFixedDecimal(rivalParam.get_activeSkillChargeRatePerTurn(rivalUid), true);

			actor.ActiveSkill.Charge(seedDecimal);
			if (actor.HasExtra)
			{
				var seedDecimalExtra = new TBFixedDecimal(rivalParam.get_extraChargeRatePerTurn(rivalUid), true);
				actor.Extra.Charge(seedDecimalExtra);
			}
			BattleManager.Instance.Views.FixUI.MightApplyGauges(actor);

			actor.TryBotDecideAction();
		}
	}

	/// <summary>
	/// ターン進行の操作
	/// </summary>
	public class TurnEscalation : System.IDisposable
	{
		public struct InterruptDesc
		{
			public Actor actor;
			public uint actionUid;
		}

		private TurnActorList actorList;
		private TurnActorPicker picker;
		/// <summary>
		/// Interrupts form a first-in, first-out queue, and index 0 is the one GetNext is currently
		/// serving.
		/// </summary>
		private List<InterruptDesc> interrupts = new List<InterruptDesc>();
		/// <summary>
		/// This is true between TurnBegin and TurnEnd.
		/// </summary>
		private bool isBlockInterrupt = false;



		public TurnEscalation()
		{
		}

		public void Initialize(RoundCounter roundCounter, RoundLimitation optionalRoundLimitter = null)
		{
			if (null == actorList) actorList = new TurnActorList();
			if (null == picker) picker = new TurnActorPicker();

			actorList.Initialize();
			// The picker is initialized after the list because it is built over that list.
			picker.Initialize(actorList, roundCounter, optionalRoundLimitter);

			Clear();
		}

		public void Dispose()
		{
			if (null != interrupts)
			{
				interrupts.Clear();
				interrupts = null;
			}

			if (null != picker)
			{
				picker.Dispose();
				picker = null;
			}

			if (null != actorList)
			{
				actorList.Dispose();
				actorList = null;
			}
		}

		public void Add(Actor actor)
		{
			actorList.Register(actor);
		}

		/// <summary>
		/// Removes the actor from the picker, the list and every queued interrupt except the head of
		/// the turn in progress, which TurnEnd drops, so GetNext cannot hand out an actor that has left.
		/// </summary>
		public void Remove(Actor actor)
		{
			picker.Remove(actor);
			actorList.Remove(actor);
			// While a turn is running, the head entry is protected. For example, with the queue
			// [A, B, A] and the turn blocked, removing A scans only indexes 2 down to 1, which
			// leaves [A, B].
			int keep = (isBlockInterrupt && 0 < interrupts.Count) ? 1 : 0;
			for (int i = interrupts.Count - 1; i >= keep; --i)
			{
				if (Equal(interrupts[i], actor)) interrupts.RemoveAt(i);
			}
		}

		public void Clear()
		{
			picker.Clear();
			actorList.Clear();
			interrupts.Clear();
		}

		/// <summary>
		/// 割り込みの設定を行う
		/// </summary>
		/// <param name="actor"></param>
		/// <param name="actionUid"></param>
		/// <returns>割り込みに対応した	場合はtrue を返す</returns>
		public bool Interrupt(Actor actor, uint actionUid)
		{
			// A request made during a turn is refused, and the caller sees false.
			if (isBlockInterrupt)
			{
				// 割り込みがブロックされている
				return (false);
			}

			// 無効な値をチェック
			if ((null == actor) || (0 == actionUid))
			{
				return (false);
			}

			var newInterrupt = new InterruptDesc();
			newInterrupt.actor = actor;
			newInterrupt.actionUid = actionUid;

			// Entries are appended, so interrupts are served in request order, and the same actor
			// may be queued more than once.
			interrupts.Add(newInterrupt);

			return (true);
		}

		public Actor GetNext(out uint actionUid)
		{
			// An actionUid of 0 marks a regular turn from the picker; Interrupt never queues 0.
			actionUid = 0u;

			// 割り込み対応
			if (0 < interrupts.Count)
			{
				// The head is not removed here, so repeated calls return the same interrupt until
				// TurnEnd.
				actionUid = interrupts[0].actionUid;
				return (interrupts[0].actor);
			}

			return picker.Pull();
		}

		public void TurnBegin()
		{
			isBlockInterrupt = true;
		}

		public void TurnEnd(Actor actor)
		{
			// 割り込み用情報の削除
			if (0 < interrupts.Count)
			{
				// Removing the head lets the next GetNext move to the following interrupt or fall
				// back to the picker.
				interrupts.RemoveAt(0);
			}

			isBlockInterrupt = false;
		}

		/// <summary>
		/// 非死亡の離脱者を整理する
		/// </summary>
		public void Cleanup()
		{
			picker.Cleanup();
		}

		private static bool Equal(InterruptDesc desc, Actor actor)
		{
			return (desc.actor == actor);
		}
	}
}
