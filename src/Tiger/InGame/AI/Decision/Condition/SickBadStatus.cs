/*
 * Matches an actor that is not knocked out and reports IsSickBadStatus.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class SickBadStatus : IActorCondition
    {
        public SickBadStatus()
        { }


        public bool IsMatch(Actor actor)
        {
            if (actor.IsKnockOut) { return false; }

            return actor.IsSickBadStatus();
        }
    }
}
