/*
 * Builds an NPC actor from a rival table row. The bot, targeting and turn-start logic are all
 * keyed by the rival param uid, and a hate list is created. Additional gauge updating is a shared
 * nil updater, and both gauges are reset before they are returned.
 */
namespace Tiger.InGame
{
    using DBaccessor;
    using Tiger.InGame.Additional;

    public class NpcActorBuilder : ActorBuilder
    {
        private uint rivalParamUid;

        public NpcActorBuilder(TeamID teamId, int inTeamIndex, IActorDataSource dataSource, uint rivalParamUid) : base(teamId, inTeamIndex, dataSource)
        {
            this.rivalParamUid = rivalParamUid;
        }

        public override Tiger.InGame.Additional.IAdditionalGaugeUpdate CreateGaugeUpdater(Tiger.InGame.Additional.ActiveSkillController skillController, Tiger.InGame.Additional.ActionGaugeController extraController)
        {
            // Returns the shared NilAdditionalGaugeUpdate instance whatever controllers are
            // passed.
            return NilAdditionalGaugeUpdate.Instance;
        }

        public override Tiger.InGame.Additional.ActionGaugeController CreateExtraController()
        {
            // Every NPC extra gauge gets the same cool time, from common key 20019, and the id 1.
            brivovio.TBFixedDecimal coolTime = new brivovio.TBFixedDecimal(DB.Instance.CommonKeyValue.get_value_pfx(20019), true);
            ActionGauge gauge = new ActionGauge();
            gauge.Initialize(coolTime);
            ActionGaugeController controller = new ActionGaugeController(1, gauge);
            controller.Reset();
            return controller;
        }

        public override HateList CreateHateList(Actor controlTo)
        {
            return new HateList(controlTo);
        }

        public override BattleBot CreateBot(Actor controlTo)
        {
            return new BattleBotBuilder(BotType.Npc).SetRivalParamUid(this.rivalParamUid).Build(controlTo);
        }

        public override PassiveSkillController CreatePassiveSkills(Actor owner)
        {
            PassiveProvider passive = BattleManager.Instance.ActionProcessor.Passive;
            // This goes through the data source, so the passive settings come from whichever
            // source was passed to the constructor.
            AdditionalActionData data = base.CreateAdditionalData();
            return new PassiveSkillController(owner, data.passiveSettings, passive);
        }

        public override Tiger.InGame.Additional.ActiveSkillController CreateSkillController()
        {
            ActionGauge gauge = new ActionGauge();
            // A single gauge with id 1, whose cool time is the spec coolTime of the rival row.
            gauge.Initialize(new brivovio.TBFixedDecimal(DB.Instance.BattleRivalParam.get_spec_coolTime(this.rivalParamUid), true));
            ActionGaugeController controller = new ActionGaugeController(1, gauge);
            Tiger.InGame.Additional.ActiveSkillController controller2 = new Tiger.InGame.Additional.ActiveSkillController(new ActionGaugeController[] { controller });
            // Reset here, unlike the user builders, which return their controllers without
            // resetting them.
            controller2.Reset();
            return controller2;
        }

        public override TargetDecision CreateTargetDecision()
        {
            return TargetDecisionFactory.Create(this.rivalParamUid);
        }

        public override ITurnBegin CreateTurnBeginLogic()
        {
            return new TurnBeginRival(this.rivalParamUid);
        }
    }
}
