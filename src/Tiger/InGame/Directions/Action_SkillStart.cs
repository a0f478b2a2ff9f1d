/*
 * Starts an active skill. Play counts it for the challenge, notifies the battle manager, shows the
 * skill banner unless the actor is stunned, plays a smoke effect, discharges if possible and
 * requests character talk. A 0.3-second timer then decides when the direction is finished.
 */
namespace Tiger.InGame.Directions
{
    using Tiger.InGame.UI;

    /// <summary>スキル発動演出.</summary>
    public class Action_SkillStart : IBattleDirection
    {
        /// <summary>テロップ待機時間.</summary>
        const float EffectWaitingSecond = 0.3f;

        private Actor                      actor;
        private uint                       actionParamUid;
        private bool                       isStun;
        private SkillInvokeControl         skillUIController;
        private SkillInvokeControl.PlayConfiguration skillUIPlayConfig;
        private TimeWait                   timer;

        /// <summary>コンストラクタ.</summary>
        public Action_SkillStart(Actor actor, uint actionUid, bool isStun)
        {
            this.actor  = actor;
            this.actionParamUid = actionUid;
            this.isStun = isStun;
            this.skillUIController = BattleManager.Instance.Views.FixUI.SkillInvoke;
            // The banner configuration is filled once here and reused by Play for both the banner
            // and the discharge check.
            this.skillUIPlayConfig.user = actor;
            this.skillUIPlayConfig.actionParamUid = actionUid;
            this.timer = new TimeWait(Action_SkillStart.EffectWaitingSecond, null, BattleDirectionTyming.OnLastInActor);
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            // Counting comes first, so it happens even when the banner is suppressed.
            this.ChallangeCount();

            BattleManager battleManager = BattleManager.Instance;
            battleManager.OnStartActiveSkill(this.actor, this.isStun);
            
            // When stunned, only the banner is skipped; the manager notification, the effect, the
            // discharge and the talk still run.
            if (!this.isStun)
            {
                this.skillUIController.PlayFadeIn(this.skillUIPlayConfig);
            }

            TankView view = battleManager.Views.GetTankView(this.actor);
            view.PlayCommonEffect(24);  // アクティブ技発動時のスモーク・火花

            // Discharge is checked against the same action UID given to the banner.
            if (this.actor.CanDischarge(this.skillUIPlayConfig.actionParamUid))
            {
                DirectionUtility.OnActionDischarge(this.actor);
            }

            this.timer.Play();
            this.RequestCharaTalk();
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.timer.Update(elapsedSecond);
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return actor;
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return this.timer.GetDirectionLength();
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastOfAll;
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.timer.IsFinish();
        }

        private void RequestCharaTalk()
        {
            if ((this.actor == null) || (this.actor.JoinTeam.teamId == TeamID.Rival))
            {
                return;
            }

            BattleCharaTalkManager.Instance.RequestCharaTalk((int)BattleCharaTalkConstants.TRIGGERTYPE.BATTLE_CHARA_TALK_14_アクティブ技発動時, this.actor);
        }

        private void ChallangeCount()
        {
            // Only skills of the player's team are counted, keyed by team slot and action UID.
            if ((this.actor == null) || (actor.JoinTeam.teamId != TeamID.Own))
            {
                return;
            }
            BattleManager.Instance.Challange.CountSkill(this.actor.JoinTeam.teamIndex, this.actionParamUid);
        }
    }
}
