/*
 * Drives the sortie-selection screen, where the player picks one of their saved decks, a helper
 * team or a PvP rival, and then starts a battle, a PvP match or the tutorial battle. Start clears
 * the five team slots, decides PvP or not from BattleMode, and launches _Start, which loads player
 * data, fetches the helper or rival list and wires every button. OnUnitNumber is the central
 * refresh: it clones the chosen deck into PlayerStatus.current and resets _arrangedDeck,
 * _beforeDeck and unitNum, which the arrange dialog, unit detail button and sortie code all read.
 * Sortie requests go through OnOperation, a stamina or ticket check, the edit-confirm dialog, and
 * then a coroutine that calls the server and changes scene.
 */
#pragma warning disable 0108

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sound;
using Message;
using DBaccessor;
using Caltenex.WebNetwork;
using System;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using Caltenex.WebNetwork.AutoReflection;
using Tiger.Common;
using Tiger.OutGame;

namespace Tiger.OutGame
{
	// 出撃選択画面
	public class DeckSelectControl : MonoBehaviour
	{
		[Header("UnitButton")]
		public ButtonAdapter switchCardOrTankButton;
		/// <summary>
		/// Opens the unit edit scene for the deck at unitNum.
		/// </summary>
		public ButtonAdapter unitDetailButton;
		/// <summary>
		/// Not referenced in this class; deck selection goes through unitToggle instead.
		/// </summary>
		public ButtonAdapter[] unitButton;
		/// <summary>
		/// Opens _deckArrangeDialog on _arrangedDeck.
		/// </summary>
		public ButtonAdapter _arrangeButton;

		[Header("Other Users List")]
		public Text titleText;
		public SupportTeamControl supportTeamControl;
		public PvPRivalListControl pvpRivalListControl;

		[Header("Team Card Icon")]
		public CardIconControl[] teamCardIcon;

		[Header("Team Tank Icon")]
		public TankIconControl[] teamTankIcon;

		[Header("Team Unknown Icon")]
		public Image[] teamUnknownIcon;
		public Text unitNumber;
		public Text totalPowerNumber;
		public Text staminaNumber;
		/// <summary>
		/// Set once in Start from BattleMode; chooses PvP or normal widgets, texts and sortie paths
		/// for the whole screen.
		/// </summary>
		private bool isPVP;

		[Header("Operation")]
		public ButtonAdapter operationButton;

		// ############################## 並び順 ##############################

		[Header("Unit Select")]
		public List<Toggle> unitToggle;

		/// <summary>
		/// Member order matters: the cast to int indexes sortOrderString and sortOrderToggle, and
		/// ToString() gives the rule key passed to FriendTeamSortRule.
		/// </summary>
		private enum SortOrder
		{
			Rank,
			TotalPower,
			LoginTime,
		}

		[Header("Deck Detail Dialog")]
		[SerializeField]
		public DeckArrangeDialog _deckArrangeDialog;

		[Header("Sort Dialog")]
		public DialogControl sortDialog;
		public ButtonAdapter sortButton;
		public ButtonAdapter sortOrderButton;
		public List<Toggle> sortOrderToggle;

		private string[] sortOrderType = new string[] { "Rank", "TotalPower", "LoginTime" };
		private string[] sortOrderString;
		/// <summary>
		/// Defaults to Rank (value 0) until the sort dialog's OK reads the toggles.
		/// </summary>
		DeckSelectControl.SortOrder sortOrder;
		public Text sortOrderText;
		public Toggle sortOrderAscOrDec;

		[Header("Edit Confirm Dialog")]
		[SerializeField] private DialogControl _editConfirmDialog;
		[SerializeField] private Text _editConfirmTitleText;
		[SerializeField] private Image _editConfirmIcon;
		[SerializeField] private Image _editConfirmMiniIcon;
		[SerializeField] private Text _editConfirmItemNameText;
		[SerializeField] private Text _editConfirmItemBeforeNumText;
		[SerializeField] private Text _editConfirmItemAfterNumText;
		[SerializeField] private Text _editConfirmText;
		[SerializeField] private Text _editConfirmCannotContinueText;
		/// <summary>
		/// Replaced on every ShowEditConfirmDialog call and run by the confirm dialog's OK handler
		/// registered in _Start.
		/// </summary>
		private Action _editConfirmAction;

