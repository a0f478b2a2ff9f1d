/*
 * Prepares a battle. Enter resets round limits, result flags, director, teams and views. It builds
 * the player's actors from a mode-specific deck converter and starts async loads for sound groups,
 * reaction UI, fixed UI, tanks and, if needed, tutorial assets. Execute polls the combined load
 * ratio. When it reaches 1, it builds the tanks, caches the reaction UI and sends LoadEnd. Once
 * NetInfo reports that load end was received, it switches to WaveBegin. Exit sets up the tutorial
 * service and drops every loader. All loaders must be created in Enter, because GetLoadProgress
 * reads each of them.
 */
using Tiger.InGame.UI;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.Photon;


using brivovio;

using UniRx;

using UnityEngine;
using Tiger.InGame.Tutorial;

namespace Tiger.InGame.State {

	// 戦闘開始準備(リソースローディング/戦場の初期化など)
	public class Prepare : TBstate<BattleManager>
	{
		private IOutGameDataConverter dataConverter;
		private TeamBuildPipeline tankPipeline;
		private ReactionUIResourceLoader reactionUILoader;
		private FixUiResourceLoader fixUiResourceLoader;

		/// <summary>
		/// Close unloads the same IDs after the battle, and their count is part of the progress
		/// target.
		/// </summary>
		private int[] loadSoundGroups = new int[] { 2010, 2030 }; // サウンドAssetBundle ID
		/// <summary>
		/// Reset in Enter and raised by each load subscription as it completes, so the progress
		/// ratio includes the sound groups.
		/// </summary>
		private int loadedSoundGroupCount = 0;												// 読み込み済みサウンドAssetBudle数

		//バトル開始チュートリアル用に使用
		private TutorialResourceLoader tutorialLoader;
		
		private enum InnterState
		{
			LOADING = 0,		// リソースロード中
			SETUP,				// リソース取得やリソースのセットアップ中
			WAIT_RPC			// RPCの応答を待っている
		};
		/// <summary>
		/// LOADING until progress reaches 1, SETUP for one frame, then WAIT_RPC until the load-end
		/// RPC arrives.
		/// </summary>
		private InnterState _state;
		
		// 戦闘準備開始
		public override void Enter(BattleManager entity)
		{
			//クエストのミッションから飛んできた場合に有効
			HeaderControl.StopMissionPopup();

			entity.ToolBox.Initialize();

			entity.ActionProcessor.Initialize(entity.RoundCounter);

			// ラウンド制限の初期化
			if (Common.GameStatus.IsRaid)
			{
				// Raid battles take their round limit from fixed data and bind the raid UI to the
				// remaining-round publisher. Other modes initialize the limiter with 0.
				var limitRound = entity.FixedDataBase.Raid.LimitRound;
				entity.RoundLimitter.Initialize(limitRound);

				var control = entity.Views.FixUI.Raid;
				if (null != control)
				{
					control.Bind(entity.RoundLimitter.LeftRoundPublisher);
					control.SetVisible(true);
				}
			}
			else
			{
				entity.RoundLimitter.Initialize(0);
			}

			HeaderControl.SetBG(0, false);

			// Resets the result and retire flags so values from a previous battle do not leak into
			// this one.
			Common.GameStatus.CurrentResult = Common.GameStatus.BattleResult.Nil;
			Common.GameStatus.IsRetire = false;

			// ベース機能の初期化
			entity.Director.Clear();
			entity.Info.Team.Clear();

			// 表示エンティティの初期化
			entity.Views.Initialize();

            //サウンドのアセットバンドル読み込み
			this.loadedSoundGroupCount = 0;
            // The loop copies each ID into load so every lambda captures its own value, not the
            // shared loop variable. AddTo ties each subscription to the entity's GameObject
            // lifetime.
            for ( int i = 0; i < this.loadSoundGroups.Length; i++ )
            {
                var load = this.loadSoundGroups[i];

				Observable.FromCoroutine(_ => Sound.SoundManager.Load(load))
					.Subscribe(_ =>
                    {
                        ++this.loadedSoundGroupCount;
					})
					.AddTo(entity);
            }

			// 戦闘に参加する装備状態を自身で構築する
			dataConverter = this.GetDeckConverter();
			BattleUserSetting[] settings = null;
			// dataConverter must be set here before LoadTanks and SetupTanks use it, and the
			// actors it yields also feed the UI setup.
			Actor[] earliestLoadTeam = this.ConvertToActors(dataConverter, out settings);

			// 戦闘に必要な情報を更新する
			entity.Setup(entity.FixedDataBase.Stage.GetBattleStageParamUid(), earliestLoadTeam, settings);

			// カットイン系 UI のセットアップ
			this.InitializeUI(entity, earliestLoadTeam);

			// 事前に戦闘メンバーのロード開始
			this.LoadTanks(dataConverter);

			// 戦闘チュートリアルが存在するなら
			// 戦闘チュートリアル用アセットローダーも
			bool hasTutorial = Common.LocalSaveData.Instance.IsTutorial();
			// With no tutorial, tutorialLoader stays null and is left out of the progress ratio
			// and the Exit setup.
			if (hasTutorial)
			{
				this.LoadTutorialResources();
			}

			// 戦闘フェードアウト
			entity.Views.PlayFadeOut(0f, new Color());

			// 画面の表示開始
			if (entity.useLoading)
			{
				entity.gameObject.SetActive(true);
			}

			// In multiplayer, the full-screen loading tips are given the other lobby players.
			if (Common.GameStatus.IsMulti)
			{
				System.Collections.Generic.Dictionary<int, LobbyPlayer> others = Tiger.Photon.LobbyData.Instance.DecidePlayerList();
				entity.tipsFullScreenControl.SetOtherPlayer(others);
			}
			_state = InnterState.LOADING;
		}

