/*
 * Binds a per-actor check to one fixed actor, so it can serve as a parameterless plan condition; a
 * missing actor or check never matches.
 */
namespace Tiger.InGame.AI.Decision.Condition
{
    public class ActorStatusCondition : InGame.AI.Decision.IUniqueCondition
    {
        IActorCondition condition;
        Actor target;


        public ActorStatusCondition(IActorCondition condition, Actor target)
        {
            this.condition = condition;
            this.target = target;
        }


        public bool IsMatch()
        {
            if(null == target || null == condition) { return false; }
            return condition.IsMatch(target);
        }   
    }
}
