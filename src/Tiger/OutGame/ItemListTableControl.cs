/*
 * Fills the table with the current player's items that Item.FilterByType accepts for the given
 * type, sets maxSize to that count, then restarts SetScroll(1).
 */
using UnityEngine;
using Tiger.Common;
using Caltenex.WebNetwork;
using Message;
using UniRx;

namespace Tiger.OutGame
{

	public class ItemListTableControl : GenericTableControl<ItemIconControl, Item> {

		public void OnItemType( int itemType ){
			dataList = PlayerStatus.current.itemList.FindAll( (a)=>Item.FilterByType(a, itemType) );
			maxSize = dataList.Count;
			OnLayout();
		}

		public void OnLayout(){
			base.StartCoroutine(SetScroll(1));
		}
	}
}
