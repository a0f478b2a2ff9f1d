/*
 * Runs a DecisionRoutine built from the database AI tables for one owner. TryDecide ignores its
 * actor argument and uses the owner fixed at construction. It discards the chosen action uid and
 * reports only whether a plan acted.
 */
using Tiger.InGame.AI.Decision;

namespace Tiger.InGame
{
    public class NpcDecision : IBotDecision
    {
        DecisionRoutine routine;

        public NpcDecision(Actor owner, uint routineUid)
        {
            routine = new DecisionRoutine(DBaccessor.DB.Instance.BattleAIRoutine, DBaccessor.DB.Instance.BattleAI 
                                            , BattleManager.Instance.ToolBox.DecisionConditionFactory);
            routine.Initialize(owner, routineUid);
        }


        public bool TryDecide(Actor actor)
        {
            uint aiUid = 0;
            if(routine.MightAction(ref aiUid))
            {
                return true;
            }

            return false;
        }
    }
}
