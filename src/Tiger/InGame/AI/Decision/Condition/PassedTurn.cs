/*
 * Matches an actor that is not knocked out once its passed-turn count reaches the threshold; with
 * turnCount 3 it matches from a count of 3 onward.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class PassedTurn : IActorCondition
    {
        uint turnCount;


        public PassedTurn(uint turnCount)
        {
            this.turnCount = turnCount;
        }


        public bool IsMatch(Actor actor)
        {
            if (actor.IsKnockOut) { return false; }

            return turnCount <= actor.PassedTurnCount;
        }
    }
}
