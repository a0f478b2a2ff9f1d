/*
 * Forwards received current event point items to the current stage select record. The single-item
 * Replace and Respace do the same thing. The list form skips null entries, passes each remaining
 * item in order, and does nothing for a null or empty list.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefEventCurrentItemList
	{
		public static void Replace(NwoItem event_current_item)
		{
			StageSelectRecord.current.SetCurrentEventPoint(event_current_item);
		}

		public static void Respace(NwoItem event_current_item)
		{
			StageSelectRecord.current.SetCurrentEventPoint(event_current_item);
		}
		public static void Replace(List<NwoItem> event_current_item_list)
		{
			if (event_current_item_list.IsNullOrEmpty<NwoItem>())
			{
				return;
			}
			for (int i = 0; i < event_current_item_list.Count; i++)
			{
				NwoItem nwoItem = event_current_item_list[i];
				if (nwoItem != null)
				{
					StageSelectRecord.current.SetCurrentEventPoint(nwoItem);
				}
			}
		}
	}
}
