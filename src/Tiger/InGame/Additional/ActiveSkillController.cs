/*
 * ActionGaugeController pairs one action uid with one ActionGauge and forwards gauge calls to it;
 * the action counts as executable when its gauge is full and unlocked. ActiveSkillController keeps
 * a list of these controllers, one per active-skill slot, and offers all-slot and single-slot
 * versions of each operation. Single-slot calls check the index with IsValid. For an index outside
 * the list, they do nothing or return 0, false or Zero.
 */
using System.Collections.Generic;

namespace Tiger.InGame.Additional
{
	public class ActionGaugeController
	{
		private uint actionUid;
		private ActionGauge gauge;

		public uint ActionUid
		{
			get { return actionUid; }
		}
		public brivovio.TBFixedDecimal Rate
		{
			get { return gauge.Normalized; }
		}
		public int LeftCount
		{
			get { return gauge.GetTimeLeft(); }
		}
		public bool IsFull
		{
			get { return gauge.IsFull; }
		}
		public bool IsLocked
		{
			get { return gauge.IsLocked; }
		}
		public bool IsUnlocked
		{
			get { return gauge.IsUnlocked; }
		}
		public bool IsExecutable
		{
			get { return (IsFull && IsUnlocked); }
		}

		public ActionGaugeController(uint actionUid, ActionGauge initializedGauge)
		{
			this.actionUid = actionUid;
			this.gauge = initializedGauge;
		}
		public void Reset()
		{
			gauge.Reset();
		}
		/// <summary>
		/// Reset then Charge, so the gauge ends at the given fraction of its capacity; both steps
		/// leave a locked gauge unchanged.
		/// </summary>
		public void Reset(brivovio.TBFixedDecimal rate)
		{
			gauge.Reset();
			gauge.Charge(rate);
		}
		public void ClockForward(brivovio.TBFixedDecimal second)
		{
			gauge.ClockForward(second);
		}
		public void Charge(brivovio.TBFixedDecimal rate)
		{
			gauge.Charge(rate);
		}
		public void Lose()
		{
			gauge.Lose();
		}
		
		/// <summary>
		/// 増加行動ゲージをロックする。
		/// </summary>
		/// <param name="lockArg">ロック解除要求に必要なパラメータ。</param>
		public void Lock(int lockArg = 0)
		{
			// Defaults to 0; Actor passes its team index when locking the extra gauge.
			gauge.Lock(lockArg);
		}

		/// <summary>
		/// 増加行動ゲージをロック解除する。
		/// </summary>
		public void Unlock()
		{
			gauge.Unlock();
		}
	}


	/// <summary>
	/// <para>アクティブスキルはスロット毎にしっかり管理する</para>
	/// <para>スロットを移動したら、アクションのIDも入れ替える</para>
	/// </summary>

	public class ActiveSkillController
	{
		/// <summary>
		/// A slot index is the position in this list.
		/// </summary>
		private List<ActionGaugeController> controllers = new List<ActionGaugeController>(2);

		public int GetSlotNum
		{
			get { return controllers.Count; }
		}

		public ActiveSkillController(params ActionGaugeController[] controllers)
		{
			for (int i = 0; i < controllers.Length; ++i)
			{
				// Null entries and zero uids are skipped, so slots are compacted: passing A, null,
				// B yields slot 0 = A and slot 1 = B.
				if (null == controllers[i] || 0 == controllers[i].ActionUid)
				{
					continue;
				}
				this.controllers.Add(controllers[i]);
			}
		}

		public bool IsValid(int slotIndex)
		{
			return (0 <= slotIndex && slotIndex < controllers.Count);
		}
		public uint GetActionUid(int slotIndex)
		{
			return (IsValid(slotIndex) ? controllers[slotIndex].ActionUid : 0u);
		}
		/// <summary>
		/// Returns the first slot holding the uid, or -1.
		/// </summary>
		public int FindSlotIndex(uint actionUid)
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				if (actionUid == controllers[i].ActionUid)
				{
					return i;
				}
			}
			return -1;
		}
		public brivovio.TBFixedDecimal GetRate(int slotIndex)
		{
			return (IsValid(slotIndex) ? controllers[slotIndex].Rate : brivovio.TBFixedDecimal.Zero);
		}
		public int GetLeftCount(int slotIndex)
		{
			return (IsValid(slotIndex) ? controllers[slotIndex].LeftCount : 0);
		}
		public bool IsFull(int slotIndex)
		{
			return (IsValid(slotIndex) ? controllers[slotIndex].IsFull : false);
		}
		public bool IsExecutable(int slotIndex)
		{
			return (IsValid(slotIndex) ? controllers[slotIndex].IsExecutable : false);
		}
		public void Reset()
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				controllers[i].Reset();
			}
		}
		/// <summary>
		/// Each slot ends at rechargedRate of its own capacity, for example half full with 0.5.
		/// </summary>
		public void Reset(brivovio.TBFixedDecimal rechargedRate)
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				controllers[i].Reset(rechargedRate);
			}
		}
		public void Reset(int slotIndex)
		{
			if (IsValid(slotIndex))
			{
				controllers[slotIndex].Reset();
			}
		}
		public void Reset(int slotIndex, brivovio.TBFixedDecimal rechargedRate)
		{
			if (IsValid(slotIndex))
			{
				controllers[slotIndex].Reset(rechargedRate);
			}
		}
		public void ClockForward(brivovio.TBFixedDecimal second)
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				controllers[i].ClockForward(second);
			}
		}
		public void ClockForward(int slotIndex, brivovio.TBFixedDecimal second)
		{
			if (IsValid(slotIndex))
			{
				controllers[slotIndex].ClockForward(second);
			}
		}
		public void Charge(brivovio.TBFixedDecimal rate)
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				controllers[i].Charge(rate);
			}
		}
		public void Charge(int slotIndex, brivovio.TBFixedDecimal rate)
		{
			if (IsValid(slotIndex))
			{
				controllers[slotIndex].Charge(rate);
			}
		}
		public void Lose()
		{
			for (int i = 0; i < controllers.Count; ++i)
			{
				controllers[i].Lose();
			}
		}
		public void Lose(int slotIndex)
		{
			if (IsValid(slotIndex))
			{
				controllers[slotIndex].Lose();
			}
		}
		public bool IsLocked(int slotIndex)
		{
			if (!IsValid(slotIndex))
			{
				return false;
			}
			ActionGaugeController controller = controllers[slotIndex];
			return controller.IsLocked;
		}
		public bool IsUnlocked(int slotIndex)
		{
			if (!IsValid(slotIndex))
			{
				return false;
			}
			ActionGaugeController controller = controllers[slotIndex];
			return controller.IsUnlocked;
		}
		/// <summary>
		/// アクティブスキルを使用できないようにロックする。
		/// </summary>
		/// <param name="slotIndex"></param>
		public void Lock(int slotIndex)
		{
			if (IsLocked(slotIndex))
			{
				return;
			}
			controllers[slotIndex].Lock();
		}
		/// <summary>
		/// アクティブスキルの使用ができるようにロックを解除する。
		/// </summary>
		/// <param name="slotIndex"></param>
		public void Unlock(int slotIndex)
		{
			if (IsUnlocked(slotIndex))
			{
				return;
			}
			controllers[slotIndex].Unlock();
		}
		/// <summary>
		/// 今あるスロット全てのロック解除をします。
		/// </summary>
		public void Unlock()
		{
			// Unlock(int) skips slots that are already unlocked.
			for (int i = 0; i < controllers.Count; ++i)
			{
				Unlock(i);
			}
		}
	}
}
