/*
 * Shows one required item for a tank conversion: how many the player holds against how many are
 * needed, and whether that is enough. When it is, costItem is built with the item id and amount;
 * otherwise costItem stays null, and a guidance balloon and button let the player trigger the
 * supplied action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{

#pragma warning disable 0649
	/// <summary>
	/// 戦車転換でのアイテム
	/// </summary>
	public class TankGradeUpCost : MonoBehaviour
	{
		public Caltenex.WebNetwork.NwoItem costItem;

		[SerializeField] private ItemIconControl icon;
		[SerializeField] private GameObject naviBalloon;
		[SerializeField] private ButtonAdapter naviButton;

		[SerializeField] private GameObject notEnoughBG;

		private bool enough;

		private UnityEngine.Events.UnityAction pushAction;

		/// <summary>
		/// コストアイテム設定
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="needNum"></param>
		public void SetCostItem(uint itemId, int needNum, UnityEngine.Events.UnityAction action){
			// Cleared first so that a shortfall leaves costItem null.
			costItem = null;
			pushAction = action;

			var item = PlayerStatus.current.itemList.Find(obj=>obj.info.uid == itemId);
			// Example: needing 3 while holding 2 gives false; holding none counts as 0.
			enough = item != null && item.count >= needNum;

			// Returning here also skips building costItem and the shortfall UI below.
			if(icon == null) return;
			icon.SetData(new Item(itemId, 0));

			if(icon.itemNumber == null) return;
			var messageId = enough ? 13073u : 13074u;
			var itemNum = item != null ? item.count : 0;
			icon.itemNumber.text = GetMessage(messageId, itemNum, needNum);

			if(enough){
				costItem = new Caltenex.WebNetwork.NwoItem();
				costItem.item_id = itemId;
				costItem.value = needNum;
			}

			if(notEnoughBG != null){
				notEnoughBG.SetActive(!enough);
			}

			if(naviBalloon != null){
				naviBalloon.SetActive(!enough);
			}

			if(naviButton != null){
				naviButton.interactable = !enough;
			}
		}

		void Start () {
			if(naviButton == null) return;
			naviButton.onClick.AddListener(PushButton);
		}

		/// <summary>
		///ボタン押下処理
		/// </summary>
		void PushButton(){
			// Acts only on a shortfall, matching the button being interactable only then.
			if(enough) return;
			if(pushAction == null) return;
			pushAction();
		}

		string GetMessage(uint id, params object[] args){
			if(id == 0) return null;
			return Message.MessageManager.Instance.GetMessage(id, args);
		}
	}
#pragma warning restore 0649
}
