/*
 * Pairs a gauge watcher with the query that decides whether its action is worth using; TryReady
 * hands the actor and the query to the watcher.
 */
namespace Tiger.InGame
{
    public class ActionInvoker
    {
        IGaugeActionInvoker gaugeInvoker;
        IActionQuery actionQuery;


        public ActionInvoker(IGaugeActionInvoker invoker, IActionQuery query)
        {
        	gaugeInvoker = invoker;
            actionQuery = query;
        }

        public bool TryReady(Actor actor)
        {
            return gaugeInvoker.TryReady(actor, actionQuery);
        }
    }
}
