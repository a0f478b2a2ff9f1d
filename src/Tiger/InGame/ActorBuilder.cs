/*
 * Assembles the parts of one battle actor. Subclasses supply the behaviour objects (bot, gauges,
 * skills, hate list, targeting and turn-start logic) through the abstract factory methods. The
 * shared methods here forward data questions to the IActorDataSource given at construction. The
 * team id and in-team slot are fixed at construction and feed GetTeam, so one builder describes
 * one actor.
 */
namespace Tiger.InGame
{
    using brivovio;
    using Tiger.InGame.Additional;

    public abstract class ActorBuilder : IActorBuiler
    {
        /// <summary>
        /// Slot of the actor within its team; GetTeam also reuses it as the unique id.
        /// </summary>
        protected int inTeamIndex;
        private IActorDataSource dataSource;
        protected TeamID teamId = TeamID.Nil;

        public ActorBuilder(TeamID teamId, int inTeamIndex, IActorDataSource dataSource)
        {
            this.teamId = teamId;
            this.inTeamIndex = inTeamIndex;
            this.dataSource = dataSource;
        }

        public abstract BattleBot CreateBot(Actor controlTo);
        public abstract Additional.ActionGaugeController CreateExtraController();
        public abstract Tiger.InGame.Additional.IAdditionalGaugeUpdate CreateGaugeUpdater(Tiger.InGame.Additional.ActiveSkillController skillController, Tiger.InGame.Additional.ActionGaugeController extraController);
        public abstract HateList CreateHateList(Actor controlTo);
        public abstract PassiveSkillController CreatePassiveSkills(Actor owner);
        public abstract Additional.ActiveSkillController CreateSkillController();
        public abstract TargetDecision CreateTargetDecision();
        public abstract ITurnBegin CreateTurnBeginLogic();
        /// <summary>
        /// Fills the index field by field, and uniqueId equals teamIndex: slot 2 of a team yields
        /// teamIndex 2 and uniqueId 2.
        /// </summary>
        public TeamIndex GetTeam()
        {
            TeamIndex index;
            index.teamId = this.teamId;
            index.teamIndex = this.inTeamIndex;
            index.uniqueId = this.inTeamIndex;
            return index;
        }

        /// <summary>
        /// Each call goes back to the data source, and subclasses call it from several factory
        /// methods, so whether they share one result depends on the source.
        /// </summary>
        public AdditionalActionData CreateAdditionalData()
        {
            return this.dataSource.CreateAdditionalData();
        }

        public BattleParameter CreateParameter()
        {
            return this.dataSource.CreateParameter();
        }

        public BattleAttribute GetAttribute()
        {
            return this.dataSource.GetAttribute();
        }

        public int GetCommanderRarity()
        {
            return this.dataSource.GetCommanderRarity();
        }

        public uint GetCommanderCardUid()
        {
            return this.dataSource.GetCommanderCardUid();
        }

        public uint GetCommanderUid()
        {
            return this.dataSource.GetCommanderUid();
        }

        public bool IsHideHp()
        {
            return this.dataSource.IsHideHp();
        }

        public int GetWeight()
        {
            return this.dataSource.GetWeight();
        }
    }
}
