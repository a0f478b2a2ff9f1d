/*
 * Does nothing after a decision; Plan uses a shared instance by default.
 */
namespace Tiger.InGame.AI.Decision.PostProcess
{
    public class NilPostProcess : IPostDecisionProcess
    {
        public NilPostProcess()
        { }

        public void OnPostDecision(Plan onProcessed)
        { }
    }
}
