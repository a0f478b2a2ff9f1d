/*
 * Switches a scroll list by tab. Each tab change scrolls back to the top, shows the
 * PresentItemControl children only on tab 0, and shows the empty label on every other tab.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using Tiger.Common;
using UniRx;

namespace Tiger.OutGame
{
	public class ItemListControl : MonoBehaviour
	{
		public ToggleBag	itemTab;
		public UI.ScrollRect itemView;
		public PresentItemControl itemTemplate;
		public UI.Text		itemEmpty;

		PresentItemControl[]	itemList;

		void Start()
		{
			// The children are collected once here, without inactive objects, so entries added or
			// inactive at this point are never toggled.
			itemList = itemView.content.GetComponentsInChildren<PresentItemControl>();
			itemTab.index.Subscribe(OnItemTab);
		}

		void OnItemTab(int index){
			itemView.verticalNormalizedPosition = 1;
			itemList.ForEach( (a)=>a.gameObject.SetActive(index==0) );
			itemEmpty.gameObject.SetActive(index!=0);
		}
	}
}
