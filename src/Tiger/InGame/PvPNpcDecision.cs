/*
 * Drives a PvP NPC by trying its additional action gauges in index order and readying the first
 * one whose watcher and query allow it. The query for each gauge is chosen once, in the
 * constructor, from the action uid the actor holds at that time. Both factories are static, so
 * every instance uses the same factory objects.
 */
namespace Tiger.InGame
{
    public class PvPNpcDecision : IBotDecision
    {
        private const int MaxInvokerCount = 3;
        static ActionQueryFactory InvokerFactory = new ActionQueryFactory();
        static GaugeActionInvokerFactory GaugeWatcherFactory = new GaugeActionInvokerFactory();

        ActionInvoker[] invokers = new ActionInvoker[MaxInvokerCount];


        public PvPNpcDecision(Actor actor)
        {
            for (int i = 0; i < BattleDefinitions.AdditionalActionGaugeCount; ++i)
            {
                invokers[i] = CreateInvoker(actor, (AdditionalActionGauge)i);
            }
        }


        public virtual bool TryDecide(Actor actor)
        {
            for(int i = 0; i < invokers.Length; ++i)
            {
                if(invokers[i].TryReady(actor)) { return true; }
            }

            return false;
        }


        ActionInvoker CreateInvoker(Actor actor, AdditionalActionGauge target)
        {
            var gaugeInvoker = GaugeWatcherFactory.Create(target);
            var query = InvokerFactory.Create(actor, target);
            return new ActionInvoker(gaugeInvoker, query);
        }
    }
}
