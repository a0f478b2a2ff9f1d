/*
 * Table of ItemStepControl rows for choosing item amounts. SetItems installs the data, clears
 * every step and lays out the page. Each row's step change passes through OnSelect, which keeps
 * selectedList in sync and fires the value-changed event.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using Caltenex.WebNetwork;
using Message;
using UniRx;
using System.Linq;

namespace Tiger.OutGame
{

	public class ItemTableControl : GenericTableControl<ItemStepControl, Item> {

		public void SetItems(List<Item> items){
			dataList = items;
			onSelect.AddListener(OnSelect);
			Debug.LogFormat("ItemTableControl: {0}, {1}", PlayerStatus.current.itemMode, dataList.Count );
			OnClear();
			StartCoroutine(SetPage());
		}

		void OnSelect(ItemStepControl icon)
		{
			Debug.LogWarningFormat("OnSelect: [{0}] {1}", PlayerStatus.current.itemMode, icon.Step);
			Item item = icon.item;
			Debug.LogFormat("OnSelect: {0}, {1}/{2}", item, selectedList.Count, selectedMax);
				// An item stays in selectedList exactly while its step is positive, and is never
				// added twice.
				if(item.step > 0){
					if(!selectedList.Contains(item))
						selectedList.Add(item);
				}else{
					selectedList.Remove(item);
				}
				FireValueChanged();
		}

		protected override void RenumberIcon() {
			Debug.Log("RenumberIcon");
			StartCoroutine(renumberIconCoroutine());
		}
		/// <summary>
		/// Renumbering waits for the page to be laid out, so the base class works on rows that are
		/// already filled.
		/// </summary>
		IEnumerator renumberIconCoroutine(){
			yield return StartCoroutine(SetPage());
			base.RenumberIcon();
		}

		/// <summary>
		/// Steps are reset on the rows, on the table data and on every player item, so no earlier
		/// choice survives the base clear.
		/// </summary>
		public override void OnClear(){
			Debug.Log("OnClear: " + this);
			iconList.ForEach((a)=>a.Step = 0);
			dataList.ForEach((a)=>a.step=0);
			PlayerStatus.current.itemList.ForEach((a)=>a.step=0);
			base.OnClear();
		}
    }
}