		public override void Execute(BattleManager entity, float delta_frame)
		{
			// Read every frame. The target always includes the sound groups, so it is above zero.
			// For example, 3 of 6 items loaded gives 0.5.
			float progress = this.GetLoadProgress();
			
			switch (_state)
			{

				//リソースロード中
				case InnterState.LOADING:

					this.SetProgress(entity, progress);

					//ロードが終わったら、リソースセットアップに移る
					if (progress >= 1f)
					{
						// The ratio can only reach 1 once every loader's count matches its request
						// count.
						_state = InnterState.SETUP;
					}
					break;

				//タンクとUIのリソースをセットする
				case InnterState.SETUP:
					// Needs the tankPipeline loaded during LOADING.
					this.SetupTanks(entity, dataConverter);

					this.CacheReactionUIResource();

					// Forces the bar to full, since SETUP runs only once.
					this.SetProgress(entity, 1f);

					// 他のプレイヤーが準備完了を待つ
					// 注意点：初めての通信だけRPCの呼び出し元の初期化が終わってないことがあるので
					//          もしかしたら、ロードが終わっているのに入ってこないこともあるかもしれない
					// 6vs1でどういう挙動になるのか不明です
					PhotonManager.Instance.Send_RpcCommand( (int)RPCCommands.LoadEnd, true);

					// LoadEnd is sent only once, because the state leaves SETUP on the same frame.
					_state = InnterState.WAIT_RPC;
					break;

				//全員のロードが終わるのを待っている
				case InnterState.WAIT_RPC:

					//RPCが届いているかを確認する
					if (entity.NetInfo.RcvLoadEnd)
					{
						// ロードが終わったら、ロード画面を消す
						entity.tipsControl.gameObject.SetActive(false);
						// Both loading screens are hidden only after the load-end RPC has been
						// received.
						entity.tipsFullScreenControl.gameObject.SetActive(false);

						// 全員のロードが終わったら、戦闘を開始する
						entity.ChangeState(BattleStateID.WaveBegin);
					}
					break;
			}
		}

		public override void Exit(BattleManager entity)
		{
			// The tutorial service is set up on leaving this state, after the switch to WaveBegin.
			if (tutorialLoader != null)
			{
				SetupTutorial();
			}

			//現在はリソースを保存していないので、破棄する
			tutorialLoader = null;
			// References are dropped so the next Enter starts with fresh loaders.
			reactionUILoader = null;
			fixUiResourceLoader = null;
			tankPipeline = null;
			dataConverter = null;
			Sound.SoundManager.StopBGM();

			PhotonManager.Instance.StopInGameIndicator();
		}

		public override int GetStateType()
		{
			return (int)BattleStateID.Prepare;
		}

		// ローディング進捗データを取得する
		private float GetLoadProgress()
		{
			// Sums loaded and requested counts across the tank pipeline, reaction UI, sound groups
			// and fixed UI, plus the tutorial loader when present.
			int currentCount = tankPipeline.GetLoadedCount() + reactionUILoader.LoadedCount + loadedSoundGroupCount + fixUiResourceLoader.LoadedCount;
			int targetCount = tankPipeline.GetLoadResourceCount() + reactionUILoader.RequestCount + loadSoundGroups.Length + fixUiResourceLoader.RequestCount;
			if (tutorialLoader != null)
			{
				currentCount += tutorialLoader.LoadedCount;
				targetCount += tutorialLoader.RequestCount;
			}
			float progress = (float)currentCount / (float)targetCount;
			return progress;
		}

