/*
 * Shows a list of items in a table; when an item icon is selected, copies that item's icon, name
 * and detail text into a detail dialog and opens it.
 */
using DBaccessor;
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class StageDetailItemTable : GenericTableControl<ItemIconControl, Item>
    {
        [Header("ItemDetail Dialog")]
        [SerializeField] private DialogControl itemDialog = default;
        [SerializeField] private ItemIconControl itemIcon = default;
        [SerializeField] private Text itemName = default;
        [SerializeField] private Text itemNote = default;

        private void Start()
        {
            onSelect.AddListener(OnSelect);
        }

        /// <summary>
        /// Replaces the whole data list, then waits for SetScroll with ratio 1 to finish before the
        /// coroutine ends.
        /// </summary>
        public IEnumerator SetItemList(List<Item> list)
        {
            dataList = list;
            yield return SetScroll(1f);
        }

        private void OnSelect(ItemIconControl icon)
        {
            if (icon == null)
            {
                return;
            }

            var item = icon.item;

            // Each dialog reference is optional; unset ones are skipped and the rest are still
            // filled.
            if (itemIcon)
            {
                itemIcon.SetData(item);
            }

            if (itemName)
            {
                itemName.text = item.name;
            }

            if (itemNote)
            {
                itemNote.text = item.detailText;
            }

            if (itemDialog)
            {
                itemDialog.Show();
            }
        }
    }
}
