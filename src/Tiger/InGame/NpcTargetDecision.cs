/*
 * Target rules for NPC selection, applied in this order by TargetDecision; unlike the player
 * order, it includes the hate rule between taunt and effectiveness.
 */
namespace Tiger.InGame
{
    public class NpcTargetDecision : TargetDecision
    {
        protected override SelectDelegate[] Conditions { get { return ConditionOrders; } }

        static SelectDelegate[] ConditionOrders = new SelectDelegate[]
        {
            TargetRule.SelectPosition,  // 1.
            TargetRule.SelectTaunt,     // 2.
            TargetRule.SelectHate,      // 3.
            TargetRule.SelectEffective, // 4.
            TargetRule.SelectDying,     // 5.
            TargetRule.SelectOrder      // 6. if not selected 1 member, Select to order member.
        };
    }
}
