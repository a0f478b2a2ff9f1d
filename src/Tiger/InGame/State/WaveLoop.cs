/*
 * Battle state that runs one wave as a per-frame turn loop. Enter resets the coarse state to
 * Standby and the turn phase to Direction. Each Execute first pulls additional actions, advances
 * own-team gauges while play is open, then dispatches on the coarse state. Fighting cycles through
 * the Reinforce, Passive and Action phases and their presentation phases, most of them waiting for
 * the Director to stop playing, until the turn-end sync allows GameEnd. OnEnd then picks
 * WaveClear, Clear or Failure. A single float timer serves the opening wait, the sortie wait and
 * the frame-out wait.
 */
using System.Collections.Generic;
using brivovio;
using Tiger.InGame.AI.Decision;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame.State
{
    public class WaveLoop : TBstate<BattleManager>
    {
        // What the wave states' GetStateType reports: their BattleStateID.
        public enum State
        {
            Begin = BattleStateID.WaveBegin,
            Result = BattleStateID.RaidResult,
            Clear = BattleStateID.WaveClear,
        }

        /// <summary>
        /// Coarse progress through a wave: Standby waits, Fighting runs the turn phases, FrameOut
        /// waits for the exit animation, End picks the next battle state once, and Exit does
        /// nothing further.
        /// </summary>
        private enum LocalState
        {
            Standby,
            Fighting,
            FrameOut,
            End,
            Exit,
        }

        private enum TurnPhase
        {
            Reinforce,              // 援軍(出撃)
            ReinforceDirection,     //   - 演出
            Passive,                // パッシブ
            PassiveDirection,       //   - 演出
            Action,                 // 戦闘
            Direction,              //   - 演出
            WaitGameEndSync,        // ゲーム終了同期待ち(対人戦時に存在)
            OnWaitingTutorial,      // チュートリアル中の待ち
            GameEnd,                // ゲーム終了か
        }

        private const float WaitSecondOnFirst = 1f;
        private LocalState currentState;
        private TurnPhase currentPhase;

        /// <summary>
        /// Shared countdown in seconds: 1 for Standby, 3 for ReinforceDirection and 3 for FrameOut;
        /// only one of those is active at a time.
        /// </summary>
        private float leftWaitSecondOnFirst;
        /// <summary>
        /// Filled by SortieScheduler.Sortie with the views that sortied this turn; emptied in Enter
        /// and once their animations finish.
        /// </summary>
        private readonly List<TankView> sortieTankViews = new List<TankView>(1);
        /// <summary>
        /// Set by the first sortie and reset only in Enter, so once true it stays true for the rest
        /// of the wave.
        /// </summary>
        private bool isReinforced = false;
        
        public WaveLoop()
        {
        }

        #region Override for TBstate<BattleManager>

        public override void Enter(BattleManager entity)
        {
            // True when there is no tutorial or it does not hold its unique lock; only then are
            // buttons unblocked and the disconnect popup enabled.
            var isFirst = null == entity.ToolBox.TutorialOption ||
                          !entity.ToolBox.TutorialOption.IsUniqueLock;
            if (isFirst)
            {
                var b_provider = ButtonBlockProvider.Instance;
                if (b_provider != null)
                {
                    b_provider.ChangeTyming(ButtonBlockTyming.None);
                }

                entity.Views.FixUI.SetCanPopupDisconnect(true);
            }

            BackKeyService.Instance.SetEnable(true);

            currentState = LocalState.Standby;
            // Starting at Direction means the first Fighting frame runs OnDirectionUpdate, which
            // sends a turn end before the first Reinforce phase.
            currentPhase = TurnPhase.Direction;

            // 演出機構
            entity.Director.ClearCrash();

            // 出撃予約を処分
            entity.SortieScheduler.ClearRequest();
            sortieTankViews.Clear();

            leftWaitSecondOnFirst = WaitSecondOnFirst;
            isReinforced = false;
        }

        public override void Execute(BattleManager entity, float delta_frame)
        {
            entity.ActionProcessor.TryReceiveAdditionalAction();

            // Gauges advance only in Standby or Fighting, and not during an extra attack or once
            // the wave can end.
            if (IsForwardCoolTime(entity))
            {
                ForwardCoolTime(entity, delta_frame);
            }

            switch (currentState)
            {
                case LocalState.Standby:
                    OnStandby(entity, delta_frame);
                    break;

                case LocalState.Fighting:
                    OnFighting(entity, delta_frame);
                    break;

                case LocalState.End:
                    OnEnd(entity, delta_frame);
                    break;

                case LocalState.FrameOut:
                    OnFrameOut(entity, delta_frame);
                    break;

                case LocalState.Exit:
                    break;
                default:
                    break;
            }
        }

        public override void Exit(BattleManager entity)
        {
            entity.OnEndWave();
        }

        public override int GetStateType()
        {
            return 2;
        }

        #endregion Override for TBstate<BattleManager>

        #region Private methods

        private void OnStandby(BattleManager entity, float delta_frame)
        {
            leftWaitSecondOnFirst -= delta_frame;
            // Uses 0f >= so an exact zero also ends the wait. With steps of 0.25 the counter goes
            // 0.75, 0.5, 0.25, 0, and the fourth frame switches to Fighting.
            if (0f >= leftWaitSecondOnFirst)
            {
                currentState = LocalState.Fighting;
            }
        }

        private void OnFighting(BattleManager entity, float delta_frame)
        {
            switch (currentPhase)
            {
                case TurnPhase.Reinforce:
                    OnReinforceUpdate(entity, delta_frame);
                    break;

                case TurnPhase.ReinforceDirection:
                    OnReinforceDirectionUpdate(entity, delta_frame);
                    break;

                case TurnPhase.Passive:
                    OnPassiveUpdate(entity, delta_frame);
                    break;

                case TurnPhase.PassiveDirection:
                    OnPassiveDirectionUpdate(entity, delta_frame);
                    break;

                case TurnPhase.Action:
                    OnActionUpdate(entity, delta_frame);
                    break;

                case TurnPhase.Direction:
                    OnDirectionUpdate(entity, delta_frame);
                    break;

                case TurnPhase.OnWaitingTutorial:
                    OnWaitingTutorial(entity, delta_frame);
                    break;

                case TurnPhase.WaitGameEndSync:
                    OnWaitGameEndSyncUpdate(entity, delta_frame);
                    break;

                case TurnPhase.GameEnd:
                    // A final wave or an exceeded round limit skips the frame-out animation and
                    // goes straight to End; otherwise the own tanks play FrameOut and a 3 s wait
                    // follows.
                    if (entity.Info.Stage.IsFinalWave || entity.RoundLimitter.IsExceedLimit)
                    {
                        currentState = LocalState.End;
                    }
                    else
                    {
                        PlayFrameOut(entity);
                        currentState = LocalState.FrameOut;
                    }
                    break;

                default:
                    break;
            }
        }

        public void OnFrameOut(BattleManager entity, float delta_frame)
        {
            leftWaitSecondOnFirst -= delta_frame;
            if (0f >= leftWaitSecondOnFirst)
            {
                currentState = LocalState.End;
            }
        }

        private void OnEnd(BattleManager entity, float delta_frame)
        {
            // The rival's loss is checked first, so if both teams have lost the result is a win.
            // currentState becomes Exit in every case, so OnEnd runs only once, even when no state
            // change is requested.
            var isExceedLimit = entity.RoundLimitter.IsExceedLimit;
            if (entity.Info.Team.IsLose(TeamID.Rival))
            {
                // 勝利
                entity.ChangeState(
                    entity.Info.Stage.IsFinalWave
                        ? BattleStateID.Clear
                        : BattleStateID.WaveClear);
            }
            else if (entity.Info.Team.IsLose(TeamID.Own) || isExceedLimit)
            {
                // 敗北
                entity.ChangeState(BattleStateID.Failure);
            }
            
            currentState = LocalState.Exit;
        }

        private void OnReinforceUpdate(BattleManager entity, float delta_frame)
        {
            // Waits until presentation has stopped and the action processor allows the next turn;
            // the steps below run once per turn.
            if (entity.Director.IsPlaying || !entity.ActionProcessor.CanGoToNextTurn())
            {
                return;
            }

            // 戦闘ターンが変わったらこれをおこなう
            entity.ActionProcessor.ReceivedTurnEnd();

            // 戦闘ターンが変わったらフリータイム制限判定のカウントを増やす
            entity.RoundLimitter.MightIncrement();

            // 出撃予約があれば出撃する
            entity.SortieScheduler.Sortie(sortieTankViews);
            // Only a non-empty sortie list leads to the 3 s ReinforceDirection wait; otherwise the
            // passive phase starts on the next frame.
            if (0 < sortieTankViews.Count)
            {
                isReinforced = true;
                leftWaitSecondOnFirst = 3f;
                currentPhase = TurnPhase.ReinforceDirection;
            }
            else
            {
                currentPhase = TurnPhase.Passive;
            }
        }

        private void OnReinforceDirectionUpdate(BattleManager entity, float delta_frame)
        {
            leftWaitSecondOnFirst -= delta_frame;
            // The fixed 3 s wait comes first. After it, every sortied view must report its
            // animation finished before the list is cleared.
            if 	(0f < leftWaitSecondOnFirst)
            {
                // 待機中
                return;
            }

            // 出撃演出中か確認
            for (int i = 0; i < sortieTankViews.Count; ++i)
            {
                if (!sortieTankViews[i].IsFinishAnimation())
                {
                    // 出撃演出中
                    return;
                }
            }

            sortieTankViews.Clear();
            currentPhase = TurnPhase.Passive;
        }

        private void OnPassiveUpdate(BattleManager entity, float delta_frame)
        {
            if (entity.Director.IsPlaying)
            {
                return;
            }

            // パッシブが有効なスキルをおこなったり、演出する
            entity.ActionProcessor.ProcessPassive(entity.ActionProcessor.Passive);
            currentPhase = TurnPhase.PassiveDirection;
        }

        private void OnPassiveDirectionUpdate(BattleManager entity, float delta_frame)
        {
            // Within this state the Director is advanced only here and in OnDirectionUpdate, so
            // presentation progresses only during those two phases.
            entity.Director.Update(delta_frame);
            if (entity.Director.IsPlaying)
            {
                return;
            }

            entity.ActionProcessor.ClearLogs();
            // スキル発動ログは毎フレーム送っているので、古いのを消す
            // ステータス効果ログはこの辺でクリア
            entity.ToolBox.StatusEffectHistory.Clear();
            currentPhase = TurnPhase.Action;

            // AfterSortiePassiveチェック.
            if (isReinforced)
            {
                entity.Progress.Add(BattleProgress.AfterSortiePassive);
            }
        }

        private void OnActionUpdate(BattleManager entity, float delta_frame)
        {
            if (entity.Director.IsPlaying)
            {
                return;
            }

            // 交代演出中に再生中のスキルモーションは中断しておく
            entity.ActionProcessor.TryInterruptAdditionalAction();
            entity.ActionProcessor.ProcessAction();
            currentPhase = TurnPhase.Direction;
        }

        private void OnDirectionUpdate(BattleManager entity, float delta_frame)
        {
            entity.Director.Update(delta_frame);
            if (entity.Director.IsPlaying)
            {
                return;
            }
            entity.ActionProcessor.ClearLogs();
            entity.ActionProcessor.PostTurnEnd();
            // スキル発動ログは毎フレーム送っているので、古いのを消す
            // ステータス効果ログはこの辺でクリア
            entity.ToolBox.StatusEffectHistory.Clear();

            entity.Progress.Add(BattleProgress.BeforeTurnEnd);
            // With a tutorial present, the turn end is not sent here; OnWaitingTutorial sends it
            // once the tutorial releases control.
            if (null == entity.ToolBox.TutorialOption)
            {
                // チュートリアル中は送らない
                entity.ActionProcessor.SendTurnEnd();
                // WaitGameEndSync is chosen only when the wave can end and no reinforcement is
                // still expected; otherwise the loop returns to Reinforce for another turn.
                currentPhase = (entity.CanWaveEnd() && !IsWaitReceiveReinforce(entity))
                    ? TurnPhase.WaitGameEndSync
                    : TurnPhase.Reinforce;
            }
            else
            {
                currentPhase = TurnPhase.OnWaitingTutorial;
            }
        }

        private void OnWaitingTutorial(BattleManager entity, float delta_frame)
        {
            // Reached only from OnDirectionUpdate when TutorialOption was non-null; polls
            // HasControl each frame.
            if (entity.ToolBox.TutorialOption.HasControl)
            {
                return;
            }

            // チュートリアルの制御停止がかかったら再開
            entity.ActionProcessor.SendTurnEnd();
            currentPhase = (entity.CanWaveEnd() && !IsWaitReceiveReinforce(entity))
                ? TurnPhase.WaitGameEndSync
                : TurnPhase.Reinforce;
        }

        private void OnWaitGameEndSyncUpdate(BattleManager entity, float delta_frame)
        {
            // Polled every frame until the final turn-end sync succeeds; BeforeWaveEnd is then
            // recorded once.
            if (!entity.ActionProcessor.TryLastTurnEnd())
            {
                // ラスト同期未完了
                return;
            }

            entity.Progress.Add(BattleProgress.BeforeWaveEnd);
            currentPhase = TurnPhase.GameEnd;
        }

        private bool IsForwardCoolTime(BattleManager entity)
        {
            if (LocalState.Standby != currentState && LocalState.Fighting != currentState)
            {
                return false;
            }

            if (entity.ExtraAttack || entity.CanWaveEnd())
            {
                return false;
            }

            return true;
        }

        private void ForwardCoolTime(BattleManager entity, float delta_frame)
        {
            Actor actor = null;
            // Only own-team members that exist and are not knocked out get their gauges updated;
            // rival gauges are not advanced here.
            var actors = entity.Info.Team.GetMembers(TeamID.Own);
            for (int i = 0; i < actors.Length; ++i)
            {
                actor = actors[i];
                if (actor == null || actor.IsKnockOut) continue;
                actor.UpdateGauges(delta_frame);
            }
        }

        private void PlayFrameOut(BattleManager entity)
        {
            Actor actor = null;
            var actors = entity.Info.Team.GetMembers(TeamID.Own);
            for (int i = 0; i < actors.Length; ++i)
            {
                actor = actors[i];
                if (actor == null || actor.IsKnockOut) continue;
                // Each living own tank receives the FrameOut trigger, and OnFrameOut then counts
                // down the 3 s set below before moving to End.
                entity.Views.GetTankView(actor).InvokeTrigger(TankAnimationTrigger.FrameOut);
            }

            leftWaitSecondOnFirst = 3f;
        }

        private bool IsWaitReceiveReinforce(BattleManager entity)
        {
            // We should wait reinforce request received when the reinforce sortie command does NOT happen in this turn.
            return !isReinforced && entity.Views.FixUI.Reinforce.RequestWaveCount ==
                entity.Info.Stage.TraverseWaveCount + 1 && !entity.SortieScheduler.HasRequest;
        }

        /// <summary>
        /// The Conditional attributes drop calls to this method unless TB_DEBUG or TB_RELEASE is
        /// defined. When forced actions are on, each living member of every team has its active
        /// skill, and its extra if it has one, charged by TBFixedDecimal.One.
        /// </summary>
        [System.Diagnostics.Conditional("TB_DEBUG"), System.Diagnostics.Conditional("TB_RELEASE")]
        private void DebugUpdate(BattleManager entity, float delta_frame)
        {
            if (entity.isForceAdditiveActions)
            {
                for (int i = 0; i < TeamIDExtensions.TeamNum; ++i)
                {
                    Actor[] members = entity.Info.Team.GetMembers((TeamID)i);
                    for (int j = 0; j < members.Length; ++j)
                    {
                        if (members[j] == null || members[j].IsKnockOut)
                            continue;
                        if (members[j].HasExtra)
                            members[j].Extra.Charge(TBFixedDecimal.One);
                        members[j].ActiveSkill.Charge(TBFixedDecimal.One);
                    }
                }
            }
        }

        #endregion Private methods
    }
}
