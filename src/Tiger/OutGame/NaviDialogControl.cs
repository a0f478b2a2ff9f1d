/*
 * Shows a dialog for one item: its icon, name, description, how many the player holds against how
 * many are needed, and a navigation action chosen by the item's navi_type. Show fills the view and
 * opens the dialog, but rebuilds the item visuals only when the item uid changes. OnResult is
 * reached in two ways: by clicking the stage banner, or by closing the dialog with its alert
 * button. It then either changes scene or loads the StageDetail scene through the LayerControl
 * added in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DBaccessor;
using UniRx;
using Message;
using Tiger.OutGame.StageSelect;

namespace Tiger.OutGame
{
	public class NaviDialogControl : MonoBehaviour
	{
		[SerializeField]
		private Image itemIcon;

		[SerializeField]
		private Text itemName;

		[SerializeField]
		private Text itemNumText;

		[SerializeField]
		private DialogControl dialog;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private StageIconControl stageIcon;

		[SerializeField]
		private Text nonStageLabel;

		[SerializeField]
		private Transform stageBannerStage;

		/// <summary>
		/// Created in Start, not serialized; StageDetail loads its scene through it.
		/// </summary>
		private LayerControl _stageDetail;

		/// <summary>
		/// Uid of the item on display. Show compares against it and skips rebuilding the icon,
		/// texts, button and banner when the same item is shown again. Starts at 0.
		/// </summary>
		private uint itemUid;

		private void Start()
		{
			this._stageDetail = base.gameObject.AddComponent<LayerControl>();
			this._stageDetail.sceneName = "StageDetail";
			this.stageIcon.Button.onClick.AddListener(new UnityAction(this.OnResult));
			if (this.dialog != null)
			{
				this.dialog.onClose.AddListener(new UnityAction<DialogControl>(this.OnClose));
			}
		}

		/// <summary>
		/// Prefers the player's own Item for this id so its count is shown. If the list is null or
		/// empty, or has no match, a new Item is built from the DB ItemInfo entry.
		/// </summary>
		public void Show(uint itemId, uint needNum = 0u)
		{
			Item item = null;
			if (!PlayerStatus.current.itemList.IsNullOrEmpty<Item>())
			{
				item = PlayerStatus.current.itemList.Find((Item a) => a.info.uid == itemId);
			}
			if (item == null)
			{
				item = new Item(DB.Instance.ItemInfo[itemId]);
			}
			this.Show(item, needNum);
		}

		public void Show(Item setItem, uint needNum = 0u)
		{
			if (this.itemUid != setItem.info.uid)
			{
				this.itemUid = setItem.info.uid;
				ImageCache.SubscribeToImage(this.itemIcon, setItem.icon, false).AddTo(this);
				if (this.itemName != null)
				{
					this.itemName.text = setItem.name;
				}
				this.dialog.messageText.text = setItem.detailText;
				uint navi_type = setItem.info.navi_type;
				uint buttonLabel = DB.Instance.ItemNavi.get_buttonLabel(navi_type);
				// 10 enables the alert button outright. 30 and 40 let HomeControl set its unlock
				// state from the matching home button. 0, 20 and any other value hide it; type 20
				// uses the stage banner instead.
				switch (navi_type)
				{
				case 0u:
				case 20u:
				default:
					this.dialog.alertButton.gameObject.SetActive(false);
					break;
				case 10u:
					this.dialog.alertButton.gameObject.SetActive(true);
					this.dialog.alertButton.targetButton.interactable = true;
					this.dialog.alertButton.buttonLabel.text = MessageManager.Instance.GetMessage(buttonLabel);
					break;
				case 30u:
					this.dialog.alertButton.gameObject.SetActive(true);
					HomeControl.SetButtonUnlockState(this.dialog.alertButton, HomeControl.HomeButton.Multi);
					this.dialog.alertButton.buttonLabel.text = MessageManager.Instance.GetMessage(buttonLabel);
					break;
				case 40u:
					this.dialog.alertButton.gameObject.SetActive(true);
					HomeControl.SetButtonUnlockState(this.dialog.alertButton, HomeControl.HomeButton.Shrine);
					this.dialog.alertButton.buttonLabel.text = MessageManager.Instance.GetMessage(buttonLabel);
					break;
				}
				// When no banner is made, nonStageLabel shows instead. Its text comes from the DB,
				// or stays cleared when the id is 0.
				bool hasBanner = this.CreateBanner(setItem.info.navi_type, DB.Instance.ItemInfo.get_navi_stage(this.itemUid));
				if (this.nonStageLabel != null)
				{
					this.nonStageLabel.gameObject.SetActive(!hasBanner);
					this.nonStageLabel.text = null;
					uint navi_not_have_stage_text = DB.Instance.ItemInfo.get_navi_not_have_stage_text(this.itemUid);
					if (navi_not_have_stage_text != 0u)
					{
						this.nonStageLabel.text = MessageManager.Instance.GetMessage(navi_not_have_stage_text);
					}
				}
			}
			// Runs on every call, even for an unchanged item, so showing the same item again still
			// refreshes the held count.
			this.SetNum((uint)setItem.count, needNum);
			if (!this.dialog.isActiveAndEnabled)
			{
				this.dialog.Show();
			}
		}

		/// <summary>
		/// Hides the icon first so a previous item's banner never lingers. Returns true only after
		/// showing the icon for navi_type 20 with a positive stage id that StageSelectRecord finds.
		/// The icon's button is clickable only when stage.EnableSortie is true.
		/// </summary>
		private bool CreateBanner(uint navi_type, uint stage_id)
		{
			if (this.stageIcon == null)
			{
				return false;
			}
			this.stageIcon.gameObject.SetActive(false);
			if (stage_id <= 0u)
			{
				return false;
			}
			if (navi_type != 20u)
			{
				return false;
			}
			Stage stage = StageSelectRecord.current.GetStage(stage_id, true);
			if (stage == null)
			{
				return false;
			}
			this.stageIcon.gameObject.SetActive(true);
			this.stageIcon.SetData(stage);
			this.stageIcon.Button.interactable = stage.EnableSortie;
			return true;
		}

		private void OnResult()
		{
			// Reads navi_type from the DB by the stored uid, so it follows the last item passed to
			// Show. Values without a case do nothing.
			uint navi_type = DB.Instance.ItemInfo.get_navi_type(this.itemUid);
			switch (navi_type)
			{
			case 10u:
				HeaderControl.ClearState();
				GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003u, 15082u, true, 15f, 100f, null);
				break;
			case 20u:
				base.StartCoroutine(this.StageDetail());
				break;
			case 30u:
				HeaderControl.ClearState();
				GameControl.GotoScene("MultiMain", true, true, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
				break;
			case 40u:
				HeaderControl.ClearState();
				GameControl.GotoScene("Walk", true, true, false, HeaderControl.StaminaType.Stamina, 1u, 15097u, true, 15f, 100f, null);
				break;
			}
		}

		private IEnumerator StageDetail()
		{
			// Uses the stage bound to the banner by CreateBanner; a RemainTime of 0 opens nothing.
			// Otherwise it waits for the scene to load, then activates and opens its root
			// StageDetailControl.
			Stage stage = this.stageIcon.Data;
			if (stage.RemainTime == 0)
			{
				yield break;
			}
			yield return this._stageDetail.Load<StageDetailControl>(null);
			StageDetailControl detail = this._stageDetail.GetRootComponent<StageDetailControl>();
			detail.gameObject.SetActive(true);
			yield return detail.Open(stage, null);
			yield break;
		}

		private void SetNum(uint haveNum, uint needNum)
		{
			if (this.itemNumText == null)
			{
				return;
			}
			// With the default needNum of 0, the first id is always chosen. For example, have 3
			// and need 5 picks 13062u, while have 5 and need 5 picks 13061u.
			uint messageId = (haveNum >= needNum) ? 13061u : 13062u;
			this.itemNumText.text = MessageManager.Instance.GetMessage(messageId, new object[]
			{
				haveNum,
				needNum
			});
		}

		/// <summary>
		/// Acts only when the dialog closed through its alert button and GameControl does not block
		/// this object.
		/// </summary>
		private void OnClose(DialogControl dialog)
		{
			if (dialog == null || dialog.result != DialogControl.DialogResult.Alert)
			{
				return;
			}
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			this.OnResult();
		}
	}
}
