/*
 * Creates the target rules for a rival. Uid 0 converts to enum value 0 and any other uid to 1,
 * each matched against the Player and NPC cases; a value matching neither gives null.
 */
namespace Tiger.InGame
{
    public static class TargetDecisionFactory
    {
        public static TargetDecision Create(uint rivalParamUid = 0)
        {
            TargetDecision template = null;
            switch ((TargetDecisionType)(0 == rivalParamUid ? 0 : 1))
            {
            case TargetDecisionType.Player:
                template = new PlayerTargetDecision();
                break;
            case TargetDecisionType.NPC:
                template = new NpcTargetDecision();
                break;
            default:
                return null;
            }

            return template;
        }
    }
}
