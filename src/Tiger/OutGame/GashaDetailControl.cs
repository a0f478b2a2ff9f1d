/*
 * Fills the gacha detail panel and its draw buttons from a Gasha record. SetGasha is a coroutine
 * that stores the record, waits for its info image through ImageCache and then sets title, period
 * text and the rate button, or clears them all for null. SetGashaButton shows one button per entry
 * in gasha.button, with its cost item, enabled state, cost caption, draw count and limit or
 * remaining-count note.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DBaccessor;
using Message;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class GashaDetailControl : MonoBehaviour
	{
		public Text title;
		public Graphic newIcon;
		public Image infoImage;
		public Text dateText;
		public ButtonAdapter infoButton;

		/// <summary>
		/// Last value passed to SetGasha, null included; exposed read-only through gasha.
		/// </summary>
		private Gasha _gasha;
		public Gasha gasha {
			get {
				return this._gasha;
			}
		}

		public IEnumerator SetGasha(Gasha gasha)
		{
			this._gasha = gasha;
			Debug.Log("SetGasha: " + gasha);
			if (gasha != null)
			{
				// The texts are only set after the image request finishes, so they keep their old
				// content until then.
				yield return ImageCache.SubscribeToImage(this.infoImage, gasha.bundleName, gasha.imageName);
				if (this.title != null)
				{
					this.title.text = gasha.title;
				}
				this.dateText.text = gasha.ToInfinityOrEndTime;
				// The rate button is shown only when rateUrl has content.
				this.infoButton.gameObject.SetActive(!gasha.rateUrl.IsNullOrEmpty());
			}
			else
			{
				this.infoImage.enabled = false;
				if (this.title != null)
				{
					this.title.text = null;
				}
				this.dateText.text = null;
				this.infoButton.gameObject.SetActive(false);
			}
		}

		public void SetGashaButton(Gasha gasha, GashaControl.GashaButton[] gashaButton, string gashaNumUnitStr)
		{
			if (gasha == null) {
				return;
			}
			Debug.LogWarningFormat("SetGashaButton: {0}, {1}", gasha.button.Length, gasha);
			// All items are hidden first so that buttons beyond the count of gasha.button stay
			// hidden; gashaButton needs at least as many entries as gasha.button.
			gashaButton.ForEach(a => a.item.gameObject.SetActive(false));
			for (int i = 0; i < gasha.button.Length; i++)
			{
				var b = gasha.button[i];
				var j = gashaButton[i].item;
				j.gameObject.SetActive(true);
				// A button has a cost display only when its cost item exists with a count above
				// zero.
				var active = (b.cost_item != null && b.cost_item.count > 0);
				if (active)
				{
					var item = b.cost_item;
					Debug.LogWarningFormat("gasha.button[{0}]: {1}, bg={2}", i, b, item.frame_id);
					j.item = item;
					// Drops the first character of the number text when it has more than one.
					if (j.itemNumber != null && j.itemNumber.text.Count() > 1)
					{
						j.itemNumber.text = j.itemNumber.text.Substring(1);
					}
					// Enabled for item group 2 or when Item.IsEnough holds, and only while
					// remain_times is not zero; a negative count still enables it.
					gashaButton[i].gashaButton.interactable = (item.item_group == 2 /* free item */ || Item.IsEnough(item)) && b.data.remain_times != 0;
				}
				if (gashaButton[i].costBase != null)
				{
					gashaButton[i].costBase.SetActive(active);
				}
				if (gashaButton[i].costTitle != null)
				{
					// The caption is left-aligned beside the cost and centred when there is none.
					gashaButton[i].costTitle.alignment = active ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
					// Message 18911 is used in the tutorial, otherwise 14872 for PaidCashPoint and
					// 14873 for any other cost type.
					var msg = (uint)(LocalSaveData.Instance.IsTutorial() ? 18911 :
						(b.cost_type == Gasha.Button.CostType.PaidCashPoint ? 14872 : 14873));
					gashaButton[i].costTitle.text = MessageManager.Instance.GetMessage(msg);
				}
				if (j.itemIcon != null)
				{
					j.itemIcon.gameObject.SetActive(active);
				}
				if (j.miniIcon != null)
				{
					j.miniIcon.gameObject.SetActive(active);
				}
				if (j.itemNumber != null)
				{
					j.itemNumber.gameObject.SetActive(active);
				}
				if (gashaButton[i].numText != null && gashaNumUnitStr != null)
				{
					gashaButton[i].numText.text = gasha.button[i].button_num + gashaNumUnitStr;
				}
				//限定表記
				if (gashaButton[i].limitTextObj != null && gashaButton[i].limitText != null)
				{
					var limitText = string.Empty;
					var limitArea = b != null && b.data.limit_type != 0;

					if (limitArea)
					{
						// A limit_type of 0 means no limit note; text type 0 passes max_times into
						// the message, and other types use the message without arguments.
						var text_type = DB.Instance.GashaLimitType.get_text_type(b.data.limit_type);
						// タイトル設定(ガシャごと限定)
						if (text_type == 0)
						{
							limitText = MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(b.data.limit_type), b.data.max_times);
						}
						else
						{
							//タイトル設定(回数規定)
							limitText = MessageManager.Instance.GetMessage(DBaccessor.DB.Instance.GashaLimitType.get_message_id(b.data.limit_type));
						}
					}

					// 残n回という表記
					var remainTime = (b != null && b.data.remain_times >= 0 && b.data.is_visible_remain_times);
					// The remaining-count note needs remain_times of zero or more and
					// is_visible_remain_times.
					if (remainTime)
					{
						if (limitArea)
						{
							// 改行しておかないとタイトル表記(回数規定)で潰される可能性がある。
							limitText += '\n';
						}
						limitText += MessageManager.Instance.GetMessage(18494, b.data.remain_times);
					}
					gashaButton[i].limitText.text = limitText;
					// The note object is shown when either part has text.
					gashaButton[i].limitTextObj.SetActive(limitArea || remainTime);
				}
			}
		}
	}
}
