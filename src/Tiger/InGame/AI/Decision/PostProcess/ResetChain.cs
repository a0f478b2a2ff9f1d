/*
 * Seeks its chain back to the target plan through SeekAndReset once a plan spends its last
 * permitted use; until then each decision leaves the chain untouched.
 */
namespace Tiger.InGame.AI.Decision.PostProcess
{
    public class ResetChain : IPostDecisionProcess
    {
        Chain chain;
        Plan target;

        public ResetChain(Chain chain, Plan target)
        {
            if(null == target) { }

            this.chain = chain;
            this.target = target;
        }

        public void OnPostDecision(Plan onProcessed)
        {
            if (!onProcessed.IsLimit) { return; }
            chain.SeekAndReset(target);
        }
    }
}
