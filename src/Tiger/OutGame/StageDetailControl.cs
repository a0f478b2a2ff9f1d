/*
 * Drives the stage detail dialog and its sub-dialogs for the stage currently selected. Open reads
 * the battle mode, fills the images, texts, drop items and clear bonuses, then sets button states
 * and fades the dialog in. The speed button leads either to the shop dialog when tickets or
 * stamina are short, or to the skip confirmation. Confirming runs the skip API and then shows the
 * skip result. The quest button stores the stage in StageSelectRecord and moves to deck selection.
 * stage, isEvent and goQuestAction are set by Open and read by all the button handlers, so Open
 * must run before any button is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;
using Tiger.Common;
using DBaccessor;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class StageDetailControl : MonoBehaviour
	{
		/// <summary>ステージ詳細ダイアログ.</summary>
		[SerializeField]
		private DialogControl stageDetailDialog;
		/// <summary>Clear報酬のリスト.</summary>
		[SerializeField]
		private ClearBonusContentsControl[] clearBonusContentsControlTbl;
		[SerializeField]
		private Text noChallengeText;
		/// <summary>キャンセルボタン.</summary>
		[SerializeField]
		private ButtonAdapter cancelButton;
		/// <summary>スピードボタン.</summary>
		[SerializeField]
		private ButtonAdapter speedButton;
		/// <summary>スピードチケットの所持数テキスト.</summary>
		[SerializeField]
		private Text speedTicketNumber;
		/// <summary>クエスト編成へボタン.</summary>
		[SerializeField]
		private ButtonAdapter gotoQuestButton;
		/// <summary>アイテムアイコンテンプレート.</summary>
		[SerializeField]
		private ItemIconControl itemIconTemplate;
		/// <summary>ベース画像.</summary>
		[SerializeField]
		private Image baseImage;
		/// <summary>難易度アイコン.</summary>
		[SerializeField]
		private Image difficultyImage;
		/// <summary>ステージ画像.</summary>
		[SerializeField]
		private Image stageImage;
		/// <summary>概要.</summary>
		[SerializeField]
		private Text stageSummary;
		/// <summary>ステージ番号.</summary>
		[SerializeField]
		private Text stageNumber;
		/// <summary>ステージタイトル.</summary>
		[SerializeField]
		private Text stageTitle;
		/// <summary>Best時間の名前テキスト.</summary>
		[SerializeField]
		private Text bestTime;
		/// <summary>属性アイコン.</summary>
		[SerializeField]
		private Image typeIcon;
		/// <summary>アイテムテーブルクラス.</summary>
		[SerializeField]
		private StageDetailItemTable itemTalbe;

		[Header("Skip Dialog")]
		/// <summary>スキップ確認ダイアログ.</summary>
		[SerializeField]
		private DialogControl skipConfirm;
		/// <summary>消費アイテム.</summary>
		[SerializeField]
		private ItemIconControl skipConfirmItemIcon;
		/// <summary>チケット画像.</summary>
		[SerializeField]
		private Image skipConfirmTicketMiniIcon;
		/// <summary>チケット名.</summary>
		[SerializeField]
		private Text skipConfirmTicketNameText;
		/// <summary>チケット所持数消費前.</summary>
		[SerializeField]
		private Text skipConfirmBeforeTicket;
		/// <summary>チケット消費後の所持数.</summary>
		[SerializeField]
		private Text skipConfirmAfterTicket;
		/// <summary>スタミナ画像.</summary>
		[SerializeField]
		private Image skipConfirmStaminaMiniIcon;
		/// <summary>スタミナ名</summary>
		[SerializeField]
		private Text skipConfirmStaminaNameText;
		/// <summary>スタミナ所持数消費前.</summary>
		[SerializeField]
		private Text skipConfirmBeforeStamina;
		/// <summary>スタミナ消費後の所持数.</summary>
		[SerializeField]
		private Text skipConfirmAfterStamina;

		[Header("Shop Dialog")]
		/// <summary>不足時用確認ダイアログ.</summary>
		[SerializeField]
		private DialogControl shopConfirm;
		/// <summary>必要数.</summary>
		[SerializeField]
		private Text shopConfirmTicketCost;
		/// <summary>現在の所持数.</summary>
		[SerializeField]
		private Text shopConfirmTicketCurrent;
		/// <summary>必要数.</summary>
		[SerializeField]
		private Text shopConfirmStaminaCost;
		/// <summary>現在の所持数.</summary>
		[SerializeField]
		private Text shopConfirmStaminaCurrent;
		/// <summary>SPEEDチケットショップボタン.</summary>
		[SerializeField]
		private ButtonAdapter shopConfirmTicket;
		/// <summary>スタミナショップボタン.</summary>
		[SerializeField]
		private ButtonAdapter shopConfirmStamina;

		[Header("Reward Detail Dialog")]
		/// <summary>報酬詳細ダイアログ(Clearボーナス).</summary>
		[SerializeField]
		private RewardDetailDialog rewardDetailDialog;
		/// <summary>報酬詳細ダイアログ(Speed報酬).</summary>
		[SerializeField]
		private RewardDetailDialog itemDetailDialog;

		[Header("SkipResult Dialog")]
		/// <summary>Speedリザルトダイアログ.</summary>
		[SerializeField]
		private SpeedResultDialog skipResultDialog;
		[SerializeField]
		private CompositeAnimatorGroup _animator;

		/// <summary>イベントステージかどうか.</summary>
		private bool isEvent;
		/// <summary>クエスト編成へボタンの動作.</summary>
		private Action goQuestAction;

		/// <summary>選択中のステージ情報.</summary>
		public Stage stage { get; set; }

		/// <summary>Awake.</summary>
		private void Awake()
		{
			// Handlers are added once here, while Open only updates the state they read, so
			// reopening the dialog does not stack extra listeners on these buttons.
			cancelButton.onClick.AddListener(() =>
				{
					stageDetailDialog.Close(DialogControl.DialogResult.None);
				});
			speedButton.onClick.AddListener(OnSpeedButton);

			skipConfirm.OnNext(OnSkipConfirm);

			shopConfirmTicket.onClick.AddListener(OnShopConfirmTicket);
			// Backs out of the current header state, clears the block object and opens the stamina
			// screen from the header.
			shopConfirmStamina.onClick.AddListener(
				() =>
				{
					HeaderControl.OnBack();
					GameControl.SetBlockObject(null);
					HeaderControl.OnStamina();
				});

			gotoQuestButton.onClick.AddListener(
				() =>
				{
					// The optional action passed to Open runs at most once: it is cleared after
					// use, so a second press needs a new Open to run it again.
					if (goQuestAction != null)
					{
						goQuestAction();
						goQuestAction = null;
					}

					// Replaces the top header state with one whose back action returns to
					// StageSelect_002 before the scene changes.
					HeaderControl.PopState();
					HeaderControl.PushState(
						() =>
						{
							GameControl.GotoScene("StageSelect_002", true, true, false,
								HeaderControl.StaminaType.Stamina, 1, 0, true);
						});

					// The selected stage is stored in the shared record before the scene change so
					// the deck selection scene can read it.
					StageSelectRecord.current.Stage = this.stage;

					var url = "DeckSelect_002";
					// Event and normal stages pass different message ids to GotoScene.
					var text = isEvent ? 11988 : 11987;
					GameControl.GotoScene(url, true, true, true,
						HeaderControl.StaminaType.Stamina, 1, (uint)text, true);
				});

			// Puts the animator at position 1.0 at start-up, before Open calls FadeIn.
			_animator.Seek(1.0f);
		}

		/// <summary>開く.</summary>
		public IEnumerator Open(Stage _stage, Action _goQuestAction = null)
		{
			var difficulty = default(int);
			var modeBundle = default(uint);
			var modeSubBundle = default(uint);
			// GetMode fills the three values by reference; the first one decides whether this is
			// an event stage.
			BattleMode.Instance.GetMode(ref modeSubBundle, ref modeBundle, ref difficulty);
			isEvent = modeSubBundle == 1;
			stage = _stage;
			goQuestAction = _goQuestAction;

			if (baseImage != null)
			{
				// Event stages always use the background for difficulty 0, while other stages use
				// the current difficulty.
				ImageCache.SubscribeToImage(
					baseImage, DB.Instance.StageDifficultyType.StageSelectBG(isEvent ? 0 : difficulty));
			}
			if (difficultyImage != null)
			{
				// The difficulty icon is hidden for event stages and set from the current
				// difficulty otherwise.
				if (isEvent)
				{
					difficultyImage.gameObject.SetActive(false);
				}
				else
				{
					ImageCache.SubscribeToImage(difficultyImage, DB.Instance.StageDifficultyType.Icon(difficulty));
				}
			}

			ImageCache.SubscribeToImage(stageImage, stage.info.detailImage);
			stageSummary.text = _stage.Synopsis;
			stageNumber.text = _stage.IndexMsg;
			stageTitle.text = _stage.Title;

			// Waits for the drop item table to be filled before the clear bonuses and buttons are
			// set.
			yield return itemTalbe.SetItemList(stage.GetDropItems());

			var isTutorial = LocalSaveData.Instance.IsTutorial();

			var challenges = stage.Challenges;
			for (var c = 0; c < clearBonusContentsControlTbl.Length; ++c)
			{
				var clear = clearBonusContentsControlTbl[c];
				if (clear == null)
				{
					continue;
				}

				// Each non-null bonus slot reads challenges at the same index, so the stage must
				// have at least as many challenges as there are non-null slots.
				var challenge = challenges[c];
				clear.SetInfo(challenge);
				// Old listeners are removed because Open runs again for each stage and would
				// otherwise keep adding handlers to the same button.
				clear.ItemButton.onClick.RemoveAllListeners();
				clear.ItemButton.onClick.AddListener(
					() =>
					{
						rewardDetailDialog.Show(new Reward(challenge.RewardUid));
					});
				// In the tutorial the bonus slots are hidden and noChallengeText is shown instead.
				clear.gameObject.SetActive(!isTutorial);
			}

			if (noChallengeText != null)
			{
				noChallengeText.gameObject.SetActive(isTutorial);
			}
			bestTime.text = stage.BestTimeString;
			if (typeIcon != null)
			{
				ImageCache.SubscribeToImage(typeIcon, DB.Instance.AttributeType.icon(_stage.info.attribute));
			}

			UpdateSpeedTicketNumber();
			UpdateButtonInteractable();
			stageDetailDialog.Show();
			_animator.FadeIn();
		}

		/// <summary>SpeedチケットNumber更新.</summary>
		private void UpdateSpeedTicketNumber()
		{
			if (speedTicketNumber != null)
			{
				speedTicketNumber.text = Message.MessageManager.Instance.GetMessage(
				9777, StageSelectRecord.SpeedTicketCount);
			}
		}

		/// <summary>ボタン有効状態更新.</summary>
		private void UpdateButtonInteractable()
		{
			if (speedButton != null)
			{
				// Speed skip needs a completed stage, a RemainTime other than 0 and a nonzero
				// enableSpeedTicket value for the stage in the table.
				speedButton.interactable =
					(stage.IsComplete &&
					(stage.RemainTime != 0) &&
					(DB.Instance.StageInfo.enableSpeedTicket(stage.StageId) != 0));
			}
			if (gotoQuestButton != null)
			{
				// The quest button only needs a RemainTime other than 0.
				gotoQuestButton.interactable = (stage.RemainTime != 0);
			}
		}

		/// <summary>Speedボタン押下時のイベント.</summary>
		private void OnSpeedButton()
		{
			// A shortage in either tickets or stamina sends the player to the shop dialog instead
			// of the skip confirmation.
			var needTicket = StageSelectRecord.SpeedTicketCount < stage.CostSpeedTicket;
			var needStamina = PlayerStatus.current.stamina.Value < stage.CostStamina;

			// 必要数が足りなければショップダイアログを表示
			if (needTicket || needStamina)
			{
				shopConfirmTicketCost.text = Message.MessageManager.Instance.GetMessage(
					11943, stage.CostSpeedTicket);
				// The current-count text uses a different message id for the resource that is
				// short. Example: 1 ticket against a cost of 3 with 50 stamina against a cost of
				// 10 gives needTicket only, so only the ticket line switches id and only the
				// ticket shop button is enabled.
				var ticketCountTextID = needTicket
					? (uint)18748
					: (uint)11942;
				shopConfirmTicketCurrent.text = Message.MessageManager.Instance.GetMessage(
					ticketCountTextID, StageSelectRecord.SpeedTicketCount);

				shopConfirmStaminaCost.text = Message.MessageManager.Instance.GetMessage(
					11943, stage.CostStamina);
				var staminaCountTextID = needStamina
					? (uint)18748
					: (uint)11942;
				shopConfirmStaminaCurrent.text = Message.MessageManager.Instance.GetMessage(
					staminaCountTextID, PlayerStatus.current.stamina.Value);

				shopConfirmTicket.interactable = needTicket;
				shopConfirmStamina.interactable = needStamina;
				shopConfirm.Show();
				return;
			}

			// SpeedチケットとSPのMiniIcon更新
			var speedItem = PlayerStatus.current.FindItem(31000u);
			skipConfirmItemIcon.item = speedItem;
			ImageCache.SubscribeToImage(skipConfirmTicketMiniIcon, speedItem.mini_icon);
			skipConfirmTicketNameText.text = speedItem.name;
			skipConfirmBeforeTicket.text = StageSelectRecord.SpeedTicketCount.ToString();
			// The after values are plain differences; for example 5 tickets with a cost of 1 shows
			// 4.
			skipConfirmAfterTicket.text = (StageSelectRecord.SpeedTicketCount - stage.CostSpeedTicket).ToString();
			ImageCache.SubscribeToImage(skipConfirmStaminaMiniIcon, 136850u);
			skipConfirmStaminaNameText.text = Message.MessageManager.Instance.GetMessage(12863);
			skipConfirmBeforeStamina.text = PlayerStatus.current.stamina.Value.ToString();
			skipConfirmAfterStamina.text = (PlayerStatus.current.stamina.Value - stage.CostStamina).ToString();

			skipConfirm.titleText.text = Message.MessageManager.Instance.GetMessage(11944);
			skipConfirm.messageText.text = Message.MessageManager.Instance.GetMessage(
				11945, stage.CostSpeedTicket, stage.CostStamina);
			skipConfirm.Show();
		}

		/// <summary>スキップ確認ダイアログOKボタン押下時のイベント.</summary>
		private void OnSkipConfirm()
		{
			// 処理開始時のデータを保持
			var intDifficulty = default(int);
			var challengeId = default(uint);
			var targetId = default(uint);
			// The mode values are read again at confirm time and passed to the skip API.
			BattleMode.Instance.GetMode(ref targetId, ref challengeId, ref intDifficulty);

			// The result data is cleared and the before snapshot taken before the API call, so
			// SetupAfterData in the callback can be compared with the state before the skip.
			ResultData.current.Clear();
			ResultData.current.SetupBeforeData(stage);
			// Runs as a coroutine on this component; the callback refreshes the ticket count and
			// button state because the skip changes the player's tickets, stamina and stage data.
			StartCoroutine(ApiControl.StageSkip(stage, challengeId, targetId, res =>
			{
				UpdateSpeedTicketNumber();
				UpdateButtonInteractable();
				PlayerStatus.current.UpdatePlayerRank();
				Sound.SoundManager.PlaySE(SOUNDSE.Defs.SE_1009);

				ResultData.current.SetupAfterData();
				var beforeRecord = ResultData.current.BeforeData;
				var afterRecord = ResultData.current.AfterData;

				// リザルト表示
				ShowSkipResult(res, beforeRecord, afterRecord);
			}));
		}

		/// <summary>スキップリザルトダイアログ表示.</summary>
		private void ShowSkipResult(ApiStageSkip res, ResultRecord beforeRecord, ResultRecord afterRecord)
		{
			// 報酬リスト取得
			var dropListNwo = res.response.replace.speedticket_drop_list;
			var rewardList = new List<Reward>();
			// A null or empty drop list and card list both end up as empty arrays for the result
			// dialog.
			if (!dropListNwo.IsNullOrEmpty())
			{
				rewardList = dropListNwo.Select(data => new Reward(data)).ToList();
			}
			// 獲得カードリスト取得
			var cardListNwo = res.response.insert.card_list;
			var cardList = new List<Card>();
			if (!cardListNwo.IsNullOrEmpty())
			{
				cardList = cardListNwo.Select(data => new Card(data)).ToList();
			}

			var eventResultData = ResultData.current.EventResult;

			// リザルト表示
			if (skipResultDialog != null)
			{
				// Tapping a reward icon in the result opens itemDetailDialog, separate from
				// rewardDetailDialog used by the clear bonuses.
				skipResultDialog.SetOnIconEvent(reward =>
				{
					itemDetailDialog.Show(reward);
				});

				skipResultDialog.ShowResult(beforeRecord, afterRecord, rewardList.ToArray(), cardList.ToArray(),
					eventResultData);
			}
		}

		/// <summary>不足時用確認ダイアログからのチケットショップに遷移.</summary>
		private void OnShopConfirmTicket()
		{
			// Registers a back action that returns to StageSelect_002 and then moves to the Shop
			// scene.
			HeaderControl.PushState(
				() =>
				{
					GameControl.GotoScene("StageSelect_002", true, true, false,
						HeaderControl.StaminaType.Stamina, 10000, 0, false);
				}
			);
			GameControl.GotoScene("Shop", true, true, false,
				HeaderControl.StaminaType.Stamina, 10003, 15082);
		}
	}
}
