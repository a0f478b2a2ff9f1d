/*
 * The query that ActionQueryFactory returns for ordinary actions, approving any actor and action
 * uid.
 */
namespace Tiger.InGame
{
    public class AllowActionQuery : IActionQuery
    {
        public AllowActionQuery()
        { }

        /// <summary>
        /// Always Allow
        /// </summary>
        public bool IsDeserveAction(Actor actor, uint actionUid)
        {
            return true;
        }
    }
}
