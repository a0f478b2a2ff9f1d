/*
 * Builds one ItemType for each ItemListUI row from 1 to size minus 1, so row 0 is skipped. It then
 * waits for SetScroll(1) and refreshes the table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Msg = Message;
using DBaccessor;

namespace Tiger.OutGame
{
	public class ItemTypeTableControl : GenericTableControl<ItemTypeIconControl, ItemType>
	{
		public IEnumerator LoadData()
		{
			dataList = new List<ItemType>();

			for(int i=1; i<DBaccessor.DB.Instance.ItemListUI.GetSize(); i++)
			{
				dataList.Add(new ItemType(i));
			}

			yield return SetScroll(1);
			Refresh();
		}		
	}
}
