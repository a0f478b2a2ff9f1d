/*
 * Matches when at least one member of the given team passes the per-actor check, so a team-wide
 * threshold fires as soon as any single member qualifies.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class TeamStatusCondition : InGame.AI.Decision.IUniqueCondition
    {
        IActorCondition condition;
        TeamID id;
        TeamInfo info;


        public TeamStatusCondition(IActorCondition condition, TeamID teamId, TeamInfo info)
        {
            this.info = info;
            this.condition = condition;
            id = teamId;
        }


        /// <summary>
        /// Null member slots are skipped; an empty team or a missing check gives false.
        /// </summary>
        public bool IsMatch()
        {
            if (null == condition) { return false; }

            Actor[] members = info.GetMembers(id);
            for (int i = 0; i < members.Length; ++i)
            {
                if (null == members[i]) { continue; }
                if(condition.IsMatch(members[i])) { return true; }
            }

            return false;        
        }
    }
}