		// プレイヤー設定されたチームをActorデータに変換する
		// [NOTE]戦闘用の味方チームの始動メンバー情報が欲しくなったので引数で返す用に変更する 
		// #11559
		private Actor[] ConvertToActors(IOutGameDataConverter converter, out BattleUserSetting[] userSettings)
		{
			// [CHG]戦闘専用の情報などを、更新処理でセットする様に変更

			// プレイヤーが所属するチェームIDを設定する
			var teamId = TeamID.Own;

			// プレイヤーチームの人數分のアクター作成用の配列を用意する
			var memberCount = (uint)converter.GetMemberCount();
			// One actor and one user setting per member index. A null actor stays in the array but
			// is never added to LobbyData.
			var teamActor = new Actor[memberCount];
			userSettings = new BattleUserSetting[memberCount];

			// 各自のユーザーデータからアクターデータに変換する
			for (uint i = 0; i < memberCount; ++i)
			{
				userSettings[i] = converter.CreateUserSetting(i, teamId);
				teamActor[i] = converter.ConvertToActor(i, teamId, userSettings[i]);

				// 参加メンバーデータを取得
				if ((null != teamActor[i]) && BattleDefinitions.IsStartingMember(i))
				{
					// Only starting members that converted to a non-null actor are registered with
					// the lobby data under their member index.
					Tiger.Photon.LobbyData.Instance.AddActor(teamActor[i], (int)i);
				}
			}

			return teamActor;
		}

		// 戦闘に参加するチームとそのタンクをロードする
		private void LoadTanks(IOutGameDataConverter dataConverter)
		{
			// The pipeline is created with the BattleEnd life.
			tankPipeline = new TeamBuildPipeline(TeamID.Own, BattleObjectLife.BattleEnd);

			IResourceSelector selector = dataConverter.CreateResourceSelector();
			TeamLoadProcessor processor = new UserTeamLoadProcessor(tankPipeline, selector);
			tankPipeline.Load(processor);
		}

		// 戦闘に参加するチームを準備する
		private void SetupTanks(BattleManager manager, IOutGameDataConverter converter)
		{
			// 表示コンポーネントはVIEWのもの
			var fixedView = manager.Views.Split.GetView(Split.Left);
			// Builds with a fresh resource selector from the same converter, showing the tanks in
			// the left split view.
			IResourceSelector selector = converter.CreateResourceSelector();
			TeamBuildProcessor processor = new UserTeamBuildProcessor(tankPipeline, selector, fixedView);
			tankPipeline.Build(processor);
		}

		// 戦闘ロード進捗を設定する
		private void SetProgress(BattleManager entity, float value)
		{
			// The tips UI is updated only when loading is shown, but the Photon battle indicator
			// is always updated.
			if (entity.useLoading)
			{
				entity.tipsControl.progress.Value = value;
				entity.tipsFullScreenControl.SetProgress(value);
			}

			PhotonManager.Instance.SetBattleIndicator(value);
		}

		/// <summary>
		/// Returns a wait that hides the full-screen tips once their progress reaches 1.
		/// </summary>
		private System.Collections.IEnumerator EndLoading(BattleManager entity) {
			//フェードなどでアニメーションが終わったらLoadingを解除
			return new WaitUntil(()=>{
				if(entity.tipsFullScreenControl.GetProgress() >= 1.0f) {
					entity.tipsFullScreenControl.gameObject.SetActive(false);
					return true;
				}
				return false;
			});
		}

		// カットイン系 UI のロードとセットアップ
		private void InitializeUI(BattleManager manager, Actor[] ownTeamMembers)
		{
			reactionUILoader = new ReactionUIResourceLoader();
			reactionUILoader.SetLoadResources();
			reactionUILoader.LoadAsync();

			fixUiResourceLoader = new FixUiResourceLoader();
			fixUiResourceLoader.SetLoadTargetsFromUid();
			fixUiResourceLoader.LoadAsync();

			var fixedView = manager.Views.FixUI;
			// The loaders above are already started, so progress still counts them even when the
			// fixed UI is missing and its setup is skipped.
			if (null == fixedView)
			{
				return;
			}
			// Single mode unless the game is multiplayer.
			BattleFixUI.Mode mode = BattleFixUI.Mode.Single;
			if (Common.GameStatus.IsMulti )
			{
				mode = BattleFixUI.Mode.Multi;

			}

			fixedView.Initialize(mode, fixUiResourceLoader);
			fixedView.SetMaxWave((int)manager.Info.Stage.MaxWaveCount);

			var uiCallback = new BattleFixUI.CommonUICallbacks();
			uiCallback.onRetireEvent = manager.Retire;
			uiCallback.onForceFinish = manager.ForceFinish;
			fixedView.SetupCommonUI(uiCallback);

			// Builds the option configuration for the current mode and tutorial flag, applies it
			// to the option controls and registers it with the manager.
			var configFactory = new OptionConfigurationFactory(manager, LocalSaveData.Instance);
			bool hasTutorial = LocalSaveData.Instance.IsTutorial();
			IOptionConfiguration configurator = configFactory.Create(GameStatus.CurrentBattleMode, hasTutorial);
			IOptionControls controls = fixedView.GetOptionControls();
			configurator.ApplyOnStart(controls);
			manager.RegisterConfiguration(configurator);

			// Extra attack and hard attack buttons are wired to the action processor's
			// ExtraAttackReady and ComboReady.
			var playerUiCallback = new BattleFixUI.PlayerUICallbacks();
			playerUiCallback.onExtraAttackEvent = manager.ActionProcessor.ExtraAttackReady;
			playerUiCallback.onHardAttackEvent = manager.ActionProcessor.ComboReady;
			fixedView.SetupPlayerUI(ownTeamMembers, playerUiCallback);

            ///-- キャラトーク関連初期化
            BattleCharaTalkManager.Instance.Initialize();
            // Both talk managers are initialized here and are polled later by Clear before it
            // finishes.
            BattleRivalTalkManager.Instance.Initialize();
        }

