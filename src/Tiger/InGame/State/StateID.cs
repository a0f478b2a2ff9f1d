/*
 * Defines the battle states that run around each wave, each driven by a state machine that calls
 * Enter once, Execute every frame and Exit on leaving, with GetStateType reporting a
 * WaveLoop.State value. RaidResult waits for the raid result dialog to finish, then sends the raid
 * finish request with the surviving own tank slots, and moves to WaveEnd once a response has
 * arrived and no fade is running. WaveBegin runs a setup coroutine that waits for the network wave
 * start signal, loads and builds both teams' fields and tanks, and plays either the first-wave
 * march cutscene or the wave number display; it hands over to WaveLoop once the wave UI animation
 * ends. WaveClear fades out and moves to WaveEnd, and SingleExit decides what a single mission
 * does on clear, on retire and when reporting KPI data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

using Tiger.InGame.UI;
using Tiger.InGame.Info;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.Photon;

using Caltenex.WebNetwork;
using Sound;

namespace Tiger.InGame.State
{
    /// <summary>
    /// レイド終了演出状態クラス
    /// </summary>
    public class RaidResult : brivovio.TBstate<BattleManager>
    {
        //-----------------
        //制御管理
        private LocalState state;
        /// <summary>
        /// Set to false when the raid finish request is sent and to true by its success callback;
        /// Execute leaves WaitingApiResponse only once this is true.
        /// </summary>
        private bool isResponsed;   //レスポンスは帰ってきたか

        /// <summary>
        /// Reset to ERROR_UNKNOWN before each request, so it holds a real result code only after
        /// the success callback has run.
        /// </summary>
        private ApiRaidFinish.RESULT_CODE resultCode = ApiRaidFinish.RESULT_CODE.ERROR_UNKNOWN;
        //-----------------
        // 内部クラス : ローカル状態遷移
        //-----------------

        //LocalStateの列挙
        private enum LocalState
        {
            WaitingOpenResult,  //勝利台詞演出待ち
            /// <summary>
            /// Execute has no case for this value, so the state idles here until the API success
            /// callback in OnResultDialogFinish moves it to WaitingApiResponse.
            /// </summary>
            ShowingResultUI,    //リザルトUI表示中
            WaitingApiResponse, //Apiレスポンス待ち
            Closing             //終了演出
        };
        //-----------------
        // メソッド
        //-----------------
        //初期化
        public RaidResult()
        {
        }
        //ステートに入った時
        public override void Enter(BattleManager entity)
        {
            // Disconnect popups are turned off and every open dialog is closed before the result
            // dialog is requested, so the result dialog opens on a cleared system UI.
            entity.Views.FixUI.SetCanPopupDisconnect(false);
            BattleFixUI.Instance.SystemUI.CloseAllDialog();

            this.state = LocalState.WaitingOpenResult;
        }
        //ステートで実行する時
        public override void Execute(BattleManager entity, float delta_frame)
        {
            switch(state)
            {
                case LocalState.WaitingOpenResult:
                    // Retried on every frame until ShowRaidResultDialog returns true;
                    // OnResultDialogFinish is passed in as the callback that later starts the API
                    // call.
                    if (BattleFixUI.Instance.SystemUI.ShowRaidResultDialog(OnResultDialogFinish))
                    {
                        state = LocalState.ShowingResultUI;
                    }
                    break;
                case LocalState.WaitingApiResponse:      //Api通信後
                    // The success callback sets isResponsed before switching to this state, so
                    // this normally advances to Closing on the next Execute.
                    if (isResponsed)
                    {
                        state = LocalState.Closing;
                    }
                    break;
                case LocalState.Closing:     //UI飛ばした後
                    // ChangeState to WaveEnd is called on each frame where no fade is running;
                    // while a fade plays the state simply waits.
                    if (entity.Views.IsFading())
                    {
                        break;
                    }
                    entity.ChangeState(BattleStateID.WaveEnd);
                    break;
                default:
                    break;
            }
        }
        //ステートから出る時
        public override void Exit(BattleManager entity)
        {
        }
        //ステートタイプ取得
        public override int GetStateType()
        {
            return (int)WaveLoop.State.Result;
        }

        /// <summary>
        /// Closes all dialogs when the code is SUCCESS; any other code opens the raid API error
        /// dialog with the code's integer value.
        /// </summary>
        private void DialogControl(ApiRaidFinish.RESULT_CODE code)
        {
            if (code == ApiRaidFinish.RESULT_CODE.SUCCESS)
            {
                BattleFixUI.Instance.SystemUI.CloseAllDialog();
            }
            else
            {
                BattleFixUI.Instance.SystemUI.ShowApiErrorDialog(
                        (int)code, SystemUIControl.ErrorApiType.Raid
                    );
            }
        }

        /// <summary>
        /// Callback run when the result dialog ends. It gathers the raid uid, total damage,
        /// surviving tank slots and retire flag, then starts the raid finish request as a coroutine
        /// on the BattleManager.
        /// </summary>
        private void OnResultDialogFinish()
        {
            //-----------
            // 共用変数
            //-----------
            BattleManager bm = BattleManager.Instance;

            //-----------
            // api通信
            //-----------
 

            //クリア変数を初期化
            this.isResponsed = false;
            this.resultCode = ApiRaidFinish.RESULT_CODE.ERROR_UNKNOWN;

            //通信に使うデータ
            long raid_uid = bm.FixedDataBase.Raid.RaidUid;
            Actor[] tanks = bm.Info.Team.GetAllMembers(TeamID.Own);


            // Slots are 1-based positions in the member array; null and dead entries are skipped
            // without shifting later numbers, so members [alive, null, dead, alive] give [1, 4].
            List<int> on_scene = new List<int>(tanks.Length);
            for(int i = 0; i < tanks.Length; ++i)
            {
                if(tanks[i] == null) continue;
                if(tanks[i].IsAlive)
                {
                    on_scene.Add(i + 1);        //戦車リストを渡す(1始まり)
                }
            }


            //レイド終了
            GameControl.SetBlockObject(bm.gameObject);
            // SetBlockObject is called on the manager's object before the request. The first
            // lambda handles a response that carries a result code; the second shows the raid
            // error dialog with the response's Result value and leaves the state unchanged.
            bm.StartCoroutine(ApiControl.RaidFinish(
                    raid_uid, bm.Info.Raid.TotalDamage, on_scene.ToArray(), GameStatus.IsRetire,
                    (ApiRaidFinish raid_finish) =>
                    {
                        isResponsed = true;
                        resultCode = raid_finish.ResultCode;

                        DialogControl(resultCode);
                        // 通信成功時にはダイアログをとじる
                        BattleFixUI.Instance.SystemUI.CloseAllDialog();
                        // Switching state only after isResponsed and resultCode are stored lets
                        // Execute go straight on to Closing.
                        this.state = LocalState.WaitingApiResponse;
                    },
                    (ApiRaidFinish raid_finish) =>
                    {
                        BattleFixUI.Instance.SystemUI.ShowApiErrorDialog(
                                raid_finish.Result, SystemUIControl.ErrorApiType.Raid
                            );
                    }
                )
            );
        }
    }
}
namespace Tiger.InGame.State
{
    using UnityEngine;
    using Tiger.OutGame;
    using Tiger.Photon;

    /// <summary>
    /// ミッション遷移時の処理をまとめるクラス
    /// </summary>
    public class SingleExit : IModeExit, System.IDisposable
    {
        /// <summary>
        /// Result staging is wanted for every exit except a retire.
        /// </summary>
        public bool NeedsResultStaging(bool isRetire)
        {
            return !isRetire;
        }

        /// <summary>
        /// On mission clear, header state is cleared, the result is fixed as a single win, and the
        /// Result scene is loaded with the stamina header type.
        /// </summary>
        public void OnGame()
        {
           //ミッションクリア時
            HeaderControl.ClearState();
            this.FixResult( ResultData.ResultType.Single_Win );

            GameControl.GotoScene("Result",  false, false, false,
                HeaderControl.StaminaType.Stamina);
        }

        /// <summary>
        /// Counts own members that are non-null, alive and not the reserve actor, and stores that
        /// count as single-mode KPI data.
        /// </summary>
        public void OnKpi()
        {
            BattleInfo info = BattleManager.Instance.Info;
            // The reserve is fetched so the count below can exclude it; a living reserve tank is
            // not counted as a survivor.
            Actor spare = info.Team.GetReserve(TeamID.Own);
            uint survived_tank_num
                = (uint)info.Team.GetMembers(TeamID.Own)
                                 .FindAll((Actor member)
                                            => { return member != null && member.IsAlive && member != spare; })
                                 .Length;

            ResultData.current.SetKpiData_Single(survived_tank_num);
        }
        
        /// <summary>
        /// On retire, header state is cleared, the StageSelect_002 scene load is requested and the
        /// Photon room is left, in that order.
        /// </summary>
        public void OnRetire()
        {
            //------------------
            //リタイア時の処理
            //------------------

            //リタイア時の場合解放
            HeaderControl.ClearState();

            //リタイア時はステージ選択に戻る
            GameControl.GotoScene("StageSelect_002",true,true,true,
                HeaderControl.StaminaType.Stamina,10000,0,true
            );
            PhotonManager.Instance.ExitRoom();
        }

        #region IDisposable Support
        /// <summary>
        /// The class has no fields, so Dispose has nothing to release.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion
    }
}
namespace Tiger.InGame.State
{
    using UnityEngine;

    using Tiger.Common;
    using Tiger.InGame.Info;
    using Tiger.InGame.UI;
    using Tiger.OutGame;

    using UniRx;
    using DBaccessor;


        /// <summary>
        /// バトル開始時に必要な演出
        /// </summary>
        public class WaveBegin : brivovio.TBstate<BattleManager>
        {
            /// <summary>
            /// Duration used for each fade into and out of the march cutscene and for the
            /// later-wave fade back in.
            /// </summary>
            const float CutSceneFadeTime = 0.5f;    //カットシーンで使うフェード時間
            /// <summary>
            /// Seconds the jingle takes to fade down to zero volume when the march is skipped by a
            /// tap.
            /// </summary>
            const float JingleFadeTime = 4.5f;      //カットシーンのジングルフェード時間

            #region RaidCutScene
            //カットシーンで使うリソース
            private FieldResourceLoader[] fieldResourceOperator;
            /// <summary>
            /// One builder per team, indexed by the TeamID value; created alongside the loaders on
            /// the first wave and reused on later waves.
            /// </summary>
            private FieldBuilder[] fieldBuilders;

            /// <summary>
            /// Filled by CreateTankPipeline; SequenceCreateFields waits on its IsLoaded and
            /// CreateRivalTanks runs Build on it.
            /// </summary>
            protected TeamBuildPipeline tankPipeline;          //編成完了通知に使うID
            /// <summary>
            /// Raised only at the very end of SetupCoroutine; until then Execute does nothing past
            /// the jingle fade.
            /// </summary>
            bool isFinishSetup;
            /// <summary>
            /// Subscription handle for the setup coroutine; disposing it in Exit stops the
            /// coroutine if the state is left before setup ends.
            /// </summary>
            System.IDisposable setupCoroutineDisposer;
            #endregion

            #region Chat
            /// <summary>
            /// Chat UI hidden during the first-wave cutscene in multiplayer; null in other modes.
            /// </summary>
            StampChatIngameControl chat;
            #endregion

            /// <summary>
            /// One more than the traversed wave count, used for the wave UI and passive skills;
            /// after 2 traversed waves it is 3.
            /// </summary>
            uint nextWaveNum;

            #region WaveBegin
            //----------
            // カットシーン用
            //
            private bool isFinishMarch;     //マーチムービー再生は終わったか
            /// <summary>
            /// Created only on the first wave in PlayCutscene and destroyed there once the march
            /// ends.
            /// </summary>
            private CommonCutsceneController cutsceneController;

            /// <summary>
            /// Created by LoadCutscene on the first wave, released and set to null after the
            /// cutscene.
            /// </summary>
            private ExtraAttackResourceLoader cutsceneLoader;

            // ジングル
            private CriAtomSource jingle;
            /// <summary>
            /// Updated from Execute every frame, which is what advances the jingle fade started by
            /// a skip.
            /// </summary>
            private Sound.VolumeFader jingleFader = new Sound.VolumeFader();
            #endregion

            /// <summary>
            /// 初期化
            /// </summary>
            public WaveBegin()
            {

            }

            // ステートに入った時
            public override void Enter(BattleManager entity)
            {
                // Reset on entry so PlayCutscene's wait for the march end starts fresh each wave.
                this.isFinishMarch = false;

                IProvideButtonBlock gui_button_block_provider = ButtonBlockProvider.Instance;
                if(null != gui_button_block_provider)
                {
                    // The button block timing is switched only when a provider instance exists.
                    gui_button_block_provider.ChangeTyming(ButtonBlockTyming.OnOutOfWave);
                }

                // The back key stays disabled from here while the wave start sequence runs.
                BackKeyService.Instance.SetEnable(false);

                if (entity.Info.Stage.IsFirstWave)
                {
                    // The round counter is cleared only at the first wave, so later waves keep
                    // counting.
                    entity.RoundCounter.Clear();
                }
            
                nextWaveNum = entity.Info.Stage.TraverseWaveCount + 1;
                entity.ActionProcessor.Initialize(entity.RoundCounter, entity.RoundLimitter);
                // The coroutine is bound to the manager's lifetime through AddTo, and its handle
                // is kept so Exit can cancel it.
                setupCoroutineDisposer
                    = Observable.FromCoroutine(() => SetupCoroutine(entity))
                                .Subscribe()
                                .AddTo(entity);

                //通信でもウェーブスタートを通知
                PhotonManager.Instance.Send_RpcCommand(
                    1002, true, entity.NetInfo.TurnCount
                );
            }

            // ステートで実行する時
            public override void Execute(BattleManager entity, float delta_frame)
            {
                //ジングルのフェード
                jingleFader.Update(delta_frame);

                if(false == isFinishSetup)
                {
                    return;
                }

                // After setup, the state waits for the wave UI animation to end, then requests the
                // character talk and moves to WaveLoop.
                if( entity.Views.IsFinishWaveUIAnimation( ) == true )
                {
                    RequestCharaTalk();
                    entity.ChangeState( BattleStateID.WaveLoop );
                }
              
            }

            // ステートから出る時
            public override void Exit(BattleManager entity)
            {
                // Cancels the setup coroutine if it is still running and drops the handle so it is
                // not disposed twice.
                if (null != setupCoroutineDisposer)
                {
                    setupCoroutineDisposer.Dispose();
                    setupCoroutineDisposer = null;
                }

                // Drops the chat reference taken during the cutscene.
                chat = null;

                //ジングルのダブル再生を避けるためここでリセット
                jingle = null;
            }

            //ステートタイプ取得
            public override int GetStateType()
            {
                return (int)WaveLoop.State.Begin;
            }

            #region Setup
            /// <summary>
            /// セットアップ処理(リソース再構築、準位)
            /// </summary>
            /// <param name="manager"></param>
            private System.Collections.IEnumerator SetupCoroutine(BattleManager manager)
            {
                // Cleared at the start so Execute cannot pass its gate while a new setup is in
                // progress.
                isFinishSetup = false;

                // Polls once per frame until the network wave start message has been received.
                while(false == manager.NetInfo.RcvWaveStart)
                {
                    yield return null;
                }
                //フラグを落とす(同一ターンに複数回WaveStartが発生するのを防ぐ)
                manager.NetInfo.SetWaveStart(false);


                // The pipeline must exist before SequenceCreateFields waits on it and
                // CreateRivalTanks builds with it.
                CreateTankPipeline(manager);


                //--------------
                //リザルト映像の撮影

                BattleFixUI battle_fix_ui = manager.Views.FixUI;

                // Rival UI and the wave number are set only when the fixed battle UI exists.
                if(null != battle_fix_ui)
                {
                    //リザルト映像撮影用の設定
                    Actor[] rivals = manager.Info.Team.GetMembers(TeamID.Rival);
                    if(rivals != null)
                    {
                        battle_fix_ui.SetupRivalUI(rivals);
                    }

                    //総力戦要素
                    {
                        battle_fix_ui.SetWave((int)nextWaveNum);
                    }
                }

                //--------------
                //フィールド構築

                LoadFieldResource(manager);

                // The cutscene load starts here so it runs alongside the field loads; PlayCutscene
                // later waits on it.
                if (manager.Info.Stage.IsFirstWave == true)
                {
                    // カットシーンを先行して読み込む
                    LoadCutscene( manager );

                }

                //フィールドリソースのロード待ち
                for(int i = 0; i < fieldResourceOperator.Length; ++i)
                {
                    // Copying the index gives each WaitUntil lambda its own value instead of the
                    // shared loop variable.
                    int index = i;
                    // Waits for every team's field resources in turn before any field is built.
                    yield return new WaitUntil(() => fieldResourceOperator[index].IsLoaded);
                }

                //構築開始
                yield return SequenceCreateFields(manager);
                // Tanks are set up only after fields are registered, since SetupTank places views
                // on each team's tank locator.
                yield return SequenceSetupTanks(manager);

                // エクストラスイッチ状態更新
                if ( null != battle_fix_ui
                    && null != battle_fix_ui.GetExtraStandbyActor() )
                {
                    // The extra switch is enabled only when the UI reports an extra standby actor.
                    battle_fix_ui.SetEnableExtraSwitch( true );
                }

                //演出開始
                yield return SequenceDirections(manager);

                // Execute checks this flag before moving on to WaveLoop.
                isFinishSetup = true;
            }
            /// <summary>
            /// フィールドの生成シーケンス
            /// </summary>
            private System.Collections.IEnumerator SequenceCreateFields(BattleManager manager)
            {
                BattleObjectLife fieldLifespan = BattleObjectLife.WaveEnd;

                // scrollMode holds one option uid per team, indexed by the TeamID value; each
                // option's first float argument is that team's map speed.
                uint[] optionUid = manager.Info.Stage.CurrentWave.scrollMode;

                var optionTable = DBaccessor.DB.Instance.BattleWaveParamOption;
                float ownMapSpeed   = optionTable.get_float_arg0(optionUid[(int)TeamID.Own]);
                float rivalMapSpeed = optionTable.get_float_arg0(optionUid[(int)TeamID.Rival]);

                // Fields are built with BattleEnd lifetime; later waves reuse them and only change
                // map speed and direction.
                fieldLifespan = BattleObjectLife.BattleEnd;

                //初回時はフィールドを作る
                if(manager.Info.Stage.IsFirstWave)
                {
                    //味方マップビルド
                    RequestCreateField(manager, TeamID.Own, -ownMapSpeed,
                        new Vector3(0f, 0f, -1000f)  , fieldLifespan                        );
                    //敵マップビルド
                    RequestCreateField(manager, TeamID.Rival, rivalMapSpeed,
                        new Vector3(0f, 0f, 1000f)    , fieldLifespan                       );
                }
                //2ウェーブ目以降はマップ速度変更するだけ
                else
                {
                    // On later waves the existing maps get the new option speeds, with direction
                    // -1 for the own map and 1 for the rival map.
                    MapScroll ownMap = BattleManager.Instance.Views.GetMap(TeamID.Own);
                    ownMap.Speed        = ownMapSpeed;
                    ownMap.Direction    = -1f;

                    MapScroll rivalMap = BattleManager.Instance.Views.GetMap(TeamID.Rival);
                    rivalMap.Speed      = rivalMapSpeed;
                    rivalMap.Direction  = 1f;
                }

                //アセットバンドル読み込み待ち
                yield return new WaitUntil(() => tankPipeline.IsLoaded());

                // Each team's field is registered only after the tank pipeline and that team's
                // builder both report loaded.
                for(uint i = 0u; i < TeamIDExtensions.TeamNum; ++i)
                {
                    //フィールドリソースロード待ち
                    yield return new WaitUntil(() => IsLoadedFieldResources((TeamID)i));

                    //フィールド構築
                    manager.Views.RegisterField((TeamID)i, fieldBuilders[i]);
               }
            }
            /// <summary>
            /// 戦車のセットアップシーケンス
            /// </summary>
            private System.Collections.IEnumerator SequenceSetupTanks(BattleManager manager)
            {
                //総力戦の対戦戦車を生成
                yield return CreateRivalTanks(manager);

                //戦車配置
                {
                    TeamInfo info = manager.Info.Team;

                    // Every member slot of each team goes through SetupTank; empty slots or
                    // missing views make it return false and nothing is moved.
                    for(int team_id = 0; team_id < TeamIDExtensions.TeamNum; ++team_id)
                    {
                        TeamID id = (TeamID)team_id;

                        for(uint i = 0u, len = info.GetMemberNum(id); i < len; ++i)
                        {
                            SetupTank(manager, id, i);
                        }
                    }
                }

                //敵は安全のため非表示
                this.SetActiveForTeam(TeamID.Rival, false);

                //--------------
                //戦闘系の初期化
                manager.ResetSchedule();
                // The schedule is reset before OnStartWave so the new wave starts from a clean
                // schedule.
                manager.OnStartWave();
            }

            /// <summary>
            /// 演出のシーケンス
            /// </summary>
            private System.Collections.IEnumerator SequenceDirections(BattleManager manager)
            {
                //---------------
                //カットシーン
                yield return PlayCutscene(manager);

                //---------------
                //タンク進行

                manager.Progress.Add(BattleProgress.BeforeMarchTanks);

                // One frame passes after BeforeMarchTanks is added, before the tutorial control
                // check.
                yield return null;

                //制御戻るまで待つ
                if(null != manager.ToolBox.TutorialOption)
                {
                    // While a tutorial option holds control, the sequence waits until control is
                    // released.
                    yield return new WaitUntil(() => false == manager.ToolBox.TutorialOption.HasControl);
                }

                //敵を可視状態にする
                this.SetActiveForTeam(TeamID.Rival, true);

                StageInfo stage = manager.Info.Stage;
                if(stage.IsFirstWave)
                {
                    //フェードイン開始
                    manager.Views.PlayFadeIn(1f);

                    //カメラ演出
                    this.PlayFrameInCameras(manager);
                }

                //タンク演出
                this.PlayFrameInTanks(manager, TeamID.Own);
                // Own tanks start their frame-in first, then rival tanks, in the same frame.
                this.PlayFrameInTanks(manager, TeamID.Rival);

                //総力戦タイトル表示
                if(stage.IsFirstWave)
                {
                    //フレームインの開始に合わせて演出
                    yield return new WaitForSeconds(1.5f);

                    // On the first wave the start title fades in 1.5 seconds after the tanks begin
                    // their frame-in.
                    manager.Views.Wave.PlayFadeInStart(1.2f);
                }
                //ウェーブ数表示
                else
                {
                    // Later waves show the wave number out of the stage's maximum wave count over
                    // 2 seconds.
                    manager.Views.Wave.PlayFadeInNumber(this.nextWaveNum, stage.MaxWaveCount, 2f);
                }

                // Passive skills are applied to both teams with the new wave number.
                ApplyPassive(TeamID.Own);
                ApplyPassive(TeamID.Rival);

                // A middle wave is neither the first nor the final one; its BGM starts before the
                // wave fade-in ends, while first and final waves start BGM after it.
                bool is_middle_wave = (!stage.IsFirstWave && !stage.IsFinalWave);

                //演出中のBGM
                if(is_middle_wave)
                {
                    MightPlayBGM(manager);
                }

                // ウェーブの遷移演出が終わるまで中断
                yield return new WaitUntil( ( ) => false == manager.Views.Wave.IsPlayingFadeIn );

                // The wave UI fade-out is requested only after the wave fade-in has finished.
                manager.Views.FadeOutWaveUI();

                //WaveBegin終了時のBGM
                if(false == is_middle_wave)
                {
                    MightPlayBGM(manager);
                }

                // AfterWaveStart marks the end of the wave start staging.
                manager.Progress.Add(BattleProgress.AfterWaveStart);
                //WaveStart演出終わり

                yield return null;

                //制御戻るまで待つ
                if(null != manager.ToolBox.TutorialOption)
                {
                    yield return new WaitUntil(() => false == manager.ToolBox.TutorialOption.HasControl);
                }

                // 最初のWave開始時にのみRecordingDateTimeを設定、２回目以降に設定しないように
                if ( stage.IsFirstWave )
                {
                    // The record time starts only on the first wave, so later waves do not reset
                    // it.
                    manager.Challange.BeginRecordTime( );
                }

                // On later waves the sequence also waits for the wave UI animation here before
                // setup completes.
                if(!stage.IsFirstWave)
                {
                    //WaveUI演出終了まで待つ
                    yield return new WaitUntil(( ) => manager.Views.IsFinishWaveUIAnimation( ) );
                }
            }

            /// <summary>
            /// パッシブスキルの適用
            /// </summary>
            private void ApplyPassive(TeamID targetTeam)
            {
                // Each non-null member of the team gets WaveBegin with the new wave number; empty
                // slots are skipped.
                BattleManager manager = BattleManager.Instance;
                Actor[] members_by_team;

                members_by_team = manager.Info.Team.GetMembers(targetTeam);
                for(uint i = 0u; i < members_by_team.Length; ++i)
                {
                    if(null == members_by_team[i]) continue;

                    members_by_team[i].WaveBegin((int)nextWaveNum);
                }
            }

            /// <summary>
            /// 総力戦の戦車を生成
            /// </summary>
            private System.Collections.IEnumerator CreateRivalTanks(BattleManager manager)
            {
                // Rival tanks are built into the right split view.
                SplitView targetSplit = manager.Views.Split.GetView(Split.Right);

                //総力戦戦車セットアップ
                TeamBuildProcessor buildProcessor = GameStatus.IsRaid
                    ? new RaidRivalTeamBuildProcessor(this.tankPipeline, targetSplit)
                    : new PresetRivalTeamBuildProcessor(this.tankPipeline, targetSplit);
                // Raid battles use the raid rival processor and others the preset one; Build runs
                // the chosen processor on the shared pipeline.
                this.tankPipeline.Build(buildProcessor);

                //1フレーム遅延
                yield return null;

                //戦車のセットアップ中に表示してもまともな値が得られないのでセットアップ後に表示しなおす
                BattleFixUI battle_fix_ui= manager.Views.FixUI;
                if(null != battle_fix_ui)
                {
                    // The rival icon is refreshed one frame after Build, once tank setup has
                    // produced usable values.
                    battle_fix_ui.MightActiveRivalIcon();
                }
            }

            /// <summary>
            /// カメラ演出
            /// </summary>
            private void PlayFrameInCameras(BattleManager manager)
            {
                BattleView view = manager.Views;

                // Every battle camera starts its frame-in animation.
                for(int i = 0; i < view.Cameras.Length; ++i)
                {
                    view.Cameras[i].PlayFrameIn();
                }
            }

            /// <summary>
            /// 戦車演出
            /// </summary>
            private void PlayFrameInTanks(BattleManager manager, TeamID teamId)
            {
                TeamInfo info = manager.Info.Team;
                BattleView view = manager.Views;
                MapScroll map = manager.Views.GetMap(teamId);

                var anim_mode = TankAnimatorExtensions.AnimatorMode.Run;
                // Map speeds strictly between -0.01 and 0.01 count as stopped, so a speed of 0.005
                // gives Stop and 0.02 gives Run.
                if(-0.01f < map.Speed && map.Speed < 0.01f)
                {
                    anim_mode = TankAnimatorExtensions.AnimatorMode.Stop;
                }

                //総力戦の場合はボス専用のアニメーターに切り替える
                if(teamId == TeamID.Rival && GameStatus.IsRaid)
                {
                    // In raids the rival team always uses the boss animator, whatever the map
                    // speed.
                    anim_mode = TankAnimatorExtensions.AnimatorMode.RaidBoss;
                }

                Actor target = null;
                for(uint i = 0u, team_member_num = info.GetMemberNum(teamId); i < team_member_num; ++i)
                {
                    target = info.GetMember(teamId, i);

                    // Empty slots and knocked-out tanks get no frame-in and stay as they are.
                    if(null == target || target.IsKnockOut)
                    {
                        continue;
                    }

                    var tank_view = view.GetTankView(target);
                    if(null == tank_view)
                    {
                        continue;
                    }

                    tank_view.SetVisible(true);
                    tank_view.ResetGauge();

                    //HPの初期化
                    //戦車のHP表示がここに到達するまでnullだった対応
                    if(null != tank_view.attachUI)
                    {
                        // The HP gauge is set from the current UI HP against max HP only when the
                        // attached UI exists.
                        tank_view.attachUI.HpGauge.SetHpRate(
                            target.CurrentHPForUI,
                            target.CurrentSpec.Core.MaxHP
                        );
                    }

                    //アニーウター設定
                    tank_view.SetAnimatorParameter(anim_mode.GetTankAnimationParameter());
                    // Knockback is zeroed, and RunState is true only in Run mode, so Stop and
                    // RaidBoss modes start with it off.
                    tank_view.AnimatorParameter.Set(TankAnimationFloat.Knockback, 0.0f);
                    tank_view.AnimatorParameter.Set(TankAnimationBool.RunState,
                        (TankAnimatorExtensions.AnimatorMode.Run == anim_mode));

                    //再生
                    tank_view.PlayAnimation(TankAnimationID.FrameIn, (CommanderRarity)target.CommanderRarity, 0);
                }
            }

            /// <summary>
            /// 戦車のセットアップ
            /// </summary>
            private bool SetupTank(BattleManager manager, TeamID teamID, uint index)
            {
                //指定位置に味方戦車がいない
                Actor target = manager.Info.Team.GetMember(teamID, index);
                // Returns false for an empty slot or a tank without a view; true once the view has
                // been placed.
                if(null == target)
                {
                    return false;
                }

                //味方ビューが構築されていない
                TankView view = manager.Views.GetTankView(target);
                if(null == view)
                {
                    return false;
                }

                //----------
                //セットアップ

                Transform viewTransform = view.gameObject.transform;

                AssignLocator locator = manager.Views.GetTankLocator(teamID);
                // The slot index picks the locator position, so it must stay below the locator's
                // Positions length.
                Transform location = locator.Positions[index];

                // The view is reparented keeping its world pose, then its local transform is reset
                // so it sits exactly on the locator.
                viewTransform.SetParent(location, true);           //親に置く
                viewTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // Team index 0 is turned 180 degrees about Y; every other team keeps the locator's
                // own rotation.
                viewTransform.localRotation = ((int)teamID == 0) ? 
                    Quaternion.Euler(0, 180.0f, 0) : Quaternion.identity;
                viewTransform.localScale = Vector3.one;
                // Passes the current wave uid to the tank's animation event arguments.
                target.TankAnimationEventArgs.SetWave(manager.Info.Stage.CurrentWave.uid);
                return true;
            }

            /// <summary>
            /// フィールド生成リクエスト
            /// </summary>
            private void RequestCreateField(
                BattleManager manager, TeamID id, float scrollSpeed,
                Vector3 position, BattleObjectLife lifespan = BattleObjectLife.WaveEnd)
            {
                // The team value serves as the index into both the loader and builder arrays.
                uint i = (uint)id;

                var entity = fieldResourceOperator[i].CreateEntity();

                fieldBuilders[i].SetLifeSpan(lifespan);
                fieldBuilders[i].SetBlocks(entity.scrollMapPrefabs);
                fieldBuilders[i].SetTankLocator(entity.tankLocatorPrefab);
                fieldBuilders[i].SetCamera(
                    entity.cameraLocatorPrefab, entity.cameraAnimatorController,
                    manager.Views.GetCamera(id)
                    );
                // The builder gets the speed's size and a forward flag from its sign: -2 gives 2
                // and false, 3 gives 3 and true; with 0 the sign division is 0/0, which is NaN, so
                // the flag is false.
                fieldBuilders[i].SetSpeed(Mathf.Abs(scrollSpeed), (0.0f < scrollSpeed / Mathf.Abs(scrollSpeed)));
                fieldBuilders[i].SetPosition(position);
                fieldBuilders[i].SetSkyDome(entity.skyDomeLocatorPrefab, entity.skyDomePrefab);

                // Building starts only after blocks, locators, camera, speed, position and sky
                // dome have all been set.
                fieldBuilders[i].RequestCreate(id);
            }

            /// <summary>
            /// フィールドの構築しているかどうか
            /// </summary>
            private bool IsLoadedFieldResources(TeamID id)
            {
                return fieldBuilders[(int)id].IsLoaded;
            }

            /// <summary>
            /// フィールドリソースのロード
            /// </summary>
            private void LoadFieldResource(BattleManager manager)
            {
                // Loaders and builders are created only on the first wave; later waves keep the
                // arrays made then.
                if (manager.Info.Stage.IsFirstWave == true)
                {
                    //マップの読み込み
                    uint missionId = GameStatus.IsRaid ? 1u : 0u;
                    // The background is read from the stage's begin wave, so every wave of a
                    // battle uses the field loaded for that wave; mission id is 1 in raids and 0
                    // otherwise.
                    uint begin_wave = DB.Instance.BattleStageParam[manager.BattleStageParamUid].beginWave;
                    uint backGroundId = DB.Instance.BattleWaveParam[begin_wave].backGround;

                    fieldResourceOperator = new FieldResourceLoader[TeamIDExtensions.TeamNum];
                    for(int i = 0; i < fieldResourceOperator.Length; ++i)
                    {
                        fieldResourceOperator[i] = new FieldResourceLoader();

                        fieldResourceOperator[i].SetLoadTargetFromWaveParam(
                            missionId, begin_wave,
                            (TeamID)i
                        );

                        // 1. ロードリクエスト待ち設定
                        fieldResourceOperator[i].LoadAsync();
                    }

                    //一部パラメータの初期化
                    fieldBuilders = new FieldBuilder[TeamIDExtensions.TeamNum];
                    for(int i = 0; i < fieldBuilders.Length; ++i)
                    {
                        fieldBuilders[i] = new FieldBuilder();

                        // Each builder's front block count comes from the same background id.
                        fieldBuilders[i]
                            .SetFrontBlockNum(DB.Instance.BattleBackGroundParam.get_frontBlockNum(backGroundId));
                    }
                }
            }
        #endregion

        #region Cutscene
        /// <summary>
        /// Plays the march cutscene on the first wave; on later waves it only does a fade out and
        /// back in around the wave change. Game speed, chat and BGM are changed only inside the
        /// first-wave branch.
        /// </summary>
        protected virtual IEnumerator PlayCutscene(BattleManager manager)
        {
            BattleView view = manager.Views;
            this.isFinishMarch = false;
    
            // On later waves a fade out runs first, and only when the target alpha is at or below
            // zero.
            if (!manager.Info.Stage.IsFirstWave && view.GetToAlpha() <= 0.0f)
            {
                view.PlayFadeOut(CutSceneFadeTime);
                while(view.IsFading())
                {
                    yield return null;
                }
            }

            if (manager.Info.Stage.IsFirstWave == true)
            {
                //リソース読み込み待ち
                while(false == this.cutsceneLoader.IsLoaded)
                {
                    yield return null;
                }
                //リソースが用意できた時(カットシーン生成処理)
                var entity = this.cutsceneLoader.CreateEntity();
                var targetPrefab = UnityEngine.Object.Instantiate(entity.prefabExtraAttack);

                // OnFinishMarching is registered as the cutscene's end callback, which sets
                // isFinishMarch.
                this.cutsceneController = new CommonCutsceneController();
                this.cutsceneController.Initialize(
                    targetPrefab, this.OnFinishMarching
                );

                Actor member = null;
                TankView body = null;

                TeamInfo teamInfo = manager.Info.Team;
                uint max_member_num = teamInfo.GetMemberNum(TeamID.Own);

                //カットシーンに登場できる戦車は5台まで
                for(
                        CommonCutsceneAccessor.ActorTypeEntry type = CommonCutsceneAccessor.ActorTypeEntry.TANK_1;
                        ((int)type < 5)
                            && ((uint)type < max_member_num);
                        ++type
                    )
                {
                    // The entry value doubles as the own member index, so at most the first 5
                    // members, and no more than the team holds, can appear; dead or empty slots
                    // are skipped.
                    member  = teamInfo.GetMember(TeamID.Own, (uint)type);
                    if(null == member || member.IsAlive == false)
                    {
                        continue;
                    }

                    body    = view.GetTankView(member);

                    //ロードは待ったので、アニメーターだけ止めておく
                    body.PlayAnimation(TankAnimationID.Stop, (CommanderRarity)member.CommanderRarity, 0.0f);
                    body.SetVisible(true);
                    body.ResetGauge();

                    //HPの初期化
                    //戦車のHP表示がここに到達するまでnullだった対応
                    if(null != body.attachUI)
                    {
                        body.attachUI.HpGauge.SetHpRate(
                            member.CurrentHPForUI,
                            member.CurrentSpec.Core.MaxHP
                        );
                    }

                    // Each tank view is handed to the cutscene under its entry number.
                    this.cutsceneController.SetActor(body.gameObject.transform, (int)type, true);
                }

                SkydomeRotation skydome = view.GetSkydome(TeamID.Own);
                // The own sky dome and a new instance of the event field model are both given as
                // background transforms.
                this.cutsceneController.SetBgTransform(skydome.gameObject.transform, true);
                var model_transform = UnityEngine.Object.Instantiate(entity.prefabFielde).transform;
                this.cutsceneController.SetBgTransform(model_transform, false);


                //Speed: Suspend
                GameSpeed gameSpeedSingleton = GameSpeed.Instance;
                // Game speed stays suspended for the whole cutscene and is resumed after cleanup.
                gameSpeedSingleton.Suspend();

                //チャットを隠す
                this.chat = (GameStatus.IsMulti) ? view.FixUI.Chat : null;
                // The chat is hidden only in multiplayer and shown again at the end of this
                // method.
                if(null != this.chat)
                {
                    this.chat.gameObject.SetActive(false);
                }

                //ジングル
                SoundManager.StopBGM();
                // The jingle source is kept so a skip can fade it out.
                this.jingle = SoundManager.PlaySE(SOUNDSE.Defs.SE_0011);

                this.cutsceneController.Play();

                // The attack view is switched off during the cutscene and back on once it ends.
                manager.ExtendAttackView(false);
                yield return null;

                view.PlayFadeIn(CutSceneFadeTime);
                // Loops until the march ends or a tap skips it; a skip also calls
                // OnFinishMarching, so both paths start the fade out.
                while(false == this.isFinishMarch)
                {
                    if(MightSkipMarching(manager))
                    {
                        break;
                    }
                    yield return null;
                }


                // Waits for the fade out started by OnFinishMarching before tearing down the
                // cutscene.
                while(view.IsFading())
                {
                    yield return null;
                }

                //--------
                //アタックパート終了後片付け

                //Prefab削除
                targetPrefab.gameObject.SetActive(false);
                // The instance is deactivated and then destroyed.
                UnityEngine.Object.Destroy(targetPrefab);
                targetPrefab = null;

                this.cutsceneController.Destroy();

                //リソース開放
                this.cutsceneLoader.Unload();
                // The loader is released and set to null; LoadCutscene creates a new one on the
                // next first wave.
                this.cutsceneLoader = null;

                //Waveになったとき走行中のモーションが止まり演出が重複する
                if(!manager.Info.Stage.IsFirstWave)
                { 
                    max_member_num = teamInfo.GetMemberNum(TeamID.Own);
                    for(uint i = 0u; i < max_member_num; ++i)
                    {
                        member = teamInfo.GetMember(TeamID.Own, i);
                        if(null == member || member.IsAlive == false)
                        {
                            continue;
                        }
                        body = view.GetTankView(member);
                        // Tanks run when the background scroll speed is positive and otherwise
                        // stop.
                        if (0.0f < BattleManager.Instance.backGroundScrollSpeed)
                        {
                            body.PlayAnimation(TankAnimationID.Run, (CommanderRarity)member.CommanderRarity, 0.0f);
                        }
                        else
                        {
                            body.StopAnimation();
                            body.PlayAnimation(TankAnimationID.Stop, (CommanderRarity)member.CommanderRarity, 0.0f);
                        }
                    }
                }

                // Resumes the game speed suspended before the cutscene.
                gameSpeedSingleton.Resume();
            }

            manager.ExtendAttackView(true);

            if(!manager.Info.Stage.IsFirstWave)
            {
                // Later waves fade back in and wait for that fade to end.
                view.PlayFadeIn(CutSceneFadeTime);
                while(view.IsFading())
                {
                    yield return null;
                }
            }
            else if(null != this.chat)
            {
                // The chat hidden for the cutscene is shown again.
                this.chat.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Starts the asynchronous cutscene load for the first wave, using the begin wave's
        /// background to pick the event field prefab.
        /// </summary>
        protected virtual void LoadCutscene(BattleManager manager)
        {
            uint begin_wave = DB.Instance.BattleStageParam[manager.BattleStageParamUid].beginWave;
            uint backGroundId = DB.Instance.BattleWaveParam.get_backGround(begin_wave);

            var row_back = DB.Instance.BattleBackGroundParam[backGroundId];

            this.cutsceneLoader = new ExtraAttackResourceLoader();
            // The load targets combine a fixed uid with the background's event field prefab.
            this.cutsceneLoader.SetLoadTargetsFromUid(290000, row_back.eventFieldPrefab);

            // ロードリクエスト開始
            this.cutsceneLoader.LoadAsync();
        }
        #endregion

        //---------
        // ユーティリティ
        private void SetActiveForTeam(TeamID teamId, bool active)
        {
            // Shows or hides the tank view of every non-null member of the team by activating or
            // deactivating its game object.
            BattleManager manager = BattleManager.Instance;
            TeamInfo info = manager.Info.Team;
            BattleView view = manager.Views;

            uint team_member_num = info.GetMemberNum(teamId);
            Actor target = null;
            TankView tank_view = null;

            team_member_num = info.GetMemberNum(teamId);
            for(uint i = 0u; i < team_member_num; ++i)
            {
                target = info.GetMember(teamId, i);
                if(null == target) continue;

                tank_view = view.GetTankView(target);
                tank_view.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Picks the talk situation: FirstMarch on the first wave, LastMarch on the final wave,
        /// otherwise from the first own member. A final wave also starts the rival talk.
        /// </summary>
        protected virtual void RequestCharaTalk()
        {
             BattleCharaTalkManager.Instance.ClearDisableOnWave();

             uint battle_situation = 0u;
             if(BattleManager.Instance.Info.Stage.IsFirstWave)
             {
                 battle_situation = (uint)BattleCharaTalkManager.SituationType.FirstMarch;
             }
             else if(BattleManager.Instance.Info.Stage.IsFinalWave)
             {
                 battle_situation = (uint)BattleCharaTalkManager.SituationType.LastMarch;
             }
             else
             {
                TeamInfo info = BattleManager.Instance.Info.Team;
                Actor member = info.GetMember(TeamID.Own, 0u);
                if(null == member)
                {

                    battle_situation = (uint)BattleCharaTalkManager.SituationType.Middle;

                }
                else
                {
                    // Dangerous is chosen when max HP is at most twice the current HP; for max HP
                    // 100, HP 60 gives 100 <= 120, so Dangerous, and HP 40 gives 100 <= 80, false,
                    // so Middle.
                    battle_situation = (uint)((member.CurrentSpec.Core.MaxHP <= (member.CurrentSpec.Core.HP * 2)) ?
                        BattleCharaTalkManager.SituationType.Dangerous : BattleCharaTalkManager.SituationType.Middle);
                }
             }

             BattleCharaTalkManager.Instance.RequestCharaTalk(battle_situation, null );

             if( BattleManager.Instance.Info.Stage.IsFinalWave )
             {
                 BattleRivalTalkManager.Instance.StartRivalTalk( );
             }
        }

        /// <summary>
        /// シーンをパンした後、BGMを鳴らす。
        /// </summary>
        /// <param name="manager"></param>
        private void MightPlayBGM(BattleManager manager)
        {
            // Nothing plays without a manager or when the current wave's bgm id is 0.
            if(null == manager) return;

            uint bgmId = manager.Info.Stage.CurrentWave.bgm;
            if(bgmId == 0) return;

            SoundManager.PlayBGM(bgmId);
        }
        /// <summary>
        /// The default pipeline comes from StandbyWaveRivals; subclasses can override how it is
        /// made.
        /// </summary>
        protected virtual void CreateTankPipeline(BattleManager manager)
        {
            tankPipeline = manager.Info.StandbyWaveRivals();
        }

        /// <summary>
        /// タップでマーチ演出をスキップする
        /// </summary>
        private bool MightSkipMarching(BattleManager manager)
        {
            //チュートリアル中とマルチプレイ中はスキップできない
            bool is_tutorial = LocalSaveData.Instance.IsTutorial();
            // Skipping is blocked in tutorials and multiplayer.
            bool can_skip = !is_tutorial && !GameStatus.IsMulti;
            if(!can_skip)
            {
                return false;
            }

            Vector2 tap_position = Vector2.zero;
            // Only a tap on input index 0 counts as a skip request.
            if(!brivovio.TBinput.GetTap(0, ref tap_position))
            {
                return false;
            }

            // A tap is ignored once the cutscene has stopped playing.
            if(!this.cutsceneController.IsPlaying())
            {
                return false;
            }

            // Ends the march the same way as the cutscene callback, then fades the jingle to zero
            // over JingleFadeTime and stops it in OnStopJingleAtSkip.
            OnFinishMarching();

            //ジングルをフェードアウトさせて止める
            jingleFader.Play(this.jingle, 0f, JingleFadeTime, OnStopJingleAtSkip);
            return true;
        }

        /// <summary>
        /// マーチ演出終了
        /// </summary>
        private void OnFinishMarching()
        {
            // Guards against a second call, for example when the cutscene's end callback fires
            // after a skip, so the fade out starts only once.
            if(this.isFinishMarch)
            {
                return;
            }

            BattleView view = BattleManager.Instance.Views;
            if(null != view)
            {
                view.PlayFadeOut(CutSceneFadeTime);
            }

            this.isFinishMarch = true;
        }

        /// <summary>
        /// スキップ時のジングル停止
        /// </summary>
        private void OnStopJingleAtSkip(CriAtomSource jingleSource)
        {
            // A null source means no jingle is left to stop.
            if(null == jingleSource)
            {
                return;
            }

            jingleSource.Stop();
        }
    }
}
namespace Tiger.InGame.State
{
    using Tiger.InGame.UI;
    using Tiger.InGame.Info;

    using Caltenex.WebNetwork;

    /// <summary>
    /// ウェーブクリア時の演出
    /// </summary>
    public class WaveClear : brivovio.TBstate<BattleManager>
    {
        /// <summary>
        /// TALK_WAIT starts the fade, FADE_WAIT waits for it, and END idles after the change to
        /// WaveEnd.
        /// </summary>
        enum State
        {
            TALK_WAIT,
            FADE_WAIT,
            END,
        }

        /// <summary>
        /// Duration of the fade out before moving to WaveEnd.
        /// </summary>
        const float FadeTime = 0.8f;

        State state;

        //-----------------
        // メソッド
        //-----------------
        //初期化
        public WaveClear()
        {
        }

        //ステートに入った時
        public override void Enter(BattleManager entity)
        {
            entity.Views.FixUI.SetCanPopupDisconnect(false);

            // Disconnect popups are turned off and the first Execute starts the fade.
            this.state = State.TALK_WAIT;
        }

        //ステートで実行する時
        public override void Execute(BattleManager entity, float delta_frame)
        {
            switch(this.state)
            {
                case State.TALK_WAIT:
                    // The fade out starts on the first frame; nothing else is waited for in this
                    // state.
                    entity.Views.PlayFadeOut(FadeTime);
                    this.state = State.FADE_WAIT;
                    break;


                case State.FADE_WAIT:
                    if(entity.Views.IsFading())
                    {
                        break;
                    }
                    // Moving to END after ChangeState keeps later Execute calls from requesting
                    // WaveEnd again.
                    entity.ChangeState(BattleStateID.WaveEnd);
                    this.state = State.END;
                    break;

                case State.END:
                    break;
            }
        }
        //ステートから出る時
        public override void Exit(BattleManager entity)
        {
        }
        //ステートタイプ取得
        public override int GetStateType()
        {
            // Reported as the Clear type of WaveLoop.State.
            return (int)WaveLoop.State.Clear;
        }
    }
}
