/*
 * Fills a fixed set of child item icons from a list and shows a coin price. Init collects the
 * ItemIconControl children once and hides them all. The itemList setter fills the first icons in
 * list order and hides the rest. A list longer than the icon set is cut to the number of icons.
 */
namespace Tiger.OutGame
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 引き直し抽選画面控え画面
	/// </summary>
	public class PickupItemControl : MonoBehaviour
	{
		public RectTransform content;
		public ItemIconControl template;
		public Text coinNumber;
		ItemIconControl[] viewItems;

		void Init() {
			if (viewItems == null) {
				viewItems = content.GetComponentsInChildren<ItemIconControl>();
				viewItems.ForEach(a => a.gameObject.SetActive(false));
			}
		}

		public List<Item> itemList { 
			set {
				Init();

				List<Item> newList = value;
				UnityEngine.Debug.LogFormat("PickupItemControl: {0}, {1}", newList.Count, viewItems.Length);
				for (int i = 0; i < viewItems.Length; i++) {
					ItemIconControl control = viewItems[i];
					if (i < newList.Count) {
						Item item = newList[i];
						control.item = item;
						// The icon's count comes from the item's step.
						control.count = item.step;
						control.gameObject.SetActive(true);
					} else {
						control.gameObject.SetActive(false);
					}
				}
			}
		}

		public int coin {
			set {
				coinNumber.text = MessageBuilder.GetPriceMessage(value);
			}
		}
	}
}
