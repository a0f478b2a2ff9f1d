/*
 * Narrows the list in place to one actor, the least or the greatest by the given comparer, and
 * returns 1. A null or empty list returns 0.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class SelectBest : ISelectableActor
        {
            public enum Choose
            {
                Least,
                Greatest,
            }


            System.Collections.Generic.IComparer<Actor> _comparer;
            Choose _bestTo;


            public SelectBest(IComparer<Actor> comparer, Choose bestTo)
            {
                _comparer = comparer;
                _bestTo = bestTo;
            }

            public uint Select(List<Actor> targets)
            {
                if (null == targets || 0 >= targets.Count) return 0u;

                Actor best = targets[0];

                if(1 < targets.Count)
                {
                    for(int i = 1; i < targets.Count; ++i)
                    {
                        int result = _comparer.Compare(best, targets[i]);

                        // The comparisons are strict, so on a tie the earlier actor stays. HP
                        // values 5, 3, 3 with Least keep the first 3, at index 1.
                        if (Choose.Least == _bestTo) if (0 < result) best = targets[i];
                        if (Choose.Greatest == _bestTo) if (0 > result) best = targets[i];
                    }
                }

                targets.Clear();
                targets.Add(best);

                return (uint)targets.Count;
            }
        }
    }
}
