/*
 * Keeps the current player's item list in step with server data and recomputes the observable coin
 * value from coinCount after every change that reaches the list. Update overwrites known items,
 * Add increases their amounts and Replace rebuilds the whole list; Update and Add append item ids
 * that are not yet held.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefItemList
	{
		public static void Update(List<NwoItem> data)
		{
			if (data.IsNullOrEmpty<NwoItem>())
			{
				return;
			}
			
			NetRefItemList.Update(data.ToArray());
		}

		public static void Update(params NwoItem[] data)
		{
			if (data.IsNullOrEmpty<NwoItem>())
			{
				return;
			}
			if (PlayerStatus.current.itemList == null)
			{
				PlayerStatus.current.itemList = new List<Item>();
			}
			for (int i = 0; i < data.Length; i++)
			{
				NwoItem itemData = data[i];
				if (itemData != null)
				{
					int index = PlayerStatus.current.itemList.FindIndex((Item item) => item.item_id == itemData.item_id);
					if (index == -1)
					{
						PlayerStatus.current.itemList.Add(new Item(itemData));
					}
					else
					{
						// The existing Item keeps its place in the list; only its data object is
						// swapped for the received one.
						PlayerStatus.current.itemList[index].data = itemData;
					}
				}
			}
			PlayerStatus.current.coin.Value = PlayerStatus.current.coinCount;
		}

		public static void Add(List<NwoItem> data)
		{
			if (data.IsNullOrEmpty<NwoItem>())
			{
				return;
			}
			if (PlayerStatus.current.itemList == null)
			{
				PlayerStatus.current.itemList = new List<Item>();
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoItem nwoItem = data[i];
				if (nwoItem != null)
				{
					uint target_id = nwoItem.item_id;
					int index = PlayerStatus.current.itemList.FindIndex((Item item) => item.item_id == target_id);
					if (index == -1)
					{
						PlayerStatus.current.itemList.Add(new Item(nwoItem));
					}
					else
					{
						// Amounts accumulate: data.value and count are each raised by the received
						// value, so an item at 5 that receives 3 ends at 8.
						PlayerStatus.current.itemList[index].data.value += nwoItem.value;
						PlayerStatus.current.itemList[index].count += nwoItem.value;
					}
				}
			}
			PlayerStatus.current.coin.Value = PlayerStatus.current.coinCount;
		}

		public static void Replace(List<NwoItem> item_list)
		{
			PlayerStatus.current.itemList = (from a in item_list
											 select new Item(a)).ToList<Item>();
			PlayerStatus.current.coin.Value = PlayerStatus.current.coinCount;
		}
	}
}
