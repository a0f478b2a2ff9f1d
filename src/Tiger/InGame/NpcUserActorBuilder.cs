/*
 * Builds a computer-driven actor on the user setup. Skill and extra gauges come from the data
 * source's skill uids and lethal action, built as in UserActorBuilder. The bot type, targeting and
 * turn-start logic are swapped for a PvP opponent, and no hate list is made. Gauge updating and
 * passives are inherited.
 */
namespace Tiger.InGame
{
    using DBaccessor;
    using Tiger.InGame.Additional;

    public class NpcUserActorBuilder : UserActorBuilder
    {
        public NpcUserActorBuilder(TeamID teamId, int inTeamIndex, IActorDataSource dataSource, IBattleUserSetting userSetting) : base(teamId, inTeamIndex, dataSource, userSetting)
        {
        }

        public override Tiger.InGame.Additional.ActiveSkillController CreateSkillController()
        {
            AdditionalActionData data = base.CreateAdditionalData();
            // Creates one gauge per skill uid, each controller keyed by its uid and using that
            // skill's active cool time; an empty skillUid array gives a controller with no gauges.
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

        public override Tiger.InGame.Additional.ActionGaugeController CreateExtraController()
        {
            AdditionalActionData data = base.CreateAdditionalData();
            uint dbUid = data.lethalActionUid;
            // No lethal action means no extra gauge, so callers must accept null.
            if (0 == dbUid)
            {
                return null;
            }
            BattleActionParam_accessor battleActionParam = DB.Instance.BattleActionParam;
            int coolTime = battleActionParam.get_activeCoolTime(dbUid);
            // A non-positive cool time falls back to the one stored under uid 0.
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
            return null;
        }

        public override BattleBot CreateBot(Actor controlTo)
        {
            return new BattleBotBuilder(BotType.PvPNpc).SetUserSetting(this.userSetting).Build(controlTo);
        }

        public override TargetDecision CreateTargetDecision()
        {
            // Passes 0 where the NPC builder passes its rival param uid.
            return TargetDecisionFactory.Create(0);
        }

        public override ITurnBegin CreateTurnBeginLogic()
        {
            return new TurnBeginPvPRival();
        }
    }
}
