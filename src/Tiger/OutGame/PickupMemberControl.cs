/*
 * Shows selected cards in a fixed set of child card icons, along with a coin price. Init runs from
 * Start or from the first selectedList set, whichever comes first. It collects the children again
 * whenever the array is empty. The setter fills icons in list order and hides the rest.
 */
namespace Tiger.OutGame
{
	using System.Collections.Generic;
	using DBaccessor;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 引き直し抽選画面控え画面
	/// </summary>
	public class PickupMemberControl : MonoBehaviour
	{
		public RectTransform content;
		public CardIconControl template;
		public Text cointNumber;

		public CardIconControl[] viewItems;

		void Init() {
			if (viewItems != null && viewItems.Length > 0) {
				return;
			}
			viewItems = content.GetComponentsInChildren<CardIconControl>();
			viewItems.ForEach(a => a.gameObject.SetActive(false));
		}

		void Start() {
			Init();
		}

		public int coin {
			set {
				cointNumber.text = MessageBuilder.GetPriceMessage(value);
			}
		}

		public List<Card> selectedList {
			set {
				Init();

				List<Card> newList = value;
				UnityEngine.Debug.Log("PickupMemberControl: " + newList.Count);
				for (int i = 0; i < viewItems.Length; i++) {
					CardIconControl control = viewItems[i];
					if (i < newList.Count) {
						Card card = newList[i];
						control.card = card;
						control.gameObject.SetActive(true);
					} else {
						control.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
