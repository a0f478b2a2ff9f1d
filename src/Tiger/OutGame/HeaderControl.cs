/*
 * Drives the shared out-game header, a single persistent instance that binds the player's rank,
 * experience, coin, cash point, stamina and PvP ticket values to its labels and routes the Home,
 * Back, shop and recovery buttons. The first instance to run Start becomes `current` and is kept
 * across scene loads. Every static entry point checks that `current` exists before acting on it.
 * Back and Home presses, including the Escape key, first pop the most recently pushed action from
 * their own stack, and only fall back to a scene change when that stack is empty. The stamina and
 * PvP recovery dialog is filled by ShowRecoveryDialog, which records the resource type that the
 * ticket and money buttons later read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Caltenex.WebNetwork;
using Message;
using DBaccessor;

namespace Tiger.OutGame
{
	/// <summary>
	/// フロア共通ヘッダー
	/// </summary>
	public class HeaderControl : MonoBehaviour
	{
		// バックボタンが押されていたら呼ばれるスタック
		static Stack<System.Action> backAction = new Stack<System.Action>();
		/// <summary>
		/// These flags are static, so they outlive any header instance. exitOnBack matters only
		/// when backAction is empty.
		/// </summary>
		static bool exitOnBack = false;
		/// <summary>
		/// When this is false, OnBackEntity returns before touching backAction, so pushed actions
		/// stay in place for later.
		/// </summary>
		static bool enableOnBack = true;
		/// <summary>
		/// The Where filter reads this flag on every error event, so a change takes effect from the
		/// next error without resubscribing.
		/// </summary>
		static bool useApiErrorDialog = true;
		// ホームボタンが押されていたら呼ばれるスタック
		static Stack<System.Action> homeAction = new Stack<System.Action>();

		/// <summary>
		/// スタミナの回復の種別
		/// </summary>
		public enum StaminaType
		{
			Stamina,
			PvPTicket,
			RaidBP
		}
		/// <summary>
		/// Set by ShowRecoveryDialog and read by OnTicketRecovery and OnMoneyRecovery. RaidBP has
		/// no branch in either handler, so no API call is started for it.
		/// </summary>
		private StaminaType currentStaminaType;

		///================================ Rank ================================
		[Header("Rank")]
		/// <summary> ランクの表示テキスト </summary>
		public Text rankNumber;
		/// <summary> 経験値の表示 </summary>
		public Image expBar;

		///================================ Stamina ================================
		[Header("Stamina")]
		/// <summary> スタミナ全体オブジェクト </summary>
		public RectTransform staminaObject;
		/// <summary> 現在のスタミナ値の表示 </summary>
		public Text staminaNumber;
		/// <summary> 回復までの残り時間の表示 </summary>
		public Text staminaTime;
		/// <summary> スタミナ更新ボタン </summary>
		public ButtonAdapter staminaButton;
		/// <summary> スタミナ回復ダイアログ </summary>
		public DialogControl staminaRecoveryDialog;
		/// <summary> スタミナ回復のチケット表示 </summary>
		public StaminaRecoveryControl ticketRecovery;
		/// <summary> 魔晶石で回復する場合の表示 </summary>
		public StaminaRecoveryControl moneyRecovery;
		/// <summary> 魔晶石が足りない時の表示 </summary>
		public StaminaRecoveryControl staminaShop;
		/// <summary> スタミナ回復のチケット表示のボタン </summary>
		public ButtonAdapter ticketRecoveryButton;
		/// <summary> 魔晶石で回復する場合の表示のボタン </summary>
		public ButtonAdapter moneyRecoveryButton;
		/// <summary> キャンセルボタン </summary>
		public ButtonAdapter recoveryCancelButton;
		/// <summary> 魔晶石購入のボタン </summary>
		public ButtonAdapter staminaShopButton;
		/// <summary> 魔晶石購入のキャンセルボタン </summary>
		public ButtonAdapter staminaShopCancelButton;

		///================================ PvPTicket ================================
		[Header("PvP Ticket")]
		/// <summary> PvPチケット全体オブジェクト </summary>
		public RectTransform pvpTicketObject;
		/// <summary> 現在のPvPチケット値の表示 </summary>
		public Text pvpTicketNumber;
		/// <summary> PvPチケット更新ボタン </summary>
		public UnityEngine.UI.Button pvpTicketButton;

		///================================ RaidBP ================================
		[Header("Raid BP")]
		/// <summary> 討伐BP類 </summary>
		public RaidBPDisplayControl raidBP;

		///================================ Cash ================================
		[Header("Coin")]
		/// <summary> 貨幣の表示 </summary>
		public Text coinNumber;
		/// <summary> 有償キャッシュの表示 </summary>
		public Text moneyNumber;
		/// <summary> キャッシュショップボタン </summary>
		public ButtonAdapter shopButton;

		///================================ Common ================================
		[Header("Common")]
		/// <summary> Canvasオブジェクト </summary>
		public Canvas headerCanvas;
		/// <summary> ヘッダー部分オブジェクトのグループ </summary>
		public GameObject headerGroup;
		/// <summary> 背景用Canvasオブジェクト </summary>
		public Canvas bgCanvas;
		/// <summary> ホームボタン </summary>
		public Button homeButton;
		/// <summary> バックボタン </summary>
		public Button backButton;
		/// <summary> 確認ダイアログ </summary>
		public DialogControl confirmDialog;
		/// <summary> ロード中のブロッカー </summary>
		public BlockerControl loadingBlocker;
		/// <summary> ミッションポップアップ </summary>
		public MissionPopupControl missionPopup;
		/// <summary> タイトルテキスト </summary>
		public Text title;

		///================================ BG ================================
		[Header("BG")]
		/// <summary> BG画像 </summary>
		public Image	bg;
		// キャッシュショップのレイヤー
		private LayerControl _cashShopLayer;

		/// <summary>
		/// Null until the first Start runs. Static methods act on this instance, and later headers
		/// never replace it.
		/// </summary>
		private static HeaderControl current;
		/// <summary>
		/// このオブジェクトの取得
		/// </summary>
		/// <returns>ヘッダーオブジェクト</returns>
		public static HeaderControl GetCurrent()
		{
			return current;
		}

		void Start()
		{
			// A second header returns here before wiring any listener or being made persistent, so
			// only the first instance reacts to input.
			if (current != null)
			{
				return;
			}
			current = this;

			// ホームボタンのイベント
			homeButton.onClick.AddListener(OnHomeEntity);
			// バックボタンのイベント
			backButton.onClick.AddListener(OnBackEntity);
			// コインボタンのイベント
			shopButton.onClick.AddListener(OnShopEntity);
			// スタミナボタンのイベント
			staminaButton.onClick.AddListener(OnStaminaEntity);
			// スタミナ回復(チケット)のイベント
			ticketRecoveryButton.onClick.AddListener(OnTicketRecovery);
			// スタミナ回復(魔晶石)のイベント
			moneyRecoveryButton.onClick.AddListener(OnMoneyRecovery);
			// スタミナ購入のイベント
			staminaShopButton.onClick.AddListener(OnStaminaShop);
			// スタミナ購入のキャンセルイベント
			staminaShopCancelButton.onClick.AddListener(() =>
			{
				staminaRecoveryDialog.Close(DialogControl.DialogResult.None);
			});
			// PvPチケットボタンのイベント
			pvpTicketButton.onClick.AddListener(OnPvpTicketEntity);
			// PvPチケットの表示
			PlayerStatus.current.pvpTicketCount.Select(_ => GetPvPTicketText()).SubscribeToText(pvpTicketNumber).AddTo(this);
			PlayerStatus.current.pvpTicketMax.Select(_ => GetPvPTicketText()).SubscribeToText(pvpTicketNumber).AddTo(this);
			// 初期値保存
			PlayerStatus.current.coin.Value = PlayerStatus.current.coinCount;
			PlayerStatus.current.token.Value = PlayerStatus.current.totalCashPoint;
			// Rankの表示
			PlayerStatus.current.playerLevel.SubscribeToText(rankNumber).AddTo(this);
			// 貨幣の表示
			PlayerStatus.current.coin
				.Select(a => ClampGameCoin(a))
				.SubscribeToText(coinNumber, num => num.ToString("#,0")).AddTo(this);
			// キャッシュの表示
			PlayerStatus.current.token
				.Select(a => ClampCashPoint(a))
				.SubscribeToText(moneyNumber, num => num.ToString("#,0")).AddTo(this);
			// 経験値の表示
			Observable.CombineLatest(
				PlayerStatus.current.playerExp,
				PlayerStatus.current.currentNextExp
			).Subscribe(ToExp).AddTo(this);
			// スタミナの反映
			PlayerStatus.current.stamina.stamina.Subscribe(value =>
			{
				ToStamina(value);
			}).AddTo(this);
			// A one-second ticker recomputes stamina locally, so both the count and the countdown
			// advance without a server call. The direct call below fills the texts before the
			// first tick.
			Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
			{
				UpdateStaminaTimer();
			}).AddTo(this);
			UpdateStaminaTimer();
			// ロード中のコントロール
			GameControl.current.loadingNow.Subscribe(SetLoading).AddTo(this);
			// API通信エラー
			ApiControl.current.onError
									.AsObservable()
									.Where(_ => useApiErrorDialog)
									.Subscribe(OnError).AddTo(this);
			// Androidのバックキー
			Observable.EveryUpdate()
								.Where(_ => Input.GetKeyUp(KeyCode.Escape))
								.Subscribe(_ => OnBack()).AddTo(this);

			// 子オブジェクトのDontDestroy化
			DontDestroyRoot(bg.transform);
			DontDestroyRoot(transform);
			// The header stays hidden until a scene calls SetActive or SetEnable.
			headerGroup.SetActive(false);

			// レイヤーコントロールの準備
			_cashShopLayer = gameObject.AddComponent<LayerControl>();
			_cashShopLayer.sceneName = "CashShop";
		}

		/// <summary>
		/// Climbs parent links until it reaches the root and marks that root persistent, which
		/// keeps every child with it.
		/// </summary>
		private void DontDestroyRoot(Transform target)
		{
			while (target.parent != null)
			{
				target = target.parent;
			}
			DontDestroyOnLoad(target.gameObject);
		}

		private string GetPvPTicketText()
		{
			// Returns an empty string until the DB is ready, so early emissions leave the label
			// blank.
			return DB.IsReady ? GetMessage(12864u, PlayerStatus.current.pvpTicketCount, PlayerStatus.current.pvpTicketMax) : string.Empty;
		}

		private int ClampGameCoin(int value)
		{
			// Clamps the value to 0..Item.GameCoinMax, so -5 becomes 0. The clamped value is
			// stored back into coinCount as a side effect of displaying it.
			value = value < 0 ? 0 : value > Item.GameCoinMax ? (int)Item.GameCoinMax : value;
			PlayerStatus.current.coinCount = value;
			return value;
		}

		private int ClampCashPoint(int value)
		{
			// freeCashPoint is derived from the unclamped total minus paid points, so a total of
			// 1500 with 1000 paid gives 500. Only the displayed value is capped at 9,999,999.
			PlayerStatus.current.freeCashPoint = value - PlayerStatus.current.paidCashPoint;
			value = Mathf.Clamp(value, 0, 9999999);
			return value;
		}

		private void ToExp(IList<int> value)
		{
			// Experience 30 out of 120 needed gives a fill of 0.25.
			expBar.fillAmount = (float)value[0] / value[1];
		}

		private void ToStamina(int value)
		{
			// Pushes both the new value and the current maximum into the shared timer object
			// before formatting, so ToNumber always pairs the value with the present max.
			var timer = PlayerStatus.current.stamina;
			timer.Value = value;
			timer.Max = PlayerStatus.current.currentStaminaMax;
			staminaNumber.text = timer.ToNumber();
		}

		private void UpdateStaminaTimer()
		{
			var timer = PlayerStatus.current.stamina;
			// Writing staminaNow into the reactive stamina value triggers ToStamina through the
			// subscription in Start when the value changes. The countdown text is refreshed on
			// every tick.
			timer.stamina.Value = timer.staminaNow;
			staminaTime.text = timer.restTime;
			// Covers the case where no change has been emitted yet and the number label is still
			// empty.
			if (staminaNumber.text.IsNullOrEmpty())
			{
				staminaNumber.text = timer.ToNumber();
			}
		}

		/// <summary>
		/// ロード中のブロッカーの表示関数
		/// </summary>
		/// <param name="active"></param>
		private void SetLoading(bool active)
		{
			// The blocker is activated before Show and deactivated only after Remove, so both
			// calls run on an active object.
			if (active)
			{
				loadingBlocker.gameObject.SetActive(true);
				loadingBlocker.Show();
			}
			else
			{
				loadingBlocker.Remove();
				loadingBlocker.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 確認ダイアログテスト
		/// </summary>
		private void OnTest()
		{
			confirmDialog.ShowAlertDialog("テスト", null);
		}

		void UpdateText()
		{
			int seconds = (int)Time.time;
			rankNumber.text = seconds.ToString();
			coinNumber.text = seconds.ToString();
			moneyNumber.text = seconds.ToString();
		}

		/// <summary>
		/// UIオブジェクトのアクティブ状態の設定
		/// </summary>
		/// <param name="isActive">真:表示する</param>
		public static void SetActive(bool isActive)
		{
			// Does nothing before Start has set `current`.
			if (current != null)
			{
				current.headerGroup.SetActive(isActive);
			}
		}

		/// <summary>
		/// バックボタンの処理をゲーム終了にするか設定
		/// </summary>
		/// <param name="value">真:アプリ終了</param>
		public static void SetExitOnBack(bool value)
		{
			exitOnBack = value;
		}

		/// <summary>
		/// バックボタンの処理を可能にするか設定
		/// </summary>
		/// <param name="value">true:有効化</param>
		public static void SetEnableOnBack(bool value)
		{
			enableOnBack = value;
		}

		/// <summary>
		/// API通信エラー時にエラーダイアログを使用するか
		/// </summary>
		/// <param name="value"></param>
		public static void SetUseApiErrorDialog(bool value)
		{
			useApiErrorDialog = value;
		}

		/// <summary>
		/// バックボタンのときに実行するアクションを設定
		/// </summary>
		/// <remarks>Escapeで「キャンセル」したいときに使う</remarks>
		public static void PushState(System.Action action)
		{
			// The stack is LIFO, so the latest pushed action is the one the next Back press runs.
			backAction.Push(action);
		}

		/// <summary>
		/// 先頭が指定のアクションなら取り除く
		/// </summary>
		/// <param name="stack">削除元のスタック</param>
		/// <param name="action">押し込んだアクション</param>
		private static void RemoveStack(Stack<System.Action> stack, System.Action action)
		{
			// The action is popped only when it is on top, using delegate equality. The caller
			// must pass the same delegate it pushed, and an entry deeper in the stack is left
			// untouched.
			var isPeek = stack.Count > 0 && stack.Peek() == action;
			if (isPeek)
			{
				stack.Pop();
			}
			Debug.LogFormat("RemoveStack: {0}, {1}", isPeek, stack.Count);
		}

		/// <summary>
		/// バックボタンを使用しないようにする
		/// </summary>
		/// <param name="action">コールバック</param>
		public static void RemoveState(System.Action action)
		{
			RemoveStack(backAction, action);
		}

		/// <summary>
		/// バックアクションをポップ
		/// </summary>
		public static void PopState()
		{
			// An empty stack is ignored rather than throwing.
			if (0 < backAction.Count)
			{
				backAction.Pop();
			}
		}

		/// <summary>
		/// ホームボタンを押したときに実行するアクションを設定
		/// </summary>
		public static void PushHome(System.Action action)
		{
			homeAction.Push(action);
		}

		/// <summary>
		/// ホームボタンを使用しないようにする
		/// </summary>
		/// <param name="action">コールバック</param>
		public static void RemoveHome(System.Action action)
		{
			RemoveStack(homeAction, action);
		}

		/// <summary>
		/// ホームアクションをポップ
		/// </summary>
		public static void PopHome()
		{
			if (0 < homeAction.Count)
			{
				homeAction.Pop();
			}
		}

		/// <summary>
		/// Drops every pending back and home action. OnHomeEntity calls this before its default
		/// scene change.
		/// </summary>
		public static void ClearState()
		{
			backAction.Clear();
			homeAction.Clear();
		}

		/// <summary>
		/// This is the Escape-key path and the public entry point. It does nothing until a header
		/// exists.
		/// </summary>
		public static void OnBack()
		{
			// 続行不可
			if (IsAlive() == false)
			{
				return;
			}
			current.OnBackEntity();
		}

		private void OnBackEntity()
		{
			// 無効化中
			if (enableOnBack == false)
			{
				return;
			}
			// Returns early when GameControl reports the back button as blocked. Each branch below
			// sets a block object before acting, so repeated presses during a transition are
			// dropped.
			if (GameControl.IsBlocked(backButton.gameObject))
			{
				return;
			}
			// Frame 1 is the caller of this method, which is logged together with the stack depth
			// to trace which path triggered Back.
			var frame = new System.Diagnostics.StackFrame(1);
			Debug.LogFormat("OnBack: ({0}), {1}", backAction.Count, frame.GetMethod().ReflectedType.FullName + "." + frame.GetMethod().Name);

			// 予約しているコールバックが存在するとき
			if (0 < backAction.Count)
			{
				// The action is popped before it runs, so it can push a new state itself. An
				// exception is logged and swallowed, so the input handlers keep working.
				try
				{
					GameControl.SetBlockObject();
					System.Action action = backAction.Pop();
					action();
				}
				catch (Exception ex)
				{
					Debug.LogError("OnBack: " + ex);
				}
			}
			else
			if (exitOnBack)
			{
				// Reached only when exitOnBack is set and no action is pending. OK in the confirm
				// dialog goes to the Title scene without a loading screen.
				GameControl.SetBlockObject();
				ShowConfirmDialog(
					MessageManager.Instance.GetMessage(18785u),
					MessageManager.Instance.GetMessage(18784u),
					MessageManager.Instance.GetMessage(18786u),
					"キャンセル",
					() =>
					{
						GameControl.GotoScene("Title", useLoading: false);
					});
			}
			else
			{
				// Default path: goes to Home with animation, using the header's own object as the
				// block object.
				GameControl.SetBlockObject(current.gameObject);
				GameControl.GotoScene("Home", animation: true);
			}
		}

		public static void OnHome()
		{
			// 続行不可
			if (IsAlive() == false)
			{
				return;
			}
			current.OnHomeEntity();
		}

		private void OnHomeEntity()
		{
			if (GameControl.IsBlocked(homeButton.gameObject))
			{
				return;
			}
			// A pending home action takes priority. Otherwise both stacks are cleared, so no
			// action left over from the previous screen runs after reaching Home.
			if (0 < homeAction.Count)
			{
				try
				{
					GameControl.SetBlockObject();
					System.Action action = homeAction.Pop();
					action();
				}
				catch (Exception ex)
				{
					Debug.LogWarning("OnHome: " + ex);
				}
			}
			else
			{
				ClearState();
				GameControl.SetBlockObject(current.gameObject);
				GameControl.GotoScene("Home", animation: true);
			}
		}

		public static void OnShop(bool isCoin)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// The block check uses the header object itself. isCoin is forwarded to
			// CashShopControl.Show.
			if (GameControl.IsBlocked(current.gameObject))
			{
				return;
			}
			current.StartCoroutine(current.ShopEnumerator(isCoin));
		}

		private void OnShopEntity()
		{
			if (GameControl.IsBlocked(gameObject))
			{
				return;
			}
			StartCoroutine(ShopEnumerator(true));
		}

		private IEnumerator ShopEnumerator(bool isCoin)
		{
			var control = _cashShopLayer.GetRootComponent<CashShopControl>();
			// Makes up to 300 attempts. Each one resets the layer root, waits a frame, loads the
			// scene, and checks again; the loop stops as soon as a control is found. If none is
			// found after all attempts, the shop simply does not open.
			for (var i = 0; i < 300 && control == null; ++i)
			{
				_cashShopLayer.root = null;
				yield return null;
				yield return _cashShopLayer.Load<CashShopControl>();
				control = _cashShopLayer.GetRootComponent<CashShopControl>();
			}
			if (control == null)
			{
				yield break;
			}
			control.gameObject.SetActive(true);
			yield return control.Show(isCoin);
		}

		public static void OnStamina()
		{
			if (IsAlive() == false)
			{
				return;
			}
			current.OnStaminaEntity();
		}

		private void OnStaminaEntity()
		{
			Debug.LogFormat("OnStamina: {0}", PlayerStatus.current.stamina);
			// A full stamina bar shows an alert. Otherwise the mode is chosen in this order:
			// ticket if there are enough recovery tickets, money if the token value covers the
			// cost, and the shop if neither holds.
			if (PlayerStatus.current.stamina.IsMax)
			{
				// スタミナマックス
				var stamina = GetMessage(12863u);
				var caption = GetMessage(18779u, stamina);
				ShowAlertDialog(GetMessage(12865u, stamina), caption);
			}
			else
			{
				StaminaRecoveryControl.RecoveryMode mode;
				// 回復チケットで足りる？
				if (PlayerStatus.current.staminaRecoveryCount >= PlayerStatus.current.staminaRecoveryTicketCost)
				{
					mode = StaminaRecoveryControl.RecoveryMode.Ticket;
				}
				else
				// 魔晶石が足りる？
				if (PlayerStatus.current.token.Value >= PlayerStatus.current.staminaRecoveryMoneyCost)
				{
					mode = StaminaRecoveryControl.RecoveryMode.Money;
				}
				// 購入しに行く
				else
				{
					mode = StaminaRecoveryControl.RecoveryMode.Shop;
				}
				Debug.LogFormat("OnStamina: {0}, {1}, {2}", PlayerStatus.current.staminaRecoveryCount, PlayerStatus.current.token, mode);
				ShowRecoveryDialog(StaminaType.Stamina, mode);
			}
		}

		public static void OnPvpTicket()
		{
			if (IsAlive() == false)
			{
				return;
			}
			current.OnPvpTicketEntity();
		}

		private void OnPvpTicketEntity()
		{
			// Recovery is offered only when the count is at or below pvpTicketEnableRecoveryMin.
			// For example, with a minimum of 0, a count of 1 shows the alert instead.
			if (PlayerStatus.current.pvpTicketCount.Value > PlayerStatus.current.pvpTicketEnableRecoveryMin)
			{
				// PvPチケットが回復不要
				var ticketName = GetMessage(12872u);
				var caption = GetMessage(12869u, ticketName);
				ShowAlertDialog(GetMessage(12866u, ticketName), caption);
			}
			else
			{
				StaminaRecoveryControl.RecoveryMode mode;
				// 回復チケットで足りる？
				if (PlayerStatus.current.pvpTicketRecoveryCount >= PlayerStatus.current.pvpTicketRecoveryTicketCost)
				{
					mode = StaminaRecoveryControl.RecoveryMode.Ticket;
				}
				else
				// 魔晶石が足りる？
				if (PlayerStatus.current.token.Value >= PlayerStatus.current.pvpTicketRecoveryMoneyCost)
				{
					mode = StaminaRecoveryControl.RecoveryMode.Money;
				}
				// 購入しに行く
				else
				{
					mode = StaminaRecoveryControl.RecoveryMode.Shop;
				}
				ShowRecoveryDialog(StaminaType.PvPTicket, mode);
			}
		}

		private void ShowRecoveryDialog(StaminaType type, StaminaRecoveryControl.RecoveryMode recoveryMode)
		{
			currentStaminaType = type;
			StaminaRecoveryControl target = null;
			// Every panel and button is hidden first, so only the chosen mode's panel and buttons
			// end up visible.
			ticketRecovery.gameObject.SetActive(false);
			moneyRecovery.gameObject.SetActive(false);
			staminaShop.gameObject.SetActive(false);
			ticketRecoveryButton.gameObject.SetActive(false);
			moneyRecoveryButton.gameObject.SetActive(false);
			recoveryCancelButton.gameObject.SetActive(false);
			staminaShopButton.gameObject.SetActive(false);
			staminaShopCancelButton.gameObject.SetActive(false);
			Item item = null;
			string bottomLabel;
			switch (recoveryMode)
			{
				// Ticket mode looks up a fixed item for each type. Money and Shop both use the
				// cash point item. A RaidBP type returns here before the dialog is shown.
				case StaminaRecoveryControl.RecoveryMode.Ticket:
					switch (type)
					{
						case StaminaType.Stamina:
							item = PlayerStatus.current.FindItem(30000u);
							break;
						case StaminaType.PvPTicket:
							item = PlayerStatus.current.FindItem(33000u);
							break;
						default:
							return;
					}
					target = ticketRecovery;
					ticketRecoveryButton.gameObject.SetActive(true);
					recoveryCancelButton.gameObject.SetActive(true);
					bottomLabel = GetMessage(12867u, item.name);
					break;
				case StaminaRecoveryControl.RecoveryMode.Money:
					target = moneyRecovery;
					item = Item.ForCashPoint();
					moneyRecoveryButton.gameObject.SetActive(true);
					recoveryCancelButton.gameObject.SetActive(true);
					bottomLabel = GetMessage(12867u, item.name);
					break;
				case StaminaRecoveryControl.RecoveryMode.Shop:
					target = staminaShop;
					item = Item.ForCashPoint();
					staminaShopButton.gameObject.SetActive(true);
					staminaShopCancelButton.gameObject.SetActive(true);
					bottomLabel = GetMessage(12868u, item.name);
					break;
				default:
					return;
			}
			uint icon;
			string stamina;
			string title;
			string topLabel;
			int cost;
			int value;
			int max;
			int recoveredValue;
			switch (type)
			{
				case StaminaType.Stamina:
					icon = 136850u;
					stamina = GetMessage(12863u);
					title = GetMessage(12869u, stamina);
					// Ticket mode uses the ticket cost. Money and Shop modes both use the money
					// cost.
					cost = recoveryMode == StaminaRecoveryControl.RecoveryMode.Ticket ? PlayerStatus.current.staminaRecoveryTicketCost : PlayerStatus.current.staminaRecoveryMoneyCost;
					topLabel = GetMessage(12873u, item.name, cost, stamina);
					max = PlayerStatus.current.stamina.Max;
					value = Mathf.Max(PlayerStatus.current.stamina.Value, 0);
					// recoveredValue is the stamina after recovery, current plus max, clamped at 0:
					// 12 of 50 becomes 62 of 50.
					recoveredValue = Mathf.Max(PlayerStatus.current.stamina.Value + max, 0);
					break;
				case StaminaType.PvPTicket:
					icon = 136851u;
					stamina = GetMessage(12872u);
					title = GetMessage(12869u, stamina);
					cost = recoveryMode == StaminaRecoveryControl.RecoveryMode.Ticket ? PlayerStatus.current.pvpTicketRecoveryTicketCost : PlayerStatus.current.pvpTicketRecoveryMoneyCost;
					topLabel = GetMessage(12874u, item.name, cost, stamina);
					max = PlayerStatus.current.pvpTicketMax.Value;
					value = Mathf.Max(PlayerStatus.current.pvpTicketCount.Value, 0);
					recoveredValue = Mathf.Max(PlayerStatus.current.pvpTicketCount.Value + max, 0);
					break;
				default:
					return;
			}
			if (target != null)
			{
				target.gameObject.SetActive(true);
				target.UsedItemName = item.name;
				target.UsedItem = item;
				target.BeforeItemNum = item.count.ToString("#,0");
				// With 3 items and a cost of 1, the panel shows "2". A negative result is replaced
				// by a message text instead of a number.
				var afterValue = item.count - cost;
				target.AfterItemNum = (afterValue >= 0 ? afterValue.ToString("#,0") : GetMessage(18857u));
				target.TopLabel = topLabel;
				target.BottomLabel = bottomLabel;
				target.StaminaMiniIconResUid = icon;
				target.StaminaName = stamina;
				target.SetBeforeStaminaNumber(value, max);
				target.SetAfterStaminaNumber(recoveredValue, max);
			}
			// The title is set before Show, so the dialog opens with the correct caption.
			staminaRecoveryDialog.titleText.text = title;
			staminaRecoveryDialog.Show();
		}

		[ContextMenu("Reset Ticket")]
		private void OnResetTicket()
		{
			// Editor-only context-menu helper that zeroes the recovery ticket count to test the
			// other modes.
			PlayerStatus.current.staminaRecoveryCount = 0;
		}

		[ContextMenu("Reset Money")]
		private void OnResetMoney()
		{
			// Editor-only context-menu helper that zeroes the cash point value so Shop mode can be
			// reached.
			PlayerStatus.current.token.Value = 0;
		}

		private void OnTicketRecovery()
		{
			// Depends on the type stored by the most recent ShowRecoveryDialog. The PvP recovery
			// call passes an integer read from the common key-value table by a fixed key.
			switch (currentStaminaType)
			{
				case StaminaType.Stamina:
					// チケットを使う (スタミナ回復)
					StartCoroutine(ApiControl.UserStaminaRecover(ApiUserRecoverstamina.ConsumeType.Ticket));
					break;
				case StaminaType.PvPTicket:
					// チケットを使う (チケット回復)
					StartCoroutine(ApiControl.PvPTicketRecovery(DB.Instance.CommonKeyValue.IntValue(38009u)));
					break;
				default:
					return;
			}
		}

		private void OnMoneyRecovery()
		{
			switch (currentStaminaType)
			{
				case StaminaType.Stamina:
					// 有償CPを使う (スタミナ回復)
					StartCoroutine(ApiControl.UserStaminaRecover(ApiUserRecoverstamina.ConsumeType.CashPoint));
					break;
				case StaminaType.PvPTicket:
					// 有償CPを使う (チケット回復)
					StartCoroutine(ApiControl.PvPTicketRecovery(DB.Instance.CommonKeyValue.IntValue(38010u)));
					break;
			}
		}

		private void OnStaminaShop()
		{
			// The recovery dialog is closed first, and the shop opens only after it has fully
			// closed.
			GameControl.SetBlockObject();
			staminaRecoveryDialog.Close(DialogControl.DialogResult.None);
			StartCoroutine(ShowShopDialog());
		}

		private IEnumerator ShowShopDialog()
		{
			yield return staminaRecoveryDialog.WaitOnClose();
			OnShop(true);
		}

		// エラー
		void OnError(ApiCore res)
		{
			// Uses `current`'s dialog, not this instance's.
			ApiControl.OnErrorDialog(res, current.confirmDialog);
		}

		/// <summary>
		/// 確認ダイアログの表示
		/// </summary>
		/// <param name="text">表示テキスト</param>
		/// <param name="caption">キャプション</param>
		/// <param name="okName">OKボタンの名称</param>
		/// <param name="cancelName">キャンセルボタンの名称</param>
		/// <param name="okAction">OKボタンを押したときのオペレーション</param>
		/// <param name="cancelAction">キャンセルボタンを押したときのオペレーション</param>
		/// <returns></returns>
		public static DialogControl ShowConfirmDialog(string text, string caption = null, string okName = "OK", string cancelName = "キャンセル", Action okAction = null, Action cancelAction = null, bool isDontCloseBlocker = false)
		{
			// Returns null when there is no header. If the dialog is blocked, it is returned
			// without showing new content. Otherwise input is blocked and the content is shown
			// once any open dialog has closed.
			if (IsAlive() == false)
			{
				return null;
			}
			if (GameControl.IsBlocked(current.confirmDialog.gameObject))
			{
				return current.confirmDialog;
			}
			GameControl.SetBlockObject();
			current.StartCoroutine(current.ShowDialogLayter(() =>
			{
				current.confirmDialog.ShowConfirmDialog(text, caption, okName, cancelName, okAction, cancelAction, cancelAction, isDontCloseBlocker);
			}));
			return current.confirmDialog;
		}

		/// <summary>
		/// 通知ダイアログの表示
		/// </summary>
		/// <param name="text">表示テキスト</param>
		/// <param name="caption">キャプション</param>
		/// <param name="okName">OKボタンの名称</param>
		/// <param name="okAction">OKボタンを押したときのオペレーション</param>
		/// <returns></returns>
		public static DialogControl ShowAlertDialog(string text, string caption = null, string okName = "OK", Action okAction = null, bool isDontCloseBlocker = false)
		{
			// Same flow as ShowConfirmDialog, but with a single OK action.
			if (IsAlive() == false)
			{
				return null;
			}
			if (GameControl.IsBlocked(current.confirmDialog.gameObject))
			{
				return current.confirmDialog;
			}
			GameControl.SetBlockObject();
			current.StartCoroutine(current.ShowDialogLayter(() =>
			{
				current.confirmDialog.ShowAlertDialog(text, caption, okName, okAction, isDontCloseBlocker);
			}));
			return current.confirmDialog;
		}

		private IEnumerator ShowDialogLayter(Action callback)
		{
			// An open dialog is closed with None, and the method waits for it to finish before the
			// callback fills in the new content.
			if (confirmDialog.isActiveAndEnabled)
			{
				confirmDialog.Close(DialogControl.DialogResult.None);
				yield return confirmDialog.WaitOnClose();
			}
			callback();
		}

		public static IEnumerator WaitOnClose()
		{
			// Has no IsAlive check, so it must only be called after a header exists.
			yield return current.StartCoroutine(current.confirmDialog.WaitOnClose());
		}

		public static void StartMissionPopup()
		{
			if (IsAlive() == false)
			{
				return;
			}
			current.missionPopup.StartMissionPopup();
		}

		public static void StopMissionPopup()
		{
			// Null check equivalent to IsAlive.
			if (current == null)
			{
				return;
			}
			current.missionPopup.StopMissionPopup();
		}

		public static void SetEnable(bool header, bool back, bool home, StaminaType stamina = StaminaType.Stamina)
		{
			if (IsAlive() == false)
			{
				return;
			}
			current.headerGroup.SetActive(header);
			// The Back and Home toggles act on each button's parent. Exactly one of the stamina,
			// PvP and RaidBP groups ends up visible.
			current.backButton.transform.parent.gameObject.SetActive(back);
			current.homeButton.transform.parent.gameObject.SetActive(home);
			current.staminaObject.gameObject.SetActive(stamina == StaminaType.Stamina);
			current.pvpTicketObject.gameObject.SetActive(stamina == StaminaType.PvPTicket);
			current.raidBP.gameObject.SetActive(stamina == StaminaType.RaidBP);
		}

		public static void SetTitle(uint message_id)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// An id of 0 hides the title and leaves the previous text in place.
			current.title.gameObject.SetActive(message_id != 0);
			if (message_id == 0)
			{
				return;
			}
			current.title.text = MessageManager.Instance.GetMessage(message_id);
		}

		public static void SetBG(uint bg_id, bool isEnable = false)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// An id of 1 returns without touching the BG. A resource id of 0 hides it; otherwise
			// the image is loaded through ImageCache.
			if (bg_id == 1)
			{
				return;
			}
			uint resId = DB.Instance.BGImage.get_resId(bg_id);
			if (resId == 0)
			{
				current.bg.gameObject.SetActive(false);
				return;
			}
			current.bg.gameObject.SetActive(true);
			ImageCache.SubscribeToImage(current.bg, resId, isEnable);
		}

		public static void SetBG(Sprite sprite)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// Replaces the sprite only, without changing whether the BG is active.
			current.bg.sprite = sprite;
		}

		public static bool IsAlive()
		{
			return current != null;
		}

		public static void SetCanvasCamera(GameObject[] roots, float headerDistance, float bgDistance)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// Uses the Canvas found on roots, and only that canvas's worldCamera, for both header
			// and background.
			var canvas = roots.GetComponent<Canvas>();
			if (canvas != null) {
				SetDistance(canvas.worldCamera, headerDistance, bgDistance);
			}
		}

		public static void SetDistance(Camera worldCamera, float headerDistance, float bgDistance)
		{
			if (IsAlive() == false)
			{
				return;
			}
			// Both canvases share one camera and differ only in their plane distances, which sets
			// their depth order in front of that camera.
			current.headerCanvas.worldCamera = worldCamera;
			current.bgCanvas.worldCamera = worldCamera;
			current.headerCanvas.planeDistance = headerDistance;
			current.bgCanvas.planeDistance = bgDistance;
		}

		/// <summary>
		/// ホーム画面に戻るボタンの表示判定
		/// </summary>
		/// <returns>無効: false</returns>
		public static bool IsActiveHomeButton()
		{
			if (IsAlive() == false)
			{
				return false;
			}
			return current.homeButton.gameObject.activeInHierarchy;
		}

		public static void SetInteractiveStaminaButton(bool isInteractable)
		{
			if (IsAlive() == false)
			{
				return;
			}
			if (current.staminaButton != null)
			{
				current.staminaButton.interactable = isInteractable;
			}
		}

		public static void SetInteractiveShopButton(bool isInteractable)
		{
			if (IsAlive() == false)
			{
				return;
			}
			if (current.shopButton != null)
			{
				current.shopButton.interactable = isInteractable;
			}
		}

		public static int GetHeaderCanvasOrder()
		{
			// Returns 0 when there is no header or no canvas.
			return IsAlive() && current.headerCanvas != null ? current.headerCanvas.sortingOrder : 0;
		}

		public static RaidBPDisplayControl GetRaidBP()
		{
			return current != null ? current.raidBP : null;
		}

		private string GetMessage(uint msgId, params object[] args)
		{
			// Returns an empty string until the OutGameText message group is ready, so early calls
			// produce blank labels rather than failing.
			if (MessageManager.Instance.IsReadyGroup(MESSAGEGROUP.Defs.OutGameText) == false)
			{
				return string.Empty;
			}
			return MessageManager.Instance.GetMessage(msgId, args);
		}
	}
}
