/*
 * Matches an actor that is not knocked out and for which IsExecutableExtraAction(true) holds.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class FullOfExtraGauge : IActorCondition
    {
        public FullOfExtraGauge()
        { }


        public bool IsMatch(Actor actor)
        {
            if (actor.IsKnockOut) { return false; }

            return actor.IsExecutableExtraAction(true);
        }
    }
}
