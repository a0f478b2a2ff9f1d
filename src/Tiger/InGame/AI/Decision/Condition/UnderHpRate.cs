/*
 * Takes a whole-number percentage and matches an actor, not knocked out, whose HPRate times 100 is
 * at or below it; with rate 30 and an HPRate of 0.25, 25 is at most 30, so it matches.
 */
using brivovio;

namespace Tiger.InGame.AI.Decision.Condition
{
    public class UnderHpRate : IActorCondition
    {
        TBFixedDecimal rate;


        public UnderHpRate(uint rate)
        {
            this.rate = new TBFixedDecimal((float)rate);
        }


        public bool IsMatch(Actor actor)
        {
            if(actor.IsKnockOut) { return false; }

            return rate >= actor.CurrentSpec.Core.HPRate * new TBFixedDecimal(100);
        }
    }
}
