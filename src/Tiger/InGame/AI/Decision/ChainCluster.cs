/*
 * Holds every Chain built for one routine, so that a single call can reset them all. SeekAndReset
 * passes null to each chain in list order, and Remove ignores chains it does not hold.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame.AI.Decision
{
    public class ChainCluster
    {
        List<Chain> cluster = new List<Chain>();


        public ChainCluster()
        { }


        public void Clear() { cluster.Clear(); }

        public void Add(Chain chain)
        {
            cluster.Add(chain);
        }

        public void Remove(Chain chain)
        {
            if(cluster.Contains(chain))
            {
                cluster.Remove(chain);
            }
        }

        public void SeekAndReset()
        {
            for(int i = 0; i < cluster.Count; ++i)
            {
                cluster[i].SeekAndReset(null);
            }
        }
    }
}