		[Header("Enable in PVP")]
		public ButtonAdapter pvpReloadButton;
		public ButtonAdapter pvpSortieButton;
		public Text pvpSortieCostText;

		[Header("Disable in PVP")]
		public GameObject windowButtonSet;
		public ButtonAdapter sortieButton;

		/// <summary>
		/// false shows card icons in the team slots, true shows tank icons; flipped only by
		/// switchCardOrTankButton.
		/// </summary>
		bool isCardOrTank = false;
		/// <summary>
		/// Index into PlayerStatus.current.deckList of the deck currently shown; set only by
		/// OnUnitNumber.
		/// </summary>
		int unitNum;

		/// <summary>
		/// Returns an empty string instead of a lookup while the OutGameText message group is not
		/// loaded, so labels set that early stay blank.
		/// </summary>
		private string GetMessage(int msgId, params object[] args)
		{
			if (!MessageManager.Instance.IsReadyGroup(MESSAGEGROUP.Defs.OutGameText)) {
				return string.Empty;
			}
			return MessageManager.Instance.GetMessage((uint)msgId, args);
		}

		/// <summary>
		/// Returns the index of the first toggle that is on, or -1 when none is; for toggles [off,
		/// on, on] it returns 1.
		/// </summary>
		private int toggleValue(List<Toggle> toggleList)
		{
			for (int i = 0; i < toggleList.Count; i++) {
				if (toggleList[i].isOn) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Turns on only the toggle at position selection and turns the rest off; the default -1
		/// leaves every toggle off. When call is given it is added as a listener on every toggle
		/// after that toggle's isOn is set.
		/// </summary>
		private void initToggle(List<Toggle> toggleList, UnityAction<bool> call = null, int selection = -1)
		{
			int i = 0;
			foreach (Toggle toggle in toggleList) {
				toggle.isOn = i == selection;
				if (call != null) {
					toggle.onValueChanged.AddListener(call);
				}
				i++;
			}
		}

		void Start()
		{
			// 表示をクリア
			CardIconControl.SetStatusType("LevelSort");
			TankIconControl.SetStatusType("LevelSort");
			Deck.ClearAll();

			// Assumes teamCardIcon, teamTankIcon and teamUnknownIcon each hold at least five
			// entries, one per team slot.
			for (int i = 0; i < 5; i++) {
				teamCardIcon[i].gameObject.SetActive(false);
				teamTankIcon[i].gameObject.SetActive(false);
				teamUnknownIcon[i].enabled = true;
			}

			this.isPVP = Common.BattleMode.Instance.mode == (uint)Common.BattleMode.Mode.PVP;

			supportTeamControl.enabled = !this.isPVP;
			pvpRivalListControl.enabled = this.isPVP;

			titleText.text = isPVP ? GetMessage(13049) : GetMessage(13048);

			pvpReloadButton.gameObject.SetActive(isPVP);
			pvpSortieButton.gameObject.SetActive(isPVP);
			pvpSortieButton.interactable = false;

			windowButtonSet.SetActive(!isPVP);
			sortieButton.gameObject.SetActive(!this.isPVP);
			sortieButton.interactable = false;

			// Redraws all five slots from currentDeck after flipping the mode; an empty team shows
			// only the unknown icon.
			switchCardOrTankButton.onClick.AddListener(() => {
				isCardOrTank = !isCardOrTank;
				var deck = PlayerStatus.current.currentDeck;
				for (int i = 0; i < 5; i++) {
					if (!deck.team[i].IsEmpty()) {
						teamCardIcon[i].card = deck.team[i].card[0];
						teamTankIcon[i].tank = deck.team[i].tank;
						teamCardIcon[i].gameObject.SetActive(!isCardOrTank);
						teamTankIcon[i].gameObject.SetActive(isCardOrTank);
						teamUnknownIcon[i].enabled = false;
					} else {
						teamCardIcon[i].gameObject.SetActive(false);
						teamTankIcon[i].gameObject.SetActive(false);
						teamUnknownIcon[i].enabled = true;
					}
				}
			});

			// The rest of the setup waits inside the coroutine until player data has loaded.
			StartCoroutine(_Start());
		}

		IEnumerator _Start()
		{
			if (isPVP && HeaderControl.IsAlive()) {
				HeaderControl.SetBG(10009, true);
			}
			// Everything below reads PlayerStatus.current, so the load must finish first.
			yield return PlayerStatus.current.LoadData();
			if (isPVP) {
				// ----- PvP -----
				yield return loadPvpMatchinglist();
			} else if( LocalSaveData.Instance.IsTutorial() ){
				// ----- チュートリアル -----
				PlayerStatus.current.battleFriendList = new List<FriendTeam>();
				// The tutorial uses a single locally built helper team instead of a server
				// request.
				PlayerStatus.current.battleFriendList.Add(TutorialStateControl.CreateTutorialBattleFriendList());
				supportTeamControl.Init(PlayerStatus.current.battleFriendList, () => {
					supportTeamControl.OnSort(new FriendTeamSortRule("LoginTime", false), false);//サーバー順
				});
			}else{
				// ----- BATTLE -----
				yield return ApiControl.BattleFriendList(res => {
					Debug.LogWarning("友軍リスト取得: " + PlayerStatus.current.battleFriendList.Count);
					PlayerStatus.current.battleFriendList.ForEach(a => {
						Debug.LogWarningFormat("友軍: {0}/{1}, {2}, {3}, leader={4}", a.team.tank.tank_id, DB.Instance.TankInfo.GetSize(), a.team.tank.tank_id >= DB.Instance.TankInfo.GetSize(), a, a.player.card);
					});
					supportTeamControl.Init(PlayerStatus.current.battleFriendList, () => {
						supportTeamControl.OnSort(new FriendTeamSortRule("Rank", true), true);//初期ソートは隊長ランクの降順にする
					});
				});
			}

			//再読み込みボタンイベント
			this.pvpReloadButton.onClick.AddListener(()=> {
				StartCoroutine(this.loadPvpMatchinglist());
			});

			//ユニット詳細
			unitDetailButton.onClick.AddListener(() => {
				// 戻ってきたときに、ちゃんと現在の巨神兵へカーソルを当たる用にする.

				uint msg_id = 11987;//BATTLEメッセージ.
				// Message id defaults to the battle one, is replaced for PvP, and for other modes
				// is replaced only when GetMode reports FREE.
				if (BattleMode.Instance.mode == (uint)Tiger.Common.BattleMode.Mode.PVP)
				{
					msg_id = 11989;//PVPメッセージ.
				}
				else
				{
					int difficulty = 0;
					uint chapter_id = 0;
					uint mode = 0;
					BattleMode.Instance.GetMode(ref mode, ref chapter_id, ref difficulty);
					if (mode == (uint)BattleMode.Mode.FREE)
					{
						msg_id = 11988;//フリーメッセージ.
					}
				}

				// Pushes a header state that reopens the "DeckSelect_002" scene with the chosen
				// message id.
				HeaderControl.PushState(() => {
					GameControl.GotoScene(
						"DeckSelect_002", true, true, true,
						isPVP ? HeaderControl.StaminaType.PvPTicket : HeaderControl.StaminaType.Stamina,
						1,
						msg_id,
						true, 15f, 100f);
				});
				// Seeds currentDeck and arrangedDeck from deckList[unitNum] before switching to
				// "UnitEdit".
				PlayerStatus.current.currentDeckIndex = unitNum;
				PlayerStatus.current.currentDeck = Deck.Clone(PlayerStatus.current.deckList[unitNum]);
				PlayerStatus.current.arrangedDeck = Deck.Clone(PlayerStatus.current.currentDeck);
				GameControl.GotoScene(
						"UnitEdit", true, true, true,
						isPVP ? HeaderControl.StaminaType.PvPTicket : HeaderControl.StaminaType.Stamina,
						1,
						10123,
						true, 15f, 100f);
			});

			//並び順.
			_arrangedDeck		= PlayerStatus.current.arrangedDeck;
			// _beforeDeck is a separate clone, so edits to _arrangedDeck can be compared against
			// it.
			_beforeDeck			= Deck.Clone(PlayerStatus.current.arrangedDeck);
			_arrangeButton.onClick.AddListener(() => {
				_deckArrangeDialog.Open(_arrangedDeck);
			});
			_deckArrangeDialog.SetCloseAction(( DeckArrangeDialog.ButtonState state ) =>
			{
				switch(state)
				{
					case DeckArrangeDialog.ButtonState.OK:
					{
						// Only OK is handled; any other close state leaves _arrangedDeck and
						// the saved deck unchanged.
						_arrangedDeck = _deckArrangeDialog.ArrangedDeck;

						// A request goes out only when DeckUtility reports a difference between
						// the two decks; an unchanged deck closes the dialog without a server
						// call.
						if(_beforeDeck != null
						&& _arrangedDeck != null
						&& DeckUtility.HasBeenChangedDeck( _beforeDeck, _arrangedDeck ) == true )
						{
							// ローカルだけ更新して、サーバーにはそのまま送って、編成ロジックと同期とる。
							StartCoroutine(
									ApiControl.TeamSet(
									_arrangedDeck,
									(ApiTeamSet res) => {
										// After the server accepts, the new order becomes the
										// baseline and is written into deckList[unitNum] and
										// currentDeck.
										_beforeDeck = Deck.Clone( _arrangedDeck );

										PlayerStatus	status	= PlayerStatus.current;
										Deck			deck	= Deck.Clone( _arrangedDeck );
										PlayerStatus.current.deckList[unitNum]	= deck;

										status.currentDeck	= deck;

										// OnUnitNumber then re-clones from deckList, redraws the
										// slots and resets _arrangedDeck and _beforeDeck to the
										// saved deck.
										OnUnitNumber( unitNum ); } ) );
						}
						break;
					}
				}
			});

			_deckArrangeDialog.Initialize();
			
			// Runs every frame until this component is destroyed (AddTo(this)).
			this.UpdateAsObservable().Subscribe( x => {
				_deckArrangeDialog.Update();

				if(this.isPVP)
				{
					// PvP sortie needs a deck leader card, a leader tank and a selected rival;
					// normal sortie needs only the leader card and tank.
					pvpSortieButton.interactable = PlayerStatus.current.currentDeck.DeckLeader.Leader != null && PlayerStatus.current.currentDeck.DeckLeader.tank != null && this.pvpRivalListControl.CurrentRivalData != null;
				}
				else
				{
					sortieButton.interactable = PlayerStatus.current.currentDeck.DeckLeader.Leader != null && PlayerStatus.current.currentDeck.DeckLeader.tank != null;
				}
			}).AddTo(this);

			// デッキ部編成画面の機能
			// ユニットナンバー
			initToggle(unitToggle, (bool isOn) =>  {
				// Listeners also fire when a toggle turns off, so only the toggle turning on
				// triggers a refresh.
				if (isOn) {
					var n = toggleValue(unitToggle);
					if (n != -1) OnUnitNumber(n);
				}
			}, PlayerStatus.current.currentDeckIndex);

			// 並び替え
			sortButton.onClick.AddListener(() => {
				// Resets the dialog toggles to the current sortOrder each time it opens, without
				// adding listeners.
				initToggle(sortOrderToggle, null, (int)sortOrder);
				sortDialog.Show();
			});
			
			// Entries follow SortOrder order: Rank, TotalPower, LoginTime.
			sortOrderString = new string[] {
				GetMessage (13045), GetMessage (13046), GetMessage (13047)
			};
			
			// Flipping ascending/descending re-sorts at once with the current key.
			sortOrderAscOrDec.onValueChanged.AddListener((bool _) => {
				OnSort();
			});
			
			sortDialog.OnNext(() => {
				// Stores the chosen key, updates the label, then re-sorts the helper list.
				this.sortOrder = (DeckSelectControl.SortOrder)this.toggleValue(this.sortOrderToggle);
				this.sortOrderText.text = this.sortOrderString[(int)this.sortOrder];
				this.OnSort();
			});

			sortOrderText.text = sortOrderString[(int)sortOrder];

			// ----- 初期化 -----
			if (isPVP)
			{
				if (this.pvpSortieCostText != null)
				{
					// Message 12854 formats the sortie cost; PvP uses the ticket cost and skips
					// the stamina label.
					pvpSortieCostText.text = MessageManager.Instance.GetMessage(12854, PvPData.SortieCost);
				}
			}
			else if( StageSelectRecord.current.Stage != null )
			{
				// Skipped when no stage is selected, leaving the label as set in the scene.
				staminaNumber.text = MessageManager.Instance.GetMessage( 12854, StageSelectRecord.current.Stage.CostStamina );
			}

			//出撃 / PvPマッチング
			operationButton.onClick.AddListener( OnOperation );
			// Both buttons share one handler; OnOperation chooses the path from the mode.
			pvpSortieButton.onClick.AddListener( OnOperation );

			// Explicit first refresh, because initToggle sets isOn before attaching each toggle's
			// listener, so the initial selection does not call OnUnitNumber.
			OnUnitNumber(PlayerStatus.current.currentDeckIndex);
			
			ResultData.current.SetPreFollowerList(null);

			//編成確認ダイアログがあるならそのすべてのボタンに 確認ダイアログ内のボタンの OKボタンが押された後に実行したいアクションを登録する。
			if( this._editConfirmDialog != null )
			{
				// Registered once; each press of OK runs whatever action the last
				// ShowEditConfirmDialog stored.
				this._editConfirmDialog.OnNext(() =>
				{
					if( this._editConfirmAction != null )
					{
						this._editConfirmAction();
					}
				});
			}

			HeaderControl.StartMissionPopup();	// ミッションのポップアップを開く
		}

		/// <summary>取得したマッチング一覧を表示する</summary>
		private IEnumerator loadPvpMatchinglist()
		{
			// Clears the old rivals before the request so the list holds only the new response.
			PlayerStatus.current.pvpRivalList.Clear();
			yield return ApiControl.PvPMatchinglist((ApiPvpMatchinglist res) => {
				this.pvpRivalListControl.SetData(PlayerStatus.current.pvpRivalList);
				// Rivals are shown sorted by total power, with true as the second argument.
				pvpRivalListControl.OnSort(new PvPRivalSortRule("TotalPower", true));
			});
		}
		
		// 左端上部の表示
		void OnUnitNumber(int index)
		{

			// Both decks are clones, so edits to currentDeck or arrangedDeck do not change
			// deckList until a save writes them back.
			PlayerStatus.current.currentDeck = Deck.Clone( PlayerStatus.current.deckList[index] );
			PlayerStatus.current.arrangedDeck = Deck.Clone( PlayerStatus.current.currentDeck );

			totalPowerNumber.text = PlayerStatus.current.currentDeck.TotalPower.ToString();
			// Shows a 1-based number: index 0 is shown as unit 1.
			unitNumber.text = GetMessage(10006, index + 1);

			var deck = PlayerStatus.current.currentDeck;
			for (int i = 0; i < 5; i++) {
				// A slot counts as filled here when its first card is non-null; the switch button
				// uses IsEmpty() for the same test.
				if (deck.team[i].card[0] != null) {
					teamCardIcon[i].card = deck.team[i].card[0];
					teamTankIcon[i].tank = deck.team[i].tank;
					teamCardIcon[i].gameObject.SetActive(!isCardOrTank);
					teamTankIcon[i].gameObject.SetActive(isCardOrTank);
					teamUnknownIcon[i].enabled = false;
				} else {
					teamCardIcon[i].gameObject.SetActive(false);
					teamTankIcon[i].gameObject.SetActive(false);
					teamUnknownIcon[i].enabled = true;
				}
			}

			_arrangedDeck	= Deck.Clone( PlayerStatus.current.arrangedDeck );//前いた場所から移動したかもしれないのでこっちも。
			// _beforeDeck holds the same object as currentDeck, not a copy.
			_beforeDeck		= deck;			// ユニットを操作したとき初期化してる
			unitNum			= index;
		}

		void OnOperation()
		{
			// Ignores the press while this object or input is blocked.
			if ( GameControl.current.blockObject == gameObject ) return;
			if ( GameControl.IsBlocked( gameObject ) == true ) return;
			
			// Tutorial is checked first, so it overrides both PvP and normal battle.
			if (LocalSaveData.Instance.IsTutorial()) {
				OnTutorial();
				return;
			}

			uint badge_val = BattleMode.Instance.mode;
			if (badge_val == (uint)BattleMode.Mode.PVP)
			{
				OnPvP();
			}
			else
			{
				OnBattle();
			}
		}

		// バトル開始
		void OnBattle()
		{
			// Not enough stamina releases the block and opens the stamina prompt without a confirm
			// dialog.
			if (PlayerStatus.current.stamina.Value < StageSelectRecord.current.Stage.CostStamina)
			{
				GameControl.SetBlockObject(null);
				HeaderControl.OnStamina();
				return;
			}
			this.ShowEditConfirmDialog(() => {
				StartCoroutine(_OnBattle());
			});
		}
		IEnumerator _OnBattle ()
		{
			SoundManager.PlaySE (SOUNDSE.Defs.SE_1010);
			// A null helper team is allowed; friend id and helper power are then sent as 0.
			FriendTeam supportTeam = supportTeamControl.currentBattleFriend;
			PlayerStatus.current.currentBattleFriend = supportTeam;
			uint stageId = StageSelectRecord.current.Stage.StageId;
			int deckId = PlayerStatus.current.currentDeck.number;
			var friendId = supportTeam == null ? 0 : supportTeam.player.friendId;
			uint friendTeamTotalPower = (uint)(supportTeam == null ? 0 : supportTeam.TotalPower);
			uint mode = 0;
			// 100 is the chapter value handed to GetMode by ref before the request.
			uint chapter_id = 100;
			int difficulty = 0;
			Tiger.Common.BattleMode.Instance.GetMode(ref mode, ref chapter_id, ref difficulty);
			yield return StartCoroutine (ApiControl.BattleStart (stageId, deckId, friendId, chapter_id, mode, friendTeamTotalPower, res => {
				TalkSDControl.SetStageTalk (TalkSDControl.PlayMode.BeforeBattle);
				HeaderControl.ClearState();
				ImageCache.Clear(); // メモリ容量を取る為に取りあえず入れる
				// タットフレンド
				if (supportTeam != null && !supportTeam.player.isFriend) {
					Friend follower = supportTeam.player;
					// 今回の戦闘にて成功したタットフレンドは次画面に引き継ぎ
					ResultData.current.SetPreFollowerList(new Friend[]{follower});
				}
				
				PlayerStatus.current.currentDeckIndex = unitNum;
				// A cleared stage with scenario skip on goes straight to Battle; otherwise the
				// pre-battle Talk scene plays first.
				if ( StageSelectRecord.current.Stage.IsCleared &&
					LocalSaveData.Instance.scenario_skip ) {
					GameControl.GotoScene ("Battle");
				} else {
					GameControl.GotoScene ("Talk");
				}
			}));
		}
		
		// PvP開始
		void OnPvP()
		{
			// Outside a PvP period the player sees an alert whose button goes back from this
			// screen.
			if (!PvPData.IsHolding)
			{
				GameControl.SetBlockObject(null);
				string title = GetMessage(12520);
				string btnText = GetMessage(12507);
				HeaderControl.ShowAlertDialog(title, null, btnText, () => { HeaderControl.OnBack(); });
				return;
			}

			// Not enough tickets releases the block and opens the ticket prompt.
			if (PlayerStatus.current.pvpTicketCount.Value < PvPData.SortieCost)
			{
				GameControl.SetBlockObject(null);
				HeaderControl.OnPvpTicket();
				return;
			}
			this.ShowEditConfirmDialog(() =>
			{
				StartCoroutine( _OnPvP() );
			});
		}

		// PvP開始処理（コルーチン）
		IEnumerator _OnPvP()
		{
			int deckId = PlayerStatus.current.currentDeck.number;

			// 対戦情報
			PvPMatchingControl.rivalDeck = null;
			// Uses the rival selected in pvpRivalListControl; the sortie button is enabled only
			// while one is selected.
			yield return StartCoroutine(ApiControl.PvpVsinfo(pvpRivalListControl.CurrentRivalData.Player.friendId, deckId, (ApiPvpVsinfo res) => {
				// Without vs_user_info the handler returns and the scene stays on this screen.
				if (res.response.replace == null || res.response.replace.vs_user_info == null)
					return;
				
				PvPMatchingControl.rivalDeck = res.response.replace.vs_user_info;
				PvPMatchingControl.rivalFavoriteCardUid = res.response.replace.vs_user_fav_card_uid;

				Debug.Log("OnPvP: " + StageSelectRecord.current.Stage, this);
				
				HeaderControl.ClearState();
				GameControl.GotoScene("PvPmatching", false, true, true, HeaderControl.StaminaType.Stamina, 1, 0, true, 15f, 100f);
			}));
		}

		// チュートリアル対戦開始
		void OnTutorial()
		{
			// Tutorial cannot start without a helper team chosen; the press only releases the block.
			FriendTeam supportTeam = supportTeamControl.currentBattleFriend;
			// Returning early keeps the screen usable so another press can follow once a helper is
			// chosen.
			if (supportTeam == null)
			{
				GameControl.SetBlockObject(null);
				return;
			}
			SoundManager.PlaySE (SOUNDSE.Defs.SE_1010);
			PlayerStatus.current.currentBattleFriend = supportTeam;
			StartCoroutine(ApiControl.TutorialStageStart(res => {
				LocalSaveData.Instance.SetTutorialProgress(1200);
				GameStatus.CurrentBattleMode = GameStatus.BattleMode.Single;
				// Drops are replaced with an empty list before entering Battle.
				NetRefStageStart.ReplaceDrop(new List<NwoStagedrop>());
				HeaderControl.ClearState();
				ImageCache.Clear(); // メモリ容量を取る為に取りあえず入れる
				GameControl.GotoScene("Battle", false, false, false);
			}));
		}

		//表示更新用デッキ. ローカル内とサーバーの内容を保存したりしなくっちゃ。
		Deck		_arrangedDeck;
		Deck		_beforeDeck;

		//-----------------

		/// <summary>編成確認ダイアログ用データ</summary>
		private struct ConfirmDialogData
		{
			/// <summary>
			/// Every field is filled by GetConfirmDialogData.
			/// </summary>
			public string Title { get; set; }
			public string TopText { get; set; }
			public uint IconResUid { get; set; }
			public string CostName { get; set; }
			public int BeforeNum { get; set; }
			public int AfterNum { get; set; }
			public string BottomText { get; set; }
		}

		/// <summary>編成確認ダイアログを表示する</summary>
		private void ShowEditConfirmDialog( Action okAction = null )
		{
			// Each widget is optional and is skipped when not assigned.
			DeckSelectControl.ConfirmDialogData	data			= this.GetConfirmDialogData( this.isPVP );

			//タイトルテキスト
			if( this._editConfirmTitleText != null )
			{
				this._editConfirmTitleText.text = data.Title;
			}

			//本文テキスト
			if( this._editConfirmText != null )
			{
				this._editConfirmText.text = data.TopText;
			}

			//アイコン大
			if( this._editConfirmIcon != null )
			{
				ImageCache.SubscribeToImage( this._editConfirmIcon,		data.IconResUid, false );
			}

			//アイコン小
			if( this._editConfirmMiniIcon != null )
			{
				ImageCache.SubscribeToImage( this._editConfirmMiniIcon, data.IconResUid, false );
			}

			//消費アイテム名テキスト
			if( this._editConfirmItemNameText != null )
			{
				this._editConfirmItemNameText.text = data.CostName;
			}

			//消費前テキスト
			if( this._editConfirmItemBeforeNumText != null )
			{
				// "#,0" adds group separators: 1234 shows as "1,234".
				this._editConfirmItemBeforeNumText.text = data.BeforeNum.ToString("#,0");
			}

			//消費後テキスト
			if( this._editConfirmItemAfterNumText != null )
			{
				this._editConfirmItemAfterNumText.text = data.AfterNum.ToString("#,0");
			}

			//本文テキスト(下)
			if( this._editConfirmCannotContinueText != null )
			{
				this._editConfirmCannotContinueText.text = data.BottomText;
			}

			// With no confirm dialog assigned, nothing opens and okAction never runs.
			if( this._editConfirmDialog != null )
			{
				// 確認ダイアログの OKボタンを押された後に実行したい処理を登録
				this._editConfirmAction = okAction;

				// 編成確認ダイアログを出すので、あたり判定は無視させる。
				GameControl.SetBlockObject( null );

				this._editConfirmDialog.Show();
			}
		}

		/// <summary>編成確認ダイアログ用データを取得する</summary>
		/// <param name="isPvP">PvPの場合は true</param>
		/// <returns>編成確認ダイアログ用データの構造体</returns>
		private DeckSelectControl.ConfirmDialogData GetConfirmDialogData( bool isPvP )
		{
			// The only caller passes this.isPVP, so the isPvP parameter and the field agree.
			DeckSelectControl.ConfirmDialogData	data;
			data							= new DeckSelectControl.ConfirmDialogData();

			string	costItemName	= this.isPVP ? MessageManager.Instance.GetMessage(12872) : MessageManager.Instance.GetMessage(12863);
			// Cost is the PvP sortie ticket cost, or the selected stage's stamina cost.
			int		costNum			= this.isPVP ? PvPData.SortieCost : StageSelectRecord.current.Stage.CostStamina;

			// タイトル
			data.Title				= MessageManager.Instance.GetMessage( 18581, costItemName );

			//テキスト（最初）
			data.TopText			= this.isPVP ? MessageManager.Instance.GetMessage( 18855, costItemName, costNum )
														: MessageManager.Instance.GetMessage( 18854, costItemName, costNum );
			//アイコンリソースuid
			data.IconResUid			= this.isPVP ? 136851u : 136850u;

			//消費アイテム名テキスト
			data.CostName			= costItemName;

			//消費前
			data.BeforeNum			= isPvP ? PlayerStatus.current.pvpTicketCount.Value : PlayerStatus.current.stamina.Value;

			//消費後
			data.AfterNum			= data.BeforeNum - costNum;

			//テキスト（最後）
			data.BottomText			= this.isPVP ? MessageManager.Instance.GetMessage( 18856 ) : string.Empty;

			return	data;
		}

		void OnSort()
		{
			// The enum name doubles as the rule key, for example Rank gives "Rank", matching the
			// keys used in _Start.
			FriendTeamSortRule rule = new FriendTeamSortRule(this.sortOrder.ToString(), this.sortOrderAscOrDec.isOn);
			supportTeamControl.OnSort(rule, false);
		}
	}
}
