/*
 * Holds the current player's go-out slot list. Respace copies the received list, or stores an
 * empty one for null, and UpdateSingle swaps in the slot matched by slot_id, ignoring unknown
 * slots.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefGooutList
	{
		public static void Respace(List<NwoGooutslot> data)
		{
			if (data == null)
			{
				PlayerStatus.current.travleList = new List<NwoGooutslot>();
				return;
			}
			PlayerStatus.current.travleList = new List<NwoGooutslot>(data);
		}

		public static void UpdateSingle(NwoGooutslot data)
		{
			int index = PlayerStatus.current.travleList.FindIndex((NwoGooutslot d) => d.slot_id == data.slot_id);
			if (index != -1)
			{
				PlayerStatus.current.travleList[index] = data;
			}
		}
	}
}
