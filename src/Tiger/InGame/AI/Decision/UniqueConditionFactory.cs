/*
 * Turns a record's condition type and arguments into the object a Plan checks before acting. Self
 * conditions bind to the owning actor, Our conditions to the owner's team and Target conditions to
 * the rival team, with arg0 giving the threshold or count. Ping and ResetChain yield a shared
 * always-true condition, and ChainBuilder adds the chain ordering for ResetChain records later.
 */
using Caltenex.WebNetwork;
using Tiger.InGame.AI.Decision.Condition;

namespace Tiger.InGame.AI.Decision
{
    public class UniqueConditionFactory
    {
        TeamInfo info;
        NilCondition nil = new NilCondition();


        public UniqueConditionFactory(TeamInfo info)
        {
            this.info = info;
        }


        /// <summary>
        /// Team ids are fixed here from the owner's team when the plan is built; membership and
        /// survivors are read through TeamInfo on each check.
        /// </summary>
        public IUniqueCondition Create(Actor owner, DBaccessor.BATTLEAI_CONDITION condition)
        {
            switch (condition.type)
            {
                case (uint)BattleDefinitions.NpcActCondition.Ping:
                    return nil;
                case (uint)BattleDefinitions.NpcActCondition.Self_LifeThreshold:
                    return new ActorStatusCondition(new UnderHpRate(condition.arg0), owner);
                case (uint)BattleDefinitions.NpcActCondition.Self_Sick:
                    return new ActorStatusCondition(new SickBadStatus(), owner);
                case (uint)BattleDefinitions.NpcActCondition.PassedTurn:
                    return new ActorStatusCondition(new PassedTurn(condition.arg0), owner);
                case (uint)BattleDefinitions.NpcActCondition.IsFullOfExtra:
                    return new ActorStatusCondition(new FullOfExtraGauge(), owner);
                case (uint)BattleDefinitions.NpcActCondition.Our_LifeThreshold:
                    return new TeamStatusCondition(new UnderHpRate(condition.arg0), owner.JoinTeam.teamId, info);
                case (uint)BattleDefinitions.NpcActCondition.Our_Sick:
                    return new TeamStatusCondition(new SickBadStatus(), owner.JoinTeam.teamId, info);
                case (uint)BattleDefinitions.NpcActCondition.Our_AliveTanks:
                    return new TeamLeftCount(condition.arg0, owner.JoinTeam.teamId, info);
                // Target_LifeThreshold matches if any rival member is at or below the threshold,
                // while Target_AliveTanks compares the rival survivor count.
                case (uint)BattleDefinitions.NpcActCondition.Target_LifeThreshold:
                    return new TeamStatusCondition(new UnderHpRate(condition.arg0), owner.JoinTeam.teamId.GetRivalID(), info);
                case (uint)BattleDefinitions.NpcActCondition.Target_AliveTanks:
                    return new TeamLeftCount(condition.arg0, owner.JoinTeam.teamId.GetRivalID(), info);
                case (uint)BattleDefinitions.NpcActCondition.ResetChain:
                    return nil;
            }

            // If the assertion lets execution continue, the always-true condition is returned, so
            // an unknown type leaves the plan unconditioned.
            Utility.Assertion(false, "condition type is unknown.");
            return nil;
        }

    }
}
