/*
 * Builds a player-side actor from an IActorDataSource and the user's battle settings. Each skill
 * uid gets its own cool-time gauge and the lethal action gets an optional extra gauge, both driven
 * by an AdditionalGaugeUpdate. The bot runs in Auto mode with the same settings, no hate list is
 * made and targeting is created with uid 0.
 */
namespace Tiger.InGame
{
    using DBaccessor;
    using Tiger.InGame.Additional;

    public class UserActorBuilder : ActorBuilder
    {
        /// <summary>
        /// Protected so that NpcUserActorBuilder can pass it to its own bot.
        /// </summary>
        protected IBattleUserSetting userSetting;

        public UserActorBuilder(TeamID teamId, int inTeamIndex, IActorDataSource dataSource, IBattleUserSetting userSetting) : base(teamId, inTeamIndex, dataSource)
        {
            this.userSetting = userSetting;
        }

        public override Tiger.InGame.Additional.IAdditionalGaugeUpdate CreateGaugeUpdater(Tiger.InGame.Additional.ActiveSkillController skillController, Tiger.InGame.Additional.ActionGaugeController extraController)
        {
            // The updater takes both controllers; extraController may be null when there is no
            // lethal action.
            return new AdditionalGaugeUpdate(skillController, extraController);
        }

        public override Tiger.InGame.Additional.ActionGaugeController CreateExtraController()
        {
            AdditionalActionData data = base.CreateAdditionalData();
            uint dbUid = data.lethalActionUid;
            // A lethal uid of 0 means no extra gauge; null is returned and callers must handle it.
            if (0 == dbUid)
            {
                return null;
            }
            BattleActionParam_accessor battleActionParam = DB.Instance.BattleActionParam;
            int coolTime = battleActionParam.get_activeCoolTime(dbUid);
            // If the action has no positive cool time, the cool time stored under uid 0 is used
            // instead.
            if (0 >= coolTime)
            {
                coolTime = battleActionParam.get_activeCoolTime(0);
            }
            ActionGauge gauge = new ActionGauge();
            gauge.Initialize(coolTime);
            return new ActionGaugeController(dbUid, gauge);
        }

        public override HateList CreateHateList(Actor controlTo)
        {
            // Returns null rather than an empty list, so callers must check it before use.
            return null;
        }

        public override BattleBot CreateBot(Actor controlTo)
        {
            return new BattleBotBuilder(BotType.Auto).SetUserSetting(this.userSetting).Build(controlTo);
        }

        public override PassiveSkillController CreatePassiveSkills(Actor owner)
        {
            PassiveProvider passive = BattleManager.Instance.ActionProcessor.Passive;
            AdditionalActionData data = base.CreateAdditionalData();
            return new PassiveSkillController(owner, data.passiveSettings, passive);
        }

        public override Tiger.InGame.Additional.ActiveSkillController CreateSkillController()
        {
            AdditionalActionData data = base.CreateAdditionalData();
            // skillUid must be non-null; its length sets the gauge count, and the gauges are not
            // reset here.
            int length = data.skillUid.Length;
            ActionGauge[] gaugeArray = new ActionGauge[length];
            ActionGaugeController[] controllerArray = new ActionGaugeController[length];
            BattleActionParam_accessor battleActionParam = DB.Instance.BattleActionParam;
            for (int i = 0; i < length; i++)
            {
                uint dbUid = data.skillUid[i];
                gaugeArray[i] = new ActionGauge();
                gaugeArray[i].Initialize(battleActionParam.get_activeCoolTime(dbUid));
                controllerArray[i] = new ActionGaugeController(dbUid, gaugeArray[i]);
            }
            return new Tiger.InGame.Additional.ActiveSkillController(controllerArray);
        }

        public override TargetDecision CreateTargetDecision()
        {
            // Passes 0 where the NPC builder passes its rival param uid.
            return TargetDecisionFactory.Create(0);
        }

        public override ITurnBegin CreateTurnBeginLogic()
        {
            return new TurnBegin();
        }
    }
}
