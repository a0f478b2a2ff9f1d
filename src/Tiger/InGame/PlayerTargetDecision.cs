/*
 * Target rules for player selection, applied in order by TargetDecision; the same sequence as for
 * NPCs but without the hate rule.
 */
namespace Tiger.InGame
{
    public class PlayerTargetDecision : TargetDecision
    {
        protected override SelectDelegate[] Conditions { get { return ConditionOrders; } }

        static SelectDelegate[] ConditionOrders = new SelectDelegate[]
        {
            TargetRule.SelectPosition,
            TargetRule.SelectTaunt,
            TargetRule.SelectEffective,
            TargetRule.SelectDying,
            TargetRule.SelectOrder
        };
    }
}
