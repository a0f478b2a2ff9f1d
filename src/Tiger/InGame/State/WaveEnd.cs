/*
 * Battle state that tears down one wave and picks what comes next. Enter decides once whether
 * another wave follows, which needs the battle not lost and the wave not final. It then resets
 * skill, gauge and combo state, unparents own tank views, disposes rival tank views and destroys
 * wave-scoped objects. Execute immediately requests WaveBegin or Close. Exit advances the stage
 * only when another wave follows, so the flag set in Enter drives both later calls.
 */
using brivovio;
using Tiger.InGame.UI;

namespace Tiger.InGame.State
{
    public class WaveEnd : TBstate<BattleManager>
    {
        private bool isNext;

        public WaveEnd()
        {
        }

        #region Override for TBstate<BattleManager>

        public override void Enter(BattleManager entity)
        {
            // Enter must run before Execute and Exit, which both read this flag; a loss or a final
            // wave sends the battle to Close.
            isNext = !Common.GameStatus.IsLose && !entity.Info.Stage.IsFinalWave;

            var blockProvider = ButtonBlockProvider.Instance;
            if (blockProvider != null)
            {
                blockProvider.ChangeTyming(ButtonBlockTyming.OnOutOfWave);
            }

            // The back key stays disabled until WaveLoop.Enter enables it again for the next wave.
            BackKeyService.Instance.SetEnable(false);

            ClearAdditionalActionStatus(entity);
            entity.ActionProcessor.ClearAction();
            entity.ActionProcessor.Clear();

            // 演出機構
            entity.Director.ClearCrash();

            // Cameras are unparented only when the battle closes, so they outlive the field objects
            // destroyed at battle end; between waves they stay attached.
            if (!isNext)
            {
                DetachCameras(entity);
            }

            DetachOwnTanksFromLocator(entity);
            DisposeRivalTanks(entity);
            // Runs last, after own views are unparented and rival views have been removed and
            // disposed.
            BattleObjectList.Destroy(BattleObjectLife.WaveEnd);
        }

        public override void Execute(BattleManager entity, float delta_frame)
        {
            // Requests the next state on the first Execute call, so this state lasts a single
            // update.
            var nextState = isNext ? BattleStateID.WaveBegin : BattleStateID.Close;
            entity.ChangeState(nextState);
        }

        public override void Exit(BattleManager entity)
        {
            if (isNext)
            {
                // Advances the stage's wave only when heading to WaveBegin, after Enter's cleanup
                // is complete.
                entity.Info.Stage.TryNext();
            }
        }

        public override int GetStateType()
        {
            return 3;
        }

        #endregion Override for TBstate<BattleManager>

        #region Private methods

        private void DetachCameras(BattleManager manager)
        {
            manager.Views.OwnCamera.transform.SetParent(null);
            manager.Views.RivalCamera.transform.SetParent(null);
        }

        private void DetachOwnTanksFromLocator(BattleManager manager)
        {
            var team = manager.Info.Team;
            var id = TeamID.Own;
            var num = team.GetMemberNum(id);
            Actor member;
            TankView view;
            for (uint i = 0; i < num; ++i)
            {
                member = team.GetMember(id, i);
                if (member == null)
                {
                    continue;
                }

                view = manager.Views.GetTankView(member);
                if (view == null)
                {
                    continue;
                }

                // Only own-team views are unparented and they stay in the view's dictionary,
                // whereas rival views are removed and disposed below.
                view.gameObject.transform.SetParent(null);
            }
        }

        private void DisposeRivalTanks(BattleManager manager)
        {
            var team = manager.Info.Team;
            var id = TeamID.Rival;
            var num = team.GetMemberNum(id);
            Actor member;
            for (uint i = 0; i < num; ++i)
            {
                member = team.GetMember(id, i);
                if (member == null)
                {
                    continue;
                }

                // RemoveTankView disposes the view and drops the sprite cache entry; an actor with
                // no view still has its cache entry removed.
                manager.Views.RemoveTankView(member);
            }
        }

        private void ClearAdditionalActionStatus(BattleManager manager)
        {
            manager.ActionProcessor.ResetSkillOrder();

            var ownUI = BattleFixUI.Instance;
            Actor actor = null;
            Actor[] members;
            // Walks each team by casting 0 up to TeamNum-1 to TeamID; null member arrays and null
            // slots are skipped.
            for (int i = 0; i < TeamIDExtensions.TeamNum; ++i)
            {
                members = manager.Info.Team.GetMembers((TeamID)i);
                if (members == null) continue;
                for (int memberIndex = 0; memberIndex < members.Length; ++memberIndex)
                {
                    actor = members[memberIndex];
                    if (actor == null) continue;
                    actor.ActiveSkill.Unlock();
                    actor.TryUnlockExtraGauge();

                    if (null != ownUI)
                    {
                        // Hides each actor's standby image, and only when the fixed UI instance
                        // exists.
                        ownUI.SetActiveStandbyImage(actor, false, 0, -1);
                    }
                }
            }

            manager.ActionProcessor.ClearComboStatus();
            if (null != ownUI)
            {
                ownUI.UpdateExtraSwitchInteraction();
            }
        }

        #endregion Private methods
    }
}
