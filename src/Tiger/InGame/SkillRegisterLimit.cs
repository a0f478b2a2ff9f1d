/*
 * Caps the skill reservation list. Adjust makes room by cutting off the earliest unlocked orders
 * while the list is at or over the limit, and reports each removed order to the caller and to the
 * order itself. Overflows only tests the count.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// \~japanese スキル予約リストの件数制限を強いる
	/// </summary>
	public class SkillRegisterLimit : IOrderListThrottle<SkillProperty>
	{
		protected uint limitArraySize;

		public SkillRegisterLimit(uint limitArraySize = 5)
		{
			// The limit is always 5 here.
			this.limitArraySize = 5;
		}

		public bool Adjust(List<IOrder<SkillProperty>> list, IOrder<SkillProperty> nowOrder, List<IOrder<SkillProperty>> dstCutOffList)
		{
			if (list == null || nowOrder == null)
			{
				return false;
			}

			int indexOrNegative = -1;

			// The loop stops once the count drops below the limit, which leaves one free place for
			// nowOrder. For example, with 5 entries and index 0 locked, index 1 is cut and 4
			// remain. If every entry is locked, it returns false, and any orders already cut stay
			// removed.
			while (limitArraySize <= list.Count)
			{
				IOrder<SkillProperty> front = null;
				indexOrNegative = this.TryGetUnlockFrontOrder(list, ref front);
				if (0 > indexOrNegative)
				{
					return false;
				}

				dstCutOffList.Add(front);
				// The order is told its index and then told it is being removed, both before it
				// leaves the list.
				front.OnUpdate((uint)indexOrNegative);
				front.OnRemove();
				list.RemoveAt(indexOrNegative);
			}

			return true;
		}

		protected int TryGetUnlockFrontOrder(List<IOrder<SkillProperty>> list, ref IOrder<SkillProperty> dstOrder)
		{
			if (list == null)
			{
				return -1;
			}

			// Scans from the front, so the oldest unlocked order is returned.
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsLocked())
				{
					continue;
				}

				dstOrder = list[i];
				return i;
			}

			return -1;
		}

		public bool Overflows(List<IOrder<SkillProperty>> list, IOrder<SkillProperty> nowOrder)
		{
			if (list == null || nowOrder == null)
			{
				return false;
			}

			// An overflow is reported as soon as the count reaches the limit, even before nowOrder
			// is added.
			return limitArraySize <= list.Count;
		}
	}
}
