/*
 * Chains selectors into one. Select hands the same list to each stored selector in the given
 * order, so each one works on what the previous one left, and returns the final count. A null or
 * empty list returns 0 without running any selector, and the inner return values are ignored.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class CombineSelect : ISelectableActor
        {
            ISelectableActor[] _selectors;


            public CombineSelect(List<ISelectableActor> orderedSelectors)
            {
                _selectors = orderedSelectors.ToArray();
            }

            public uint Select(List<Actor> targets)
            {
                if (null == targets || 0 >= targets.Count) return 0u;

                for (int i = 0; i < _selectors.Length; ++i)
                {
                    _selectors[i].Select(targets);
                }

                return (uint)targets.Count;
            }
        }
    }
}
