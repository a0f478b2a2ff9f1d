/*
 * Narrows the rival team down to one target by applying an ordered list of rules. Each rule fills
 * a select list from the current candidates and returns its size. A size of 1 ends the search with
 * that actor, a larger size makes the selection the new candidate list by swapping the two lists,
 * and 0 leaves the candidates unchanged. With four rivals, two of them in front, a rule yielding
 * two narrows the pool, one yielding none is passed over, and one yielding one picks the target.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    public abstract class TargetDecision
    {
        /// <summary>
        /// Both lists are static, shared by every instance and reused between calls; Decide clears
        /// them first.
        /// </summary>
        static List<Actor> TemporalSelectList = new List<Actor>(5);    
        static List<Actor> TemporalMemberList = new List<Actor>(5);

        protected delegate int SelectDelegate(Actor selector, List<Actor> candidates, List<Actor> dstSelects);
        protected abstract SelectDelegate[] Conditions { get; }

        protected TargetDecision()
        { }


        public Actor Decide(Actor from)
        {
            if(null == Conditions) { return null; }

            TemporalMemberList.Clear();
            TemporalSelectList.Clear();

            Actor[] array = BattleManager.Instance.Info.Team.GetMembers(from.JoinTeam.teamId.GetRivalID());
            TemporalMemberList.AddRange(array);

            int result = 0;
            for (int i = 0; i < Conditions.Length; ++i)
            {
                result = Conditions[i](from, TemporalMemberList, TemporalSelectList);
                if(1 == result)
                {
                    return TemporalSelectList[0];
                }
                else if(0 < result)
                {
                    List<Actor> swapTemp = TemporalSelectList;
                    TemporalSelectList = TemporalMemberList;
                    TemporalMemberList = swapTemp;
                }

                continue;
            }

            return null;
        }
    }
}
