/*
 * Runs a battle scene through one MonoBehaviour. Awake claims the static Instance and builds the
 * per-battle helpers. The Start coroutine waits for the database, Photon and the screen fader,
 * sets game speed, skill ordering and the random seed, then enters the Prepare state and
 * re-enables the component. After that, Update advances the state machine and director each frame
 * unless paused, and replays queued RPC commands in serial-number order. Public hooks (wave
 * start/end, active skill and extra start/end, pause, retire, auto) change actors' charge gauges,
 * views and network state. OnDestroy releases the helpers and message groups, and Shutdown resets
 * visuals, time scale and sound volumes.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using Tiger.Common;
using Tiger.InGame.DataAccessor;
using Tiger.Photon;
using Tiger.InGame.Directions;
using Tiger.InGame.Net;
using Tiger.InGame.Debug;
using Tiger.InGame.UI;
using Tiger.OutGame;
using brivovio;
using DBaccessor;
using static DBaccessor.MESSAGEGROUP;
using Caltenex.WebNetwork;
using Message;
using Sound;

namespace Tiger.InGame
{
	/// <summary>
	/// バトルシーンの全体を管理する。
	/// </summary>
	public class BattleManager : MonoBehaviour, IOptionProperty
	{
		/// <summary>
		/// When true, Start itself initialises the API, loads the asset bundle manager and the DB,
		/// and creates a persistent PhotonManager if none exists, so the scene can run on its own.
		/// </summary>
		[Tooltip("【開発用オプション】シーン単体で実行したい場合にONにしてください.")]
		public bool	isAlone = false;	// 検証・開発用.

		[Tooltip("【開発用オプション】バトルフローをループで実行したい場合にONにしてください.")]
		public bool isLoopFlow;	// 検証・開発用.

		[Tooltip("【開発用オプション】特殊行動を即発動したい場合にONにしてください.")]
		public bool isForceAdditiveActions;	// 検証・開発用.

		[Tooltip("【開発用オプション】互いの戦車の行動を中断する場合にONにしてください.")]
		public bool isCeaseFire;	// 検証・開発用.

		[Tooltip("【開発用オプション】味方掛け合いを必ず発生させる場合にONにしてください.")]
		public bool isCertainlyCharaTalk;	// 検証・開発用.

		[Tooltip("【調整用】スクロール速度の調節")][Range(0, 10)]
		public float backGroundScrollSpeed = 10;

		/// <summary>
		/// Any value above zero makes IsPreviewMode true.
		/// </summary>
		[Tooltip("【開発用オプション】特定の行動をプレビューしたい場合に入力してください.大攻撃を使用すると指定したUIDの行動を実行します.")]
		public uint previewActionUid;

		[SerializeField] protected uint stageInfoUid;

		/// <summary>
		/// Setup overwrites this value, so the inspector value only matters until Setup is called.
		/// </summary>
		[SerializeField, Tooltip("【開発用オプション】プレイしたいBattleStageParamのuid.0の場合は無効となりstageTableIndexを元に本来のステージを参照します.それ以外の値はstageTableIndexの設定を問わずそのステージを参照します.")]
		protected uint battleStageParamUid = 0;

		[SerializeField, Tooltip("【開発用オプション】プレイしたいレイドボスのBattleRivalParamのuid.0の場合は無効.")]
		protected uint raidBossRivalUid = 0;

		[SerializeField, Tooltip("【開発用オプション】(要isAlone)強制的にチュートリアル状態にします")]
		public bool isForceTutorial;

		/// <summary>行動プレビューを行うかどうか.</summary>
		public bool IsPreviewMode { get { return (0 < this.previewActionUid); } }

		/// <summary>
		/// 行うべきステートマシン。
		/// </summary>
		protected BattleStateMachine stateMachine;

		/// <summary>
		/// バトルのゲーム処理に関するデータキャッシュ.
		/// </summary>
		protected BattleInfo info;

		/// <summary>
		/// バトルの見栄え.
		/// </summary>
		[SerializeField] protected BattleView views;

		/// <summary>
		/// 誰のターンにするかを処理します.
		/// </summary>
		BattleActionProcessor actionProcessor;

		/// <summary>
		/// バトル中の演出制御を行う.
		/// </summary>
		protected BattleDirector director;

		/// <summary>
		/// 予備戦車の出撃スケジュール.
		/// </summary>
		SortieSchedule sortieScheduler;

		/// <summary>
		/// ウェーブ中の個々のラウンド制限の処理.
		/// </summary>
		RoundLimitation roundLimitter;

		/// <summary>
		/// Created in Awake together with roundLimitter, disposed in OnDestroy, and exposed through
		/// the RoundCounter property.
		/// </summary>
		RoundCounter roundCounter;

		/// <summary>
		/// 攻撃対象の選択.
		/// </summary>
		BattleActionTargetSelector targetSelector;

		/// <summary>一時停止状態.</summary>
		private bool isPause;
		/// <summary>停止コマンド状態.</summary>
		private bool isSuspend;
		/// <summary>自動ターン状態.</summary>
		private bool isAuto;
		/// <summary>自動ターン状態でエクストラ使用するか.</summary>
		public bool CanUseExtraOnAuto { get; set; }

		/// <summary>
		/// 取得したシード値.
		/// 0であればシードの置き換えを行わない.
		/// </summary>
		[SerializeField, Tooltip("乱数生成用Seed値. 0なら新規シード値で上書きします.")]
		protected long seedNum = 0;

		/// <summary>最後に処理したRPCコマンドのシリアルNO</summary>
		private long _lastPakectSerialNo = 0;
		/// <summary>回避回数を記録しているもの.</summary>
		[SerializeField]
		protected ChallengeCount challangeCount = new ChallengeCount();

		/// <summary>
		/// 通信情報.
		/// </summary>
		BattleNetInfo netInfo;
		/// <summary>通信情報.</summary>
		public BattleNetInfo NetInfo { get { return this.netInfo; } }

		/// <summary>
		/// 単独起動用のcardID指定.
		/// </summary>
		[SerializeField, Tooltip("単独起動用のcardID指定.")]
		protected uint[] dummyCardUids = new uint[ 5 ];
		/// <summary>
		/// 単独起動用のtankUID指定.
		/// </summary>
		[SerializeField, Tooltip("単独起動用のtankUID指定.")]
		protected uint[] dummyTankUids = new uint[ 5 ];

		/// <summary>
		/// オプション
		/// </summary>
		IOptionConfiguration			optionConfigration = null;
		/// <summary>エクストラかどうか際調査したときのキャッシュ</summary>
		private bool					_isExtraAttack = false;
		/// <summary>エクストラ中かどうか</summary>
		public bool						ExtraAttack { get { return this._isExtraAttack; } set { this._isExtraAttack = value; } }

		/// <summary>
		/// ゲーム固有データへのアクセスを提供する.
		/// </summary>
		public IFixedDataBase FixedDataBase { get; private set; }


		/// <summary>
		/// Start activates this only outside multi battles; tipsFullScreenControl is activated only
		/// in multi battles, so exactly one of the two is shown.
		/// </summary>
		public TipsControl tipsControl;
		public TipsFullScreenControl tipsFullScreenControl;
		/// <summary>
		/// Start activates this only when Photon is not in offline mode.
		/// </summary>
		public StampChatIngameControl stampChatControl;
		/// <summary>
		/// Created in Awake, its wave-related counts are cleared in OnEndWave, and the whole
		/// counter is cleared in OnDestroy.
		/// </summary>
		private BattleProgressCount progressCounter;
		[Tooltip("Tips,プログレスバー付きのロード画面を表示するか")]
		public bool useLoading = true;

		/// <summary>シングルトンの実装.</summary>
		public static BattleManager Instance
		{
			// Awake assigns the first BattleManager here; any later one removes its own component
			// and leaves this value unchanged.
			get; protected set;
		}
		/// <summary>ステージ情報の識別コード.</summary>
		public uint StageInfoUid { get { return this.stageInfoUid; } }
		/// <summary>プレイしているBattleStageParamのuid.</summary>
		public uint BattleStageParamUid { get { return this.battleStageParamUid; } }
		/// <summary>バトル環境.</summary>
		public BattleInfo Info { get { return this.info; } }
		/// <summary>バトルの見た目.</summary>
		public BattleView Views { get { return this.views; } }
		/// <summary>ターン進行する制御.</summary>
		public BattleActionProcessor ActionProcessor { get { return this.actionProcessor; } }
		/// <summary>バトル演出管理.</summary>
		public BattleDirector Director { get { return this.director; } }

		/// <summary> 最大ラウンド数制限スクリプト.</summary>
		public RoundLimitation RoundLimitter { get { return this.roundLimitter; } }

		/// <summary> 現在のラウンド数取得スクリプト.</summary>
		public RoundCounter RoundCounter { get { return this.roundCounter; } }

		/// <summary> スケジュール管理スクリプト.</summary>
		public SortieSchedule SortieScheduler { get { return this.sortieScheduler; } }

		/// <summary> 攻撃対象選択スクリプト.</summary>
		public BattleActionTargetSelector TargetSelector { get { return this.targetSelector; } }

		/// <summary>シミュレーション計算中で各計算必要な絶対値を抱えている物.</summary>
		public BattleToolBox ToolBox { get; private set; }

		/// <summary>バトル進行状況のカウント.</summary>
		public BattleProgressCount Progress { get { return this.progressCounter; } }

		/// <summary>自動ターン状態.</summary>
		public bool                 IsAuto { get { return this.isAuto; } }
		/// <summary>倍速再生状態.</summary>
		public bool                 IsFast { get { return GameSpeed.Instance.IsFast; } }
		/// <summary>ローカル一時停止状態.</summary>
		public bool                 IsPause { get { return this.isPause; } }
		/// <summary>現在のステートID</summary>
		public BattleStateID CurrentState { get { return this.stateMachine.CurrentState; } }

		/// <summary>現在戦闘中状態.</summary>
		public bool IsFighting { get { return BattleStateID.WaveLoop == this.stateMachine.CurrentState; } }
		/// <summary>ローカル停止コマンド状態.</summary>
		public bool IsSuspend
		{
			get
			{
				return this.isSuspend;
			}
			// While true, Update skips the state machine but still updates the director and
			// replays RPC commands.
			set
			{
				this.isSuspend = value;
			}
		}

		/// <summary>初回起動からのシード値を置き換えているかどうか.</summary>
		public bool IsReplacedSeedNum { get; private set; }
		/// <summary>現在のシード値.</summary>
		public long SeedNum { get { return this.seedNum; } }
		/// <summary>デバック用カードのid値.</summary>
		public uint[] DummyCardUids { get { return this.dummyCardUids; } }
		/// <summary>デバック用戦車のid値.</summary>
		public uint[] DummyTankUids { get { return this.dummyTankUids; } }
		/// <summary>回避回数を記録しているもの.</summary>
		public ChallengeCount Challange { get { return this.challangeCount; } }
		/// <summary>乱数シード値を入れ替える.</summary>
		public void SetNewSeedNum( long newNum = 0 )
		{
			// Any non-zero seed counts as replaced; the default argument 0 stores seed 0 and marks
			// it as not replaced.
			IsReplacedSeedNum	= (0 != newNum);
			seedNum				= newNum;
		}

		/// <summary>
		/// 乱数のシード値をセット.
		/// </summary>
		protected void SetupSeed()
		{
			// 0以外なら置き換える.
			long seedTo = ( !PhotonManager.Instance.OfflineMode ? LobbyData.Instance.BattleSeed : new TBrand().Next() );

			// Online the seed comes from LobbyData and offline from a new TBrand value; the
			// tutorial replaces either with a fixed seed, so each tutorial run starts the
			// generator from the same value.
			if( LocalSaveData.Instance.IsTutorial() )
			{
				// チュートリアル中はシード値を固定
				seedTo = 19901230;
			}

			SetNewSeedNum( seedTo );

			// Must come after SetNewSeedNum because it reads SeedNum, the value just stored.
			RandomValueGenerator.Instance.Initialize( this.SeedNum );
		}

		/// <summary>
		/// 必要最低限の値のセットアップで、リザルトの結果など、あまり再現性が
		/// 要求されないセットアップ。
		/// 例）　クエストの報酬、タウンの再チャレンジ　etc
		/// </summary>
		public void Setup( uint stageParamUid, Actor[] ownTeamMembers, BattleUserSetting[] userSettings )
		{
			// Needs info, which Awake creates, so it is only valid after Awake has run on this
			// instance.
			this.battleStageParamUid = stageParamUid;
			info.Setup( battleStageParamUid, ownTeamMembers, userSettings );
		}

		/// <summary>
		/// ステートを切り替える.
		/// </summary>
		public void ChangeState( BattleStateID nextStateId )
		{
			stateMachine.Change( nextStateId );
		}


		/// <summary>
		/// Runs before Start; builds the helpers that do not need the DB, so other objects can
		/// reach them through Instance early.
		/// </summary>
		protected virtual void Awake()
		{
			// Destroy(this) removes only this component, not its GameObject, and the return skips
			// all setup, so that copy keeps null fields.
			if ( null != Instance )
			{
				UnityEngine.Object.Destroy( this );
				return;
			}

            // バトル関連で使用する処理速度を元に戻すように初期化
            GameSpeed.Instance.Startup();

            BackKeyService.Instance.Startup();

			// Frees unused assets and collects garbage before the battle objects are built;
			// OnDestroy does the same on exit.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			// Set before the state machine is built, because its constructor receives Instance,
			// which is this object at that point.
			Instance = this;
			// The header's API error dialog stays off while the battle exists; OnDestroy turns it
			// back on.
			HeaderControl.SetUseApiErrorDialog(false);

			info = new BattleInfo();
			targetSelector = new BattleActionTargetSelector( this );

			stateMachine = new BattleStateMachine( Instance );

			director = new BattleDirector();

			netInfo = new BattleNetInfo();
			progressCounter = new BattleProgressCount();

			roundLimitter = new RoundLimitation();
			roundCounter = new RoundCounter();
			// Clears the serialized counter so values set in the inspector do not carry into the
			// battle.
			this.challangeCount.Clear();

			BattleLogView.Log("[MGR]Awaked");
		}


		/// <summary>
		/// 初期化関数
		/// </summary>
		IEnumerator Start()
		{
			// Keeps Update from running until Start finishes; Update reads ToolBox, which stays
			// null until later in this coroutine.
			enabled = false;

			// ゲーム進行に支障が出やすいものを表示しない
			TBdebug.DisableFilter( TBdebug.LogFilter.BattleDirection );

            // Falls back to 30 fps when no SpecSettings instance exists.
            Application.targetFrameRate = ( null == SpecSettings.Instance ) ? 30 : SpecSettings.Instance.fps.Value;
			
			if ( isAlone )
			{
				yield return ApiControl.ApiInit();
				yield return StartCoroutine( GameControl.current.LoadAssetBundleManager() );
				yield return new WaitUntil( () => DB.IsReady );
				yield return DB.Instance.Load( 2 );
				DB.Instance.BattleActionDef.InitializeExtensions();

				// Made persistent with DontDestroyOnLoad so it outlives this scene, as a normally
				// created manager would.
				if ( PhotonManager.Instance == null )
				{
					GameObject photonObject = new GameObject("PhotonManager");
					photonObject.AddComponent<Tiger.Photon.PhotonManager>();
					DontDestroyOnLoad( photonObject );
				}
			}

			// Both the standalone and the normal path wait here until the DB is ready.
			while ( !DB.IsReady )
			{
				yield return null;
			}
			{
				CommonKeyValue_accessor keyVal = DB.Instance.CommonKeyValue;

				// The key-value uids for default and fast speed depend only on whether the battle
				// is multi; both values are read as floats.
				uint defSpedUid		= 20990;
				uint fastSpedUid	= 20991;
				if ( GameStatus.IsMulti )
				{
					defSpedUid		= 20992;
					fastSpedUid		= 20993;
				}

				GameSpeed.Instance.SetDefaultTimeScale( keyVal.FixedValue( defSpedUid ).GetFloat() );
				GameSpeed.Instance.SetFastTimeScale( keyVal.FixedValue( fastSpedUid ).GetFloat() );
			}

			this.FixedDataBase = new FixedDataBase( Common.Data.Instance, DB.Instance );

			tipsControl.gameObject.SetActive( !GameStatus.IsMulti );
			tipsFullScreenControl.gameObject.SetActive( GameStatus.IsMulti );

			// Defaults to true when no local save data exists.
			this.CanUseExtraOnAuto = LocalSaveData.Instance == null ? true : LocalSaveData.Instance.battle_use_extra_on_auto;

			sortieScheduler = new SortieSchedule();
			sortieScheduler.Initialize();

			SkillOrderServiceBuilder serviceBuilder = new SkillOrderServiceBuilder();
			// Multi battles throttle skill orders with SkillOwnerExclusion and send them through
			// RPC. Single battles allow up to the limit passed to SkillRegisterLimit and hand
			// orders straight to the builder's own receiver.
			if( GameStatus.IsMulti )
			{
				serviceBuilder.SetThrottle( new SkillOwnerExclusion() )
								.SetOrderSender( new SendSkillOrderToRPC( PhotonManager.Instance, this.netInfo ) )
								.SetEventer( new SkillOrderServiceEventForMulti() );
			} else {
				serviceBuilder.SetThrottle( new SkillRegisterLimit(5) )
								.SetOrderSender( new SendSkillOrderDirectly( serviceBuilder.Receiver ) )
								.SetEventer( new SkillOrderServiceEventForSingle() );
			}

			// The builder is used only to create the service and is dropped afterwards.
			SkillOrderService skillOrderService = serviceBuilder.Create();
			serviceBuilder = null;

			// The processor gets every battle action UID from the DB plus the skill order service
			// built above.
			actionProcessor = new BattleActionProcessor( DB.Instance.BattleActionDef.GetUIDArray(), skillOrderService );

			// The three message groups are loaded in this order and unloaded in reverse order in
			// OnDestroy.
			yield return MessageManager.Instance.LoadGroup( Defs.OutGameText );
			yield return MessageManager.Instance.LoadGroup( Defs.InGame );
			yield return MessageManager.Instance.LoadGroup( Defs.SkillName );

			RuntimeEffectEmitter.CreateParticles();

			// On first run a new ToolBox is created; if one already exists it is disposed and the
			// same object is kept rather than replaced.
			if ( ToolBox == null )
			{
				ToolBox = new BattleToolBox();
			}
			else
			{
				ToolBox.Dispose();
			}

			// Polls once per frame until an object named ScreenFader exists in the scene.
			while ( GameObject.Find( "ScreenFader" ) == null )
			{
				yield return null;
			}

			BattleLogView.Log( "[MGR]Start" );

			// SetupSeed and the offline/online branch below both read PhotonManager state, so they
			// wait for initialisation.
			while ( !PhotonManager.Instance.Initialized )
			{
				yield return null;
			}

			// スタンプUIアクティブ化.
			stampChatControl.gameObject.SetActive( !PhotonManager.Instance.OfflineMode );

			// Offline, the battle start is triggered locally; online, netInfo registers its
			// callbacks instead.
			if ( PhotonManager.Instance.OfflineMode )
			{
				PhotonManager.Instance.BattleStart();
			}
			else
			{
				netInfo.InitializeCallbackHandler();
			}

			// Runs after Photon is ready because the seed source depends on OfflineMode and
			// LobbyData.
			this.SetupSeed();

			// The first state is entered before enabled is set, so the first Update already sees
			// Prepare as the current state.
			this.ChangeState( BattleStateID.Prepare );

			enabled = true;
		}


		private void Update()
		{
			// Tutorial event commands run every frame, even while paused.
			if( null != ToolBox.TutorialOption)
			{
				ToolBox.TutorialOption.MightExecuteEventCommands();
			}

			// A local pause stops the state machine, the director and RPC replay for this frame.
			if ( this.isPause )
			{
				return;
			}

			float deltaTime = Time.deltaTime;

			if ( !isSuspend )//停止コマンド中にroundCounterがminusにならない様にする
			{
				stateMachine.Update( deltaTime );
			}

			// The director keeps running while suspended, so presentation continues during a stop
			// command.
			director.UpdateGlobal( deltaTime );

			if ( PhotonManager.Instance != null )
			{
				// Replays each missing serial one at a time in ascending order. For example, last
				// processed 3 and latest 6 executes 4, 5 and 6 in this frame; if the latest is not
				// greater, nothing runs.
				long lastSerialNo = PhotonManager.Instance.RPCLastSerialNo();

				while ( _lastPakectSerialNo < lastSerialNo )
				{
					_lastPakectSerialNo += 1;
					PhotonManager.Instance.QueExecute( this, _lastPakectSerialNo );
				}
			}
		}


		private void OnDestroy()
		{
			// Helpers that hold resources are disposed or cleared before their references are
			// dropped; the rest are only set to null.
			if( sortieScheduler != null ) { sortieScheduler.Dispose(); sortieScheduler = null; }
			if( progressCounter != null ) { progressCounter.Clear(); progressCounter = null; }
			if( stateMachine != null ) { stateMachine = null; }
			if( targetSelector != null ) { targetSelector = null; }
			if( info != null ) { info = null; }
			if( null != views ) { views = null; }
			if( roundCounter != null ) { roundCounter.Dispose(); roundCounter = null; }
			if( roundLimitter != null ) { roundLimitter.Dispose(); roundLimitter = null; }
			if( actionProcessor != null ) { actionProcessor.Dispose(); actionProcessor = null; }
			if( director != null ) { director.Dispose(); director = null; }
			if( netInfo != null ) { netInfo = null; }
			if( challangeCount != null ) { challangeCount.Clear(); challangeCount = null; }
			if( FixedDataBase != null ) { FixedDataBase = null; }
			if( null != tipsControl ) { tipsControl = null; } 
			if( null != stampChatControl ) { stampChatControl = null; } 
			if( ToolBox != null ) { ToolBox.Dispose(); ToolBox = null; }

			// Releases the message groups loaded in Start.
			MessageManager.Instance.UnloadGroup(Defs.SkillName);
			MessageManager.Instance.UnloadGroup(Defs.InGame);
			MessageManager.Instance.UnloadGroup(Defs.OutGameText);

			Effect.CacheClear();

			// Mirrors the asset unload and garbage collection done in Awake.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			// Turns the API error dialog back on after Awake turned it off.
			HeaderControl.SetUseApiErrorDialog(true);
		}


		public void Shutdown( bool isResetTimeScale = true )
		{
			// Clears the tank views and requests a fade-out with 0f before the battle data and
			// battle-end objects are removed.
			Views.ClearTankView();
			Views.PlayFadeOut( 0f );

			Data.Instance.BattleData.Clear();

			// Destroys only the objects registered with the BattleEnd lifetime.
			BattleObjectList.Destroy( BattleObjectLife.BattleEnd );

			// 演出用のスピードを元に戻す
			if ( isResetTimeScale )
			{
				// Passing false leaves Time.timeScale as it is, for callers that still need the
				// current speed.
				Time.timeScale = 1.0f;
			}

			// Stops all sound effects and reapplies the saved BGM, SE and voice volumes, each read
			// with false.
			SoundManager.StopSEAll();
			SoundManager.SetVolumeBGM( LocalSaveData.Instance.GetVolumeBGM( false ) );
			SoundManager.SetVolumeSE( LocalSaveData.Instance.GetVolumeSE( false ) );
			SoundManager.SetVolumeVoice( LocalSaveData.Instance.GetVolumeVoice( false ) );
		}

		/// <summary>
		/// 演出スピードの切り替え.
		/// </summary>
		public void SwitchGameSpeed( bool isFast )
		{
			GameSpeed.Instance.SetEnableFast( isFast );
		}


		/// <summary>
		/// プレイヤー自身を再出現させる
		/// </summary>
		public void RespawnStatusMyself()
		{
			// Returns the own team to its first members and clears the own team's crash state
			// before the UI is rebuilt for them.
			TeamInfo team = Info.Team;
			TeamID cur = TeamID.Own;
			team.ResetToFirst( cur );
			Director.ClearCrash( TeamID.Own );	// 転倒を治す

			UserInfo user = Info.User;
			BattleFixUI fixui = BattleFixUI.Instance;
			if ( fixui != null )
			{
				Actor[] actors = team.GetAllMembers( cur );
				fixui.AttachPlayerActor( actors );
				Actor actor = null;
				for ( uint i = 0; i < actors.Length; i++ )
				{
					actor = actors[ i ];
					if ( actor == null ) { continue; }
					// Members whose owner is not alive get their additional action gauges blinded;
					// every member then gets its gauges refreshed.
					if ( !user.IsAliveOwner( actor ) )
					{
						fixui.SetBlindAdditionalActionGauges( actor );
					}
					fixui.MightApplyGauges( actor );

					TankView view = Views.GetTankView( actor );
					if ( view.attachUI != null ) { view.attachUI.Initialize( actor ); }
				}
			}

			// Runs whether or not a BattleFixUI instance exists, using the view's FixUI directly.
			views.FixUI.Reinforce.ClearRequestStatus();
			views.FixUI.Players.ResetPosition();
		}


		/// <summary>
		/// リスポーン時のプレイヤー自身と、予備の表示設定
		/// </summary>
		public void PlayComeBackOnFrontMyself()
		{
			// Puts each own member's view at the locator position with the same index, resets it
			// and plays FrameIn. The reserve's view is detached and hidden. Member index i must
			// stay within locator.Positions.
			TeamInfo team = Info.Team;
			TeamID cur = TeamID.Own;
			AssignLocator locator = views.GetTankLocator( cur );
			Actor actor = null;
			for ( uint i = 0, num = team.GetMemberNum( cur ); i < num; i++ )
			{
				actor = team.GetMember( cur, i );
				if ( actor == null ) { continue; }
				TankView view = Views.GetTankView( actor );
				if ( view == null ) { continue; }

				// Gives the animation arguments the current wave uid before the FrameIn animation
				// plays.
				actor.TankAnimationEventArgs.SetWave( BattleManager.Instance.Info.Stage.CurrentWave.uid );

				view.gameObject.transform.SetParent( locator.Positions[ i ] );
				view.gameObject.transform.localPosition = Vector3.zero;
				view.SetVisible( true );
				view.ResetGauge();
				view.PlayAnimation( TankAnimationID.FrameIn, actor.CommanderRarity );
			}
			// 予備戦車非表示
			Actor reserve = team.GetReserve( cur );
			if ( reserve != null )
			{
				TankView view = views.GetTankView( reserve );
				if ( view != null )
				{
					view.gameObject.transform.SetParent( null );
					view.SetVisible( false );
				}
			}
		}

		/// <summary>
		/// リスポーンするため最後のポジションに戻したかどうかを戻す.
		/// </summary>
		/// <returns>戻したか</returns>
		public bool HasFinishedComeBackMyself()
		{
			// Meant to be polled after PlayComeBackOnFrontMyself. Returns false at the first own
			// member whose animation is unfinished, and true when all are finished or there are no
			// members.
			TeamInfo team = Info.Team;
			TeamID cur = TeamID.Own;
			BattleView views = Views;
			Actor actor = null;
			for ( uint i = 0, num = team.GetMemberNum( cur ); i < num; i++ )
			{
				actor = team.GetMember( cur, i );
				if ( actor == null ) { continue; }
				if ( !views.GetTankView( actor ).IsFinishAnimation() ) { return false; }
			}
			return true;
		}


		/// <summary>
		/// チーム全員の行動順を変更したい場合に使用
		/// </summary>
		public void ResetSchedule()
		{
			// Clears the processor and adds every alive member of every team again, in team order
			// then member order, so the action order is rebuilt from the current teams.
			this.actionProcessor.Clear();

			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				TeamID id = ( TeamID )i;
				Actor[] members = this.info.Team.GetMembers( id );
				for ( int j = 0; j < members.Length; j++ )
				{
					if ( members[ j ] == null ) { continue; }
					if ( members[ j ].IsAlive ) { this.actionProcessor.Add( members[ j ] ); }
				}
			}
		}

		/// <summary>
		/// チーム全員の敵対心を変更したい場合に使用
		/// </summary>
		public void ResetHate()
		{
			// Unlike ResetSchedule, this also calls SetupHate on members that are not alive,
			// skipping only null slots.
			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				TeamID id = ( TeamID )i;
				Actor[] members = this.info.Team.GetMembers( id );
				for ( int j = 0; j < members.Length; j++ )
				{
					if ( members[ j ] == null ) { continue; }

					members[ j ].SetupHate();
				}
			}
		}


		/// <summary>
		/// Forwards to the sortie scheduler and returns its result unchanged.
		/// </summary>
		public bool RequestSortieOfReserve( TeamID id, int arriveToTeamIndex )
		{
			return this.sortieScheduler.Request( id, arriveToTeamIndex );
		}


		/// <summary>
		/// ウェーブ開始
		/// 行動力を開き.
		/// ウェーブ開始からの時間経過を0に戻す.
		/// </summary>
		public void OnStartWave()
		{
			// Only members that are present and not knocked out start charging. The rival team
			// always starts as a first charge, and the own team only on the first wave; for
			// example, on wave two the own team gets ChargeStart(false) and the rival
			// ChargeStart(true).
			bool isFirst = false;
			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				isFirst = ( (int)TeamID.Rival == i ) || this.Info.Stage.IsFirstWave;
				Actor[] members = info.Team.GetMembers( (TeamID)i );
				for ( int j = 0; j < members.Length; j++ )
				{
					if( members[j] == null || members[j].IsKnockOut ) { continue; }

					members[ j ].ChargeStart( isFirst );
					views.FixUI.MightApplyGauges( members[ j ] );
				}
			}

			// ウェーブ開始で敵がフェードインの為に後ろから順にリセットされてしまうので
			// 再度順序を修正する
			if ( this.Info.Stage.IsFirstWave ) { views.FixUI.Players.ResetPosition(); }
		}


		/// <summary>
		/// Pauses charging for every member that is not knocked out, then clears the progress
		/// counts kept for the wave.
		/// </summary>
		public void OnEndWave()
		{
			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				Actor[] members = info.Team.GetMembers( (TeamID)i );
				for ( int j = 0; j < members.Length; j++ )
				{
					if ( members[ j ] == null || members[ j ].IsKnockOut ) { continue; }
					members[ j ].ChargePause();
				}
			}
			this.progressCounter.ClearRelatedDuringWave();
		}


		//--------------

		public void OnStartActiveSkill( Actor starring, bool isStun )
		{
			// TryGetAdditionalActionSlotIndex is asked with 2 and fills catagory; if it returns
			// false, catagory stays 0 and the unlock and reset below use that value.
			if ( starring == null ) { return; }

			int catagory = 0;
			if ( this.ActionProcessor.TryGetAdditionalActionSlotIndex( starring, 2, out catagory ) )
			{
				starring.ActiveSkill.IsLocked( catagory );
			}

			// ループ中なのに発動中に取り除くべきものを取り除かずアンロックして起動時最初のepisodeで参照になるとクラッシュする
			// ここで先に消しておく
			this.ActionProcessor.RemoveUsedSkillOrder();

			// A stunned actor keeps its gauge as it was (its slot was already unlocked when the
			// used order was removed above), but it still has its charge paused below.
			if ( !isStun )
			{
				// A non-stunned actor has the slot unlocked and its gauge reset, and its UI gauges
				// are refreshed.
				starring.ActiveSkill.Unlock( catagory );
				starring.ActiveSkill.Reset( catagory );
				Instance.Views.FixUI.MightApplyGauges( starring );
			}

			// 自チームならUIのゲージを更新する
			if ( starring.JoinTeam.teamId == TeamID.Own )
			{
				// Own-team actors also get the hard attack gauge rate refreshed, if a BattleFixUI
				// instance exists.
				BattleFixUI fixui = BattleFixUI.Instance;
				if ( fixui != null ) { fixui.SetHardAttackGaugeRate( starring ); }
			}

			// Charging pauses whether or not the actor is stunned; OnEndActiveSkill resumes it.
			starring.ChargePause();
		}


		public void OnEndActiveSkill( Actor starring )
		{
			if ( starring == null ) { return; }

			// Resumes the charge paused in OnStartActiveSkill and refreshes the actor's gauges.
			starring.ChargeResume();
			BattleFixUI.Instance.MightApplyGauges( starring );
		}


		public void OnStartExtra( Actor starring )
		{
			if ( starring != null )
			{
				// ゲージLvを元に戻す
				starring.TryUnlockExtraGauge();
				// starring may be null. The loop below still pauses every member that is not
				// knocked out, including starring, and OnEndExtra resumes them.
				starring.ResetExtraGauge();
				this.Views.FixUI.MightApplyGauges( starring );
			}

			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				Actor[] members = info.Team.GetMembers( (TeamID)i );
				for ( int j = 0; j < members.Length; j++ )
				{
					if( members[j] == null || members[j].IsKnockOut ) { continue; }
					members[ j ].ChargePause();
				}
			}
		}


		public void OnEndExtra( Actor starring )
		{
			// Resumes charging only for members not knocked out at the time of the call.
			for ( int i = 0; i < TeamIDExtensions.TeamNum; i++ )
			{
				Actor[] members = info.Team.GetMembers( (TeamID)i );
				for ( int j = 0; j < members.Length; j++ )
				{
					if( members[j] == null || members[j].IsKnockOut ) { continue; }
					members[ j ].ChargeResume();
				}
			}
		}

		/// <summary>
		/// ローカル停止.
		/// </summary>
		public void Pause( bool isPause )
		{
			// Ignored in the end states and in Nil, so pausing cannot start after the battle has
			// finished or before a state exists.
			BattleStateID state = stateMachine.CurrentState;
			if ( BattleStateID.WaveClear == state ||
				BattleStateID.Clear == state ||
				BattleStateID.Failure == state ||
				BattleStateID.Close == state ||
				BattleStateID.Nil == state )
			{
				// 撤退・引き分け後に押せないように弾く
				return;
			}

			// Loops from Own to Rival inclusive, so it relies on those two being the ends of the
			// TeamID range.
			this.isPause = isPause;
			for ( TeamID cur = TeamID.Own; cur <= TeamID.Rival; cur++ )
			{
				if ( this.isPause )
				{
					if ( views.GetMapEffector( cur ) != null ) { views.GetMapEffector( cur ).Pause(); }
					if ( views.GetMap( cur ) != null ) { views.GetMap( cur ).enabled = false; }
					if ( views.GetSkydome( cur ) != null ) { views.GetSkydome( cur ).enabled = false; }
					if ( views.Cameras[ (int)cur ] != null ) { views.Cameras[ (int)cur ].Pause(); }

					Actor actor = null;
					for ( uint i = 0, num = Info.Team.GetMemberNum( cur ); i < num; i++ )
					{
						actor = Info.Team.GetMember( cur, i );
						if ( actor == null ) { continue; }
						TankView view = Views.GetTankView( actor );
						if ( view == null ) { continue; }

						view.PauseAnimation();
						view.PauseEffect();
					}
				}
				else
				{
					if ( views.GetMapEffector( cur ) != null ) { views.GetMapEffector( cur ).Resume(); }
					if ( views.GetMap( cur ) != null ) { views.GetMap( cur ).enabled = true; }
					if ( views.GetSkydome( cur ) != null ) { views.GetSkydome( cur ).enabled = true; }
					if ( views.Cameras[ (int)cur ] != null ) { views.Cameras[ (int)cur ].Resume(); }

					Actor actor = null;
					for ( uint i = 0, num = Info.Team.GetMemberNum( cur ); i < num; i++ )
					{
						actor = Info.Team.GetMember( cur, i );
						if ( actor == null ) { continue; }
						TankView view = Views.GetTankView( actor );
						if ( view == null ) { continue; }

						view.ResumeAnimation();
						view.ResumeEffect();
					}
				}
			}

			// 停止
			views.FixUI.Pause( isPause );
			// Character talk and direction playback are paused or resumed together with the fixed
			// UI.
			BattleCharaTalkManager.Instance.Pause( isPause );
			Directions.DirectionTool.Instance.Pause( isPause );
		}


		/// <summary>
		/// 撤退命令.
		/// </summary>
		public void Retire()
		{
			// Raid battles end at once as a loss in RaidResult; other modes report the retire
			// through CallRetireApi.
			GameStatus.IsRetire = true;

			if ( GameStatus.IsRaid )
			{
				// 決着
				GameStatus.CurrentResult = GameStatus.BattleResult.Lose;
				ChangeState( BattleStateID.RaidResult );
			}
			else
			{
				StartCoroutine( this.CallRetireApi() );
			}
		}


		public void ForceFinish()
		{
			// Unpauses first so the closing flow is not left frozen; Pause has no effect if the
			// current state is already an end state.
			GameStatus.CurrentResult = GameStatus.BattleResult.Lose;
			Pause( false );
			if(GameStatus.CurrentBattleMode != GameStatus.BattleMode.PvP)
			{
				// PvP skips the stage retire and only moves to Close.
				this.info.Stage.Retire();
			}
			this.ChangeState( BattleStateID.Close );
		}

		/// <summary>
		/// 撤退をサーバーへ通知し,バトルを終了する.
		/// </summary>
		public IEnumerator CallRetireApi()
		{
			// Collects the stage uid, the retire result code from the common key-value table and
			// the challenge counts to send.
			uint stageUid = this.FixedDataBase.Stage.GetStageInfoUid();
			int retireResultCode = DB.Instance.CommonKeyValue.IntValue( 21002 );
			int battleSecond = 0;
			int[] challengeList = challangeCount.GetSendData( out battleSecond );
			// Input is blocked while the result is sent. On success the state moves on; a
			// failure removes the block before the error dialog is shown.
			GameControl.SetBlockObject( this.gameObject );

			if ( GameStatus.IsSingle )
			{
				Actor reserve = this.info.Team.GetReserve( TeamID.Own );
				// Counts own members that are present, alive and not the reserve; for example,
				// alive A, dead B, alive reserve R and an empty slot give 1.
				uint aliveTeamCount = (uint)ArrayExtentions.FindAll( this.info.Team.GetMembers( TeamID.Own ),
					// 存命かつ予備戦車でない戦車台数
					( m ) => { return m != null && m.IsAlive && (m != reserve); } ).Length;

				yield return ApiControl.BattleFinish( stageUid, retireResultCode, challengeList,
			        new int[0], aliveTeamCount,
					delegate (ApiStageFinish res)
					{
						UI.BattleFixUI.Instance.SystemUI.CloseAllDialog();
						this.info.Stage.Retire();
						GameStatus.CurrentResult = GameStatus.BattleResult.Lose;
						ChangeState( BattleStateID.Close );
					},
					delegate (ApiStageFinish res)
					{
						GameControl.SetBlockObject( null );
						UI.BattleFixUI.Instance.SystemUI.ShowApiErrorDialog(res.Result, UI.SystemUIControl.ErrorApiType.Retire);
					}
				);
			}
			else if ( GameStatus.IsPvP )
			{
				// PvP sends no API call and goes straight to Failure as a loss.
				UI.BattleFixUI.Instance.SystemUI.CloseAllDialog();
				this.info.Stage.Retire();
				GameStatus.CurrentResult = GameStatus.BattleResult.Lose;
				ChangeState( BattleStateID.Failure );
			}
			else if ( GameStatus.IsMulti )
			{

				// Multi sends whether this player's deck slot is still alive, along with the host
				// flag and room name.
				bool isAliveSelf = this.info.Team.IsAlive( TeamID.Own,
					(uint)LobbyData.Instance.MyDeckIndex );
				yield return ApiControl.MultiBattleFinish( stageUid, retireResultCode,
					challengeList, new int[0], GameStatus.IsHost,
					MultiRoomSettings.current.RoomName, isAliveSelf,
					delegate (ApiRpcStagefinish res)
					{
						UI.BattleFixUI.Instance.SystemUI.CloseAllDialog();
						this.info.Stage.Retire();
						GameStatus.CurrentResult = GameStatus.BattleResult.Lose;
						ChangeState( BattleStateID.Close );
					},
					delegate (ApiRpcStagefinish res)
					{
						GameControl.SetBlockObject( null );
						UI.BattleFixUI.Instance.SystemUI.ShowApiErrorDialog(res.Result, UI.SystemUIControl.ErrorApiType.Retire);
					}
				);
			}
		}


		/// <summary>
		/// 自動ターン状態.
		/// </summary>
		public void Auto( bool isAuto )
		{
			// Sends the flag through two RPC command ids on every call, whether or not it changed.
			this.isAuto = isAuto;

			// 自動化は撤退と違い,競合しないので毎回送信.
			PhotonManager.Instance.Send_RpcCommand( 1010, true, this.isAuto );
			PhotonManager.Instance.Send_RpcCommand( 1013, true, this.isAuto );
		}


		public void ExtendAttackView( bool active )
		{
			// Shows or hides the fixed UI, the FloatUICanvas if it is found, every camera by index
			// and both teams' maps together.
			this.views.FixUI.gameObject.SetActive( active );

			GameObject floatUICanvas = GameObject.Find( "FloatUICanvas" );
			if( floatUICanvas != null )
			{
				Canvas c = floatUICanvas.GetComponent<Canvas>();
				c.enabled = active;
			}

			for( int i = 0; i < this.views.CameraNum; i++ )
			{
				this.views.GetCamera( (TeamID)i ).gameObject.SetActive( active );
			}

			this.Views.GetMap( TeamID.Own ).gameObject.SetActive( active );
			this.Views.GetMap( TeamID.Rival ).gameObject.SetActive( active );
		}

		public bool CanWaveEnd()
		{
			// A wave can end either when the round limit is exceeded or when Info decides it is
			// over.
			return this.roundLimitter.IsExceedLimit || this.Info.IsDecisionWaveEnd();
		}
		

		public void RegisterConfiguration( IOptionConfiguration configuration )
		{
			// Stores the configuration that MightSaveOption uses later.
			this.optionConfigration = configuration;
		}
		public void MightSaveOption()
		{
			// Does nothing until a configuration has been registered.
			if( this.optionConfigration == null ) { return; }

			this.optionConfigration.MightApplySave();
		}
	}//	BattleManager
}
