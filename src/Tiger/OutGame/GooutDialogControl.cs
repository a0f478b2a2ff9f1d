/*
 * Runs the outing dialogs: starting an outing by spending an item, cancelling one, ending one
 * early for cash, and asking to continue. Each public coroutine turns on its own panel object,
 * picks the visible buttons with SetDialog, hooks a click handler, waits in PlayDialog until the
 * dialog closes, then unhooks the handler and hides the panel. A click starts a server-call
 * coroutine held in okCoroutine, so repeat clicks are ignored until it ends. When the call ends,
 * the coroutine sets pushOk and calls the refresh delegate stored by Setup with the slot id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using AssetBundles;

namespace Tiger.OutGame
{
	public class GooutDialogControl : MonoBehaviour
	{
		/// <summary>
		/// Called with the slot id after a departure, cancel or forced-end call finishes.
		/// </summary>
		public delegate void UpdateFunc(int id = 0);

		[Space]
		public GameObject departureObj = null;
		public GameObject departureShopObj = null;
		[Space]
		public GameObject cancelObj = null;
		[Space]
		public GameObject forseEndObj = null;
		public GameObject forseEndShopObj = null;
		[Space]
		public GameObject continueObj = null;

		[Space]
		public Text[] haveCashText = null;
		public Text[] consumptionText = null;
		public Text[] cashText = null;
		[Space]
		public Text[] haveItemText = null;
		public Text[] consumptionItemText = null;
		[Space]
		public Image[] cashImage = null;
		public Image[] itemImage = null;


		[Space]
		public DialogControl confirmDialog = null;
		public DialogControl resultDialog = null;
		public BlockerControl blocker = null;


		[Space,SerializeField]
		private Color textBaseColor = Color.black;
		[SerializeField]
		private Color textErrorColor = Color.black;

		/// <summary>
		/// Shared by the entry coroutines and the click handlers, which read it only when the click
		/// happens, so it must be set before the dialog is shown.
		/// </summary>
		private GooutListData target = null;
		private int unlockTaget = 0;
		private int haveCash = 0;
		private int consumption = 0;
		private int itemNum = 0;
		/// <summary>
		/// Reset to false at the start of each PlayDialog. It becomes true through PushOkFunc or
		/// when a server call finishes, and callers read it after the dialog closes to choose a
		/// follow-up step.
		/// </summary>
		public bool pushOk { get; protected set; }

		private UpdateFunc updateList = null;
		/// <summary>
		/// Non-null while a server call runs. It blocks re-entry in the click handlers, and
		/// PlayDialog waits on it before returning.
		/// </summary>
		private Coroutine okCoroutine = null;

		/// <summary>
		/// Hides every panel so that only the one an entry coroutine turns on is visible.
		/// </summary>
		void Start()
		{
			if(departureObj != null)
			{
				departureObj.SetActive(false);
			}

			if(departureShopObj != null)
			{
				departureShopObj.SetActive(false);
			}

			if(cancelObj != null)
			{
				cancelObj.SetActive(false);
			}

			if(forseEndObj != null)
			{
				forseEndObj.SetActive(false);
			}

			if(forseEndShopObj != null)
			{
				forseEndShopObj.SetActive(false);
			}

			if(continueObj != null)
			{
				continueObj.SetActive(false);
			}
		}

		private void PushOkFunc()
		{
			pushOk = true;
		}

		private void OpenShop()
		{
			HeaderControl.OnShop(true);
		}

		private void GoShopScene()
		{
			// Returns early while input is blocked, so no back state is pushed for a scene change
			// that never happens.
			if (GameControl.IsBlocked(gameObject))
				return;

			HeaderControl.PushState(WalkControl.OnBack);

			GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003u, 15082u, true,15f,100f);
		}

		/// <summary>
		/// Stores the refresh delegate, then loads the cash mini icon and the item icon one after
		/// the other. Without it, finished server calls refresh nothing.
		/// </summary>
		public IEnumerator Setup(UpdateFunc setUpdateListFunc)
		{
			updateList = setUpdateListFunc;
            yield return StartCoroutine(LoadImage(cashImage, DBaccessor.DB.Instance.ItemGroup.get_mini_icon(2u)));
			yield return StartCoroutine(LoadImage(itemImage, DBaccessor.DB.Instance.ItemInfo.get_icon(170000u)));
		}

		/// <summary>
		/// Shows confirm and waits frame by frame until it closes. It then waits for any server
		/// call started by the click before returning, so callers see the final pushOk.
		/// </summary>
		private IEnumerator PlayDialog(DialogControl confirm, bool shop, DialogControl result = null)
		{
			pushOk = false;
			if (confirm != null)
			{
                GameControl.SetBlockObject();
				if (confirm.confirmButton != null)
				{

                    // The shop flag only changes the confirm button label.
                    uint messageId = shop ? 18908u : 18907u;
                    confirm.confirmButton.text = Message.MessageManager.Instance.GetMessage( messageId );

				}
				confirm.Show();
				while (confirm.isActiveAndEnabled)
				{
					yield return null;
				}

                // Only when a result dialog is passed, the blocker covers the screen while the
                // click's server call is still running.
                if (result != null && blocker != null)
                {
                    blocker.Show();
                }

				while (okCoroutine != null)
				{
					yield return null;
				}

                if (result != null)
                {
                    if(blocker != null)
                    {
                        blocker.Hide();
                    }
                    if (pushOk)
					{
						result.Show();
						while (resultDialog.isActiveAndEnabled)
						{
							yield return null;
						}
					}
				}
			}
		}

		/// <summary>
		/// The id is a key into the common key-value table, and the value found there is the cost.
		/// Example: with 1,500 held and a cost of 1,000, the remaining text shows "500" in the base
		/// color. With 800 held, it shows message 18909 and both texts use the error color.
		/// </summary>
		private void UpdateCashText(uint id)
		{
			haveCash = PlayerStatus.current.totalCashPoint;
            consumption = DBaccessor.DB.Instance.CommonKeyValue.get_value_int( id );

			bool isEnough = haveCash >= consumption;

			Color color = isEnough ? textBaseColor : textErrorColor;

			if (haveCashText.IsNullOrEmpty() == false)
			{
				// "#,0" adds group separators, so 12345 becomes "12,345".
				string haveCashStr = haveCash.ToString("#,0");

				for (int i = 0; i < haveCashText.Length; ++i)
				{
					if (haveCashText[i] == null)
					{
						continue;
					}

					haveCashText[i].text = haveCashStr;
					haveCashText[i].color = color;
				}
			}

			if (consumptionText.IsNullOrEmpty() == false)
			{
				string cashStr = isEnough ? (haveCash - consumption).ToString("#,0") : Message.MessageManager.Instance.GetMessage(18909u);

				for (int i = 0; i < consumptionText.Length; ++i)
				{
					if(consumptionText[i] == null)
					{
						continue;
					}

					consumptionText[i].text = cashStr;
					consumptionText[i].color = color;
				}
			}

			if (cashText.IsNullOrEmpty() == false)
			{
				var DBitemCashDataName = Message.MessageManager.Instance.GetMessage( DBaccessor.DB.Instance.ItemGroup.get_name( 2u ));
                var str = Message.MessageManager.Instance.GetMessage( 19941u , new object[] { DBitemCashDataName, consumption } );
				for (int i = 0; i < cashText.Length; ++i)
				{
					if (cashText[i] == null)
					{
						continue;
					}

					cashText[i].text = str;
				}
			}
		}

		/// <summary>
		/// Counts item 170000 in the player's list and treats a missing list or entry as 0. One
		/// item is consumed per departure, so 3 held shows "2" remaining, and 0 shows message 18909
		/// in the error color.
		/// </summary>
		private void UpdateItemText()
		{
            var itemData = PlayerStatus.current.itemList;
			Item item = itemData != null ? itemData.Find(a => a.info.uid == 170000u) : null;
			itemNum = item != null ? item.count : 0;

			bool isEnough = itemNum > 0;

			Color color = isEnough ? textBaseColor : textErrorColor;

			if (haveItemText != null)
			{
				string haveItemStr = itemNum.ToString("#,0");

				for (int i = 0; i < haveItemText.Length; ++i)
				{
					if (haveItemText[i] == null)
					{
						continue;
					}

					haveItemText[i].text = haveItemStr;
					haveItemText[i].color = color;
				}
			}


			if (consumptionItemText != null)
			{
				string itemStr = isEnough ? (itemNum - 1).ToString("#,0") : Message.MessageManager.Instance.GetMessage(18909u);

				for (int i = 0; i < consumptionItemText.Length; ++i)
				{
					if (consumptionItemText[i] == null)
					{
						continue;
					}

					consumptionItemText[i].text = itemStr;
					consumptionItemText[i].color = color;
				}
			}
		}

		/// <summary>
		/// Each flag sets whether its button is visible. Buttons that are not assigned are skipped.
		/// </summary>
		private void SetDialog(DialogControl target, bool confirm = false, bool cancel = false, bool alert = false)
		{
			if(target == null)
			{
				return;
			}

			if (target.confirmButton) { target.confirmButton.gameObject.SetActive(confirm); }
			if (target.cancelButton) { target.cancelButton.gameObject.SetActive(cancel); }
			if (target.alertButton) { target.alertButton.gameObject.SetActive(alert); }
		}

		/// <summary>
		/// Runs the departure call directly with no dialog, and okCoroutine is not set on this
		/// path.
		/// </summary>
		public IEnumerator Departure(GooutListData setTarget)
		{
			target = setTarget;
			yield return StartCoroutine(DepartureCoroutine());
		}

		public IEnumerator DepartureWithItem(GooutListData setTarget)
		{

			// Must run before the branch, because itemNum decides which panel is shown.
			UpdateItemText();
			target = setTarget;
			if (target != null)
			{
				if (itemNum > 0)
				{
					if (departureObj != null)
					{
						departureObj.SetActive(true);
					}
					SetDialog(resultDialog,false,true,true);
					if (resultDialog && resultDialog.alertButton)
					{
						// With items in hand, the alert button starts the departure call.
						resultDialog.alertButton.onClick.AddListener(OnDepartureUseItem);
					}
					yield return StartCoroutine(PlayDialog(resultDialog,false));
					if (departureObj != null)
					{
						departureObj.SetActive(false);
					}
					if (resultDialog && resultDialog.alertButton)
					{
						// Removing the listener after close stops handlers from stacking when this
						// coroutine runs again.
						resultDialog.alertButton.onClick.RemoveListener(OnDepartureUseItem);
					}
				}
				else
				{
					if (departureShopObj != null)
					{
						departureShopObj.SetActive(true);
					}
					SetDialog(resultDialog,true,true,false);
					if (resultDialog && resultDialog.confirmButton)
					{
						// Without items, the confirm button only records the choice. After the
						// dialog closes, a true pushOk leads to the shop scene.
						resultDialog.confirmButton.onClick.AddListener(PushOkFunc);
					}
					yield return StartCoroutine(PlayDialog(resultDialog,true));
					if (pushOk)
					{
						GoShopScene();
					}
					if (departureShopObj != null)
					{
						departureShopObj.SetActive(false);
					}
					if (resultDialog && resultDialog.confirmButton)
					{
						resultDialog.confirmButton.onClick.RemoveListener(PushOkFunc);
					}
				}
			}
		}

		private void OnDepartureUseItem()
		{
			if (okCoroutine != null) {
				return;
			}
			okCoroutine = StartCoroutine(DepartureCoroutine());
		}

		/// <summary>
		/// Wraps the ApiControl coroutine in an observable and polls endApi each frame. AddTo ties
		/// the subscription to this component's lifetime. Until the subscription emits, okCoroutine
		/// stays set and further clicks are ignored.
		/// </summary>
		private IEnumerator DepartureCoroutine()
		{
            if (target != null)
            {
				var endApi = false;
				Observable.FromCoroutine( _ => ApiControl.GooutDeparture( target.data.slot_id, target.charaId, target.stageId, target.useItem, target.timeId ) ).Subscribe( _ =>
				{
					endApi = true;
				}).AddTo( this );

				while (!endApi)
				{
					yield return null;
				}

				// Cleared before pushOk and the refresh so that PlayDialog's wait on okCoroutine
				// can end.
				okCoroutine = null;

				pushOk = true;
				
				if (updateList != null) {
					updateList( target.slotId );
				}
			}
		}

        /// <summary>
        /// Confirm button sends the cancel call for the target slot.
        /// </summary>
        public IEnumerator Cansel(GooutListData setTarget)
		{
			target = setTarget;
			if (target != null)
			{
				if (cancelObj != null)
				{
					cancelObj.SetActive(true);
				}
				SetDialog(confirmDialog,true,true,false);
				if (confirmDialog && confirmDialog.confirmButton)
				{
					confirmDialog.confirmButton.onClick.AddListener(OnCansel);
				}
				yield return StartCoroutine(PlayDialog(confirmDialog,false));
				if (cancelObj != null)
				{
					cancelObj.SetActive(false);
				}
				if (confirmDialog && confirmDialog.confirmButton)
				{
					confirmDialog.confirmButton.onClick.RemoveListener(OnCansel);
				}
			}
		}
		private void OnCansel()
		{
			if (okCoroutine != null) {
				return;
			}
			okCoroutine = StartCoroutine(CanselCoroutine());
		}
		private IEnumerator CanselCoroutine()
		{
			if (target != null)
			{
				var endApi = false;
				Observable.FromCoroutine( _ => ApiControl.GooutCancel( target.slotId ) ).Subscribe( _ =>
				{
					endApi = true;
				}).AddTo( this );

				while (!endApi)
				{
					yield return null;
				}

				okCoroutine = null;
				pushOk = true;


                if (updateList != null)
                {
                    updateList(target.slotId);
                }
            }
		}



		/// <summary>
		/// The cost key comes from the remaining time. A null target gives 0 and nothing happens.
		/// With enough cash, the alert button sends the forced-end call and onEnd runs only once
		/// that call has set pushOk. Otherwise the alert button records the choice and opens the
		/// shop from the header.
		/// </summary>
		public IEnumerator ForseEnd(GooutListData setTarget, System.Action onEnd)
		{
			var cashId = GetForseEndCost(setTarget);

			if (setTarget != null && cashId > 0)
			{
				target = setTarget;
                UpdateCashText( cashId );
				if (haveCash >= consumption)
				{
					if (forseEndObj != null)
					{
						forseEndObj.SetActive(true);
					}
					SetDialog(confirmDialog,false,true,true);
					if(confirmDialog != null)
					{
						confirmDialog.alertButton.onClick.AddListener(OnForseEnd);
					}
					yield return StartCoroutine(PlayDialog(confirmDialog, false));

                    if (pushOk && onEnd != null)
                    {
                        onEnd();
                    }

					if (forseEndObj != null)
					{
						forseEndObj.SetActive(false);
					}
					if (confirmDialog != null)
					{
						confirmDialog.alertButton.onClick.RemoveListener(OnForseEnd);
					}
				}
				else
				{
					if (forseEndShopObj != null)
					{
						forseEndShopObj.SetActive(true);
					}
					SetDialog(confirmDialog,false,true,true);
					if (confirmDialog != null)
					{
						confirmDialog.alertButton.onClick.AddListener(PushOkFunc);
					}
					yield return StartCoroutine(PlayDialog(confirmDialog, true));
					if (pushOk)
					{
						OpenShop();
					}
					if (forseEndShopObj != null)
					{
						forseEndShopObj.SetActive(false);
					}
					if (confirmDialog != null)
					{
						confirmDialog.alertButton.onClick.RemoveListener(PushOkFunc);
					}
				}

            }
        }

		/// <summary>
		/// Ignored unless the target is currently in the Goout state.
		/// </summary>
		private void OnForseEnd()
		{
			if (target == null || target.nowState != GooutListData.State.Goout)
			{
				return;
			}

			if (okCoroutine != null) {
				return;
			}
			okCoroutine = StartCoroutine(ForseEndCoroutine());
		}
		/// <summary>
		/// Uses the same wait-then-refresh steps as DepartureCoroutine, but it reads target without
		/// a null check, so OnForseEnd's check is what guards it.
		/// </summary>
		private IEnumerator ForseEndCoroutine()
		{
			var endApi = false;
			Observable.FromCoroutine( _ => ApiControl.GooutForce( target.slotId ) ).Subscribe( _ =>
			{
				endApi = true;
			}).AddTo( this );

			while (!endApi)
			{
				yield return null;
			}

			okCoroutine = null;
			pushOk = true;
			

			if (updateList != null) {
				updateList( target.slotId );
			}
		}
        /// <summary>
        /// Returns a key for the cost table, not the cost itself. Minutes are truncated, so 30.9
        /// minutes gives 30 and then 17001. 45 minutes gives 17002, 300 minutes gives 17004, and
        /// anything over 480 gives 17005.
        /// </summary>
        private uint GetForseEndCost( GooutListData target )
        {
            if (target == null) return 0u;
            var limitMinutes = (uint)target.remainingTime.TotalMinutes;
            if (limitMinutes <= 30)           return 17001u;
            if (limitMinutes <= 60)           return 17002u;
            if (limitMinutes <= 4 * 60)       return 17003u;
            if (limitMinutes <= 8 * 60)       return 17004u;
                                              return 17005u;
        }

		/// <summary>
		/// resetAction runs only if the confirm button was pressed before the dialog closed.
		/// </summary>
		public IEnumerator ToContinue(System.Action resetAction)
		{
			if (continueObj != null)
			{
				continueObj.SetActive(true);
			}
			SetDialog(resultDialog,true,true,false);
			if (resultDialog && resultDialog.confirmButton)
			{
				resultDialog.confirmButton.onClick.AddListener(PushOkFunc);
			}
			yield return StartCoroutine(PlayDialog(resultDialog,false));
			if(resetAction != null && pushOk)
			{
				resetAction();
			}

			if (continueObj != null)
			{
				continueObj.SetActive(false);
			}
			if (resultDialog && resultDialog.confirmButton)
			{
				resultDialog.confirmButton.onClick.RemoveListener(PushOkFunc);
			}
		}
		/// <summary>
		/// Skips the load when the id is 0 or there are no images. It waits for the asynchronous
		/// asset load, stops without changes if no sprite comes back, and otherwise gives the same
		/// sprite to every non-null image.
		/// </summary>
		private IEnumerator LoadImage(Image[] target, uint resId)
        {
            if (resId != 0 && target != null && target.Length > 0)
            {
                var ab = AssetBundles.AssetBundleManager.LoadAssetAsync( resId, typeof( Sprite ));
				if( ab != null)
                {
					yield return new WaitUntil(ab.IsDone);
                    Sprite sprite = ab.GetAsset<Sprite>();
					if(sprite == null)
					{
						yield break;
					}

					for (int i = 0; i < target.Length; ++i)
					{
						if (target[i] == null)
						{
							continue;
						}
						target[i].sprite = sprite;
					}
				}
			}
		}
    }
}
