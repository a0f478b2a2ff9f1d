/*
 * Drives the item list screen. Start waits for the player data and the item type table to load,
 * then shows type 1 and wires the events. Holding or selecting an icon opens the detail dialog for
 * that item, and picking a type refilters the list by that type's ItemUI.
 */
using UnityEngine;
using System.Collections;

namespace Tiger.OutGame
{
	public class ItemListActionControl : MonoBehaviour
	{
		public ItemListTableControl	tableControl;
		public DialogControl		itemDetailDialog;
		public ItemIconControl		itemDetailIcon;
		public ItemTypeTableControl itemTypeTable;

		void Start(){
			StartCoroutine(LoadData());
		}

		IEnumerator LoadData(){
			yield return PlayerStatus.current.LoadData();
			yield return itemTypeTable.LoadData();

			// The listeners are attached only after both loads finish, so no events reach the
			// table before it has data.
			tableControl.OnItemType(1);
			tableControl.onHold.AddListener(OnItemDetail);
			tableControl.onSelect.AddListener(OnItemDetail);
			itemTypeTable.onSelect.AddListener((a)=>tableControl.OnItemType(a.Data.ItemUI));
		}

		void OnItemDetail(ItemIconControl icon){
			itemDetailIcon.item = icon.item;
			itemDetailDialog.Show();
		}
	}
}
