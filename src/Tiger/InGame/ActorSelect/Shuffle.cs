/*
 * Reorders a target list in place at random and reports how many targets it holds. Null or empty
 * input returns 0, and a single target is left as it is and counted as 1.
 */
using System.Collections.Generic;

namespace Tiger.InGame.ActorSelect
{
    /// <summary>
    /// 対象アクターの並びをランダムに入れ替える。
    /// </summary>
    public class Shuffle : ISelectableActor
    { 
        public Shuffle()
        {
        }

        public uint Select(List<Actor> targets)
        {
            if (null == targets || 0 >= targets.Count)
            {
                return 0;
            }

            if (1 < targets.Count)
            {
                int destination = -1;
                Actor tmp = null;
                for (int i = 0; i < targets.Count; i++)
                {
                    // For each index i, a position drawn by RandomValueGenerator.Range between 0
                    // and Count-1 is swapped with i, so three targets get three swaps, one per
                    // index.
                    destination = RandomValueGenerator.Instance.Range(0, targets.Count - 1);
                    tmp = targets[destination];
                    targets[destination] = targets[i];
                    targets[i] = tmp;
                }
            }
            return (uint)targets.Count;
        }
    }
}
