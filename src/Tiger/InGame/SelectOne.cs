/*
 * Reduces the list to one actor, chosen by an index from the shared random generator with bounds 0
 * and Count - 1. A single-actor list is kept as it is, and a null or empty list returns 0.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class SelectOne : ISelectableActor
        {
            public SelectOne() { }

            public uint Select(List<Actor> targets)
            {
                if (null == targets || 0 >= targets.Count) return 0u;

                if (1 < targets.Count)
                {
                    int index = RandomValueGenerator.Instance.Range(0, targets.Count - 1);

                    Actor selected = targets[index];

                    targets.Clear();
                    targets.Add(selected);
                }

                return (uint)targets.Count;
            }
        }
    }
}