		private void CacheReactionUIResource()
		{
			var entity = reactionUILoader.CreateEntity();
			ReactionResources.Instance.RegisterResources(entity);
		}

		// プレイヤーが操作する編成情報を取得する
		private IOutGameDataConverter GetDeckConverter()
		{
            // フレンドCPUの設定があるのか(現在はクエストの対象ステージのみ対象)
            bool hasFriend = ( null != Common.Data.Instance.player.currentDeck.team[ 0 ].Leader );

			// Multiplayer builds a MultiDataConverter from the lobby deck. Single play builds a
			// PlayerDataConverter and first stores the deck's team in ResultData.
			IOutGameDataConverter converter = null;
			Deck deckData = null;
			// ゲームモードによってコンバータを切り替える
			if (Common.GameStatus.IsMulti)
			{
				// マルチゲームデータの構築時に、コンバーターを現状新規作成、到着したデータ中にデータなくそれならコンバーターから利用することも考えましょう
				deckData = Tiger.Photon.LobbyData.Instance.LobbyUserCreateDeck();
				converter = new MultiDataConverter(deckData);
			}
			else
			{
				// その他(シングルだわ)
				OutGame.PlayerStatus playerStatus = Common.Data.Instance.player;
				Team team = null;
				// With a leader in the first team of the current deck, the current deck and the
				// chosen friend's team are used, or a null team if no friend is set. Otherwise
				// dummy deck and friend data are used.
				if (hasFriend)
				{
					deckData = playerStatus.currentDeck;
					team = (null == playerStatus.currentBattleFriend)
						? null : playerStatus.currentBattleFriend.team;
				}
				else
				{
					deckData = OutGameConverter.CreateDummyDeckData();
					team = OutGameConverter.CreateDummyFriendData();
				}
				// リザルト演出対象となるデータの初期設定(敵タンクをリザルト演出に使用するため別途移動)
				Common.Data.Instance.ResultData.SetTeamData(deckData.team);
				// プレイヤーデータからアクター作成用のコンバーターセット
				converter = new PlayerDataConverter(deckData, team);
				// The friend is cleared after being read into the converter.
				playerStatus.currentBattleFriend = null;
			}
			return converter;
		}

		//バトル開始（ローディング）を行う
		private void LoadTutorialResources()
		{
			tutorialLoader = new TutorialResourceLoader();
			tutorialLoader.SetLoadTargets();
			tutorialLoader.LoadAsync();
		}

		//バトル開始後にチュートリアルハンドラを生成する
		private void SetupTutorial()
		{
			// Without a TutorialConfiguration on the fixed UI, no service is created.
			var config = BattleManager.Instance.Views.FixUI.GetComponent<TutorialConfiguration>();
			if(config == null)
			{
				return;
			}
			
			var entity = tutorialLoader.CreateEntity();
			
			// バトルシーンに持ち込む(戦闘チュートの所有権)
			var serviceObject = GameObject.Instantiate(entity.servicePrefab);
			// The service prefab is instantiated outside BattleObjectList.
			var service = serviceObject.GetComponent<TutorialService>();
			
			// タッチハンドラの設定(設定がなければ)
			// 非アクティブ状態でも参照できる
			if(config.replaceTo == null)
			{
				// Only empty config fields are filled: the service's RectTransform for touch
				// replacement and a new cursor instance.
				config.replaceTo = service.GetComponent<RectTransform>();
			}

			if(config.cursorImageOrigin == null)
			{
				// カーソルイメージ
				var nextCursorObject = GameObject.Instantiate(entity.cursorPrefab);
				if(nextCursorObject != null)
				{
					config.cursorImageOrigin = nextCursorObject.GetComponent<RectTransform>();
				}
			}
			service.Initialize(config);
		}
	}
}
