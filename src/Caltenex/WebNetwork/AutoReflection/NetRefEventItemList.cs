/*
 * Forwards received items to the stage select record as cumulative event points, one at a time or
 * from a list in order; the list form skips null entries and does nothing for a null or empty
 * list.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefEventItemList
	{
		public static void Replace(NwoItem event_item)
		{
			StageSelectRecord.current.SetCumulativeEventPoint(event_item);
		}

		public static void Respace(NwoItem event_item)
		{
			StageSelectRecord.current.SetCumulativeEventPoint(event_item);
		}
		public static void Replace(List<NwoItem> event_item_list)
		{
			if (event_item_list.IsNullOrEmpty<NwoItem>())
			{
				return;
			}
			for (int i = 0; i < event_item_list.Count; i++)
			{
				NwoItem nwoItem = event_item_list[i];
				if (nwoItem != null)
				{
					StageSelectRecord.current.SetCumulativeEventPoint(nwoItem);
				}
			}
		}
	}
}
