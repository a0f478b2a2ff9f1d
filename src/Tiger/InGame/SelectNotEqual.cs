/*
 * Removes the actors for which the comparer's EqualsParameter returns true, keeping the rest in
 * place, and returns how many remain. A null or empty list returns 0.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class SelectNotEqual : ISelectableActor
        {
            IEquatableActorParameter _comparer;


            public SelectNotEqual(IEquatableActorParameter comparer)
            {
                _comparer = comparer;
            }

            public uint Select(List<Actor> targets)
            {
                if (null == targets || 0 >= targets.Count) return 0u;

                // The loop runs backwards so RemoveAt does not shift entries that are still to be
                // checked.
                for (int i = targets.Count - 1; 0 <= i; --i)
                {
                    if (_comparer.EqualsParameter(targets[i]))
                    {
                        targets.RemoveAt(i);
                    }
                }

                return (uint)targets.Count;
            }
        }
    }
}
