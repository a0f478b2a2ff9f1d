/*
 * Matches only while the chain's SeekToLatest returns this very plan, which is how ChainBuilder
 * makes a later chain member wait for its turn.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class WaitChainAction : InGame.AI.Decision.IUniqueCondition
    {
        Chain chain;
        Plan target;


        public WaitChainAction(Chain chain, Plan target)
        {
            this.chain = chain;
            this.target = target;
        }


        public bool IsMatch()
        {
            return (target == chain.SeekToLatest());
        }
    }
}
