/*
 * Resets every chain in the cluster after a plan spends its last permitted use; earlier uses and
 * unlimited plans trigger nothing.
 */
namespace Tiger.InGame.AI.Decision.PostProcess
{
    public class AllResetChainProcess : IPostDecisionProcess
    {
        ChainCluster cluster;


        public AllResetChainProcess(ChainCluster cluster)
        {
            this.cluster = cluster;
        }

        public void OnPostDecision(Plan onProcessed)
        {
            if(!onProcessed.IsLimit) { return; }
            cluster.SeekAndReset();
        }
    }
}
