/*
 * Matches when the team's survivor count is at or below tankCount; with tankCount 2 it matches at
 * 2, 1 or 0 survivors but not at 3.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class TeamLeftCount : InGame.AI.Decision.IUniqueCondition
    {
        TeamID id;
        TeamInfo info;
        uint tankCount;

        public TeamLeftCount(uint tankCount, TeamID teamId, TeamInfo info)
        {
            this.tankCount = tankCount;
            this.info = info;
            id = teamId;
        }


        public bool IsMatch()
        {
            return tankCount >= info.GetSuvivorNum(id);
        }
    }
}
