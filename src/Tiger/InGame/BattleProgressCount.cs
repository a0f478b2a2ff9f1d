/*
 * Counts how many times the battle has passed each BattleProgress stage, with one slot per enum
 * name. Add increments and returns the new count, so the first pass returns 1. Indexing by the int
 * value relies on the enum values running from zero without gaps. ClearRelatedDuringWave resets
 * only the three wave-end stages, so the other counts carry across waves until Clear.
 */
using System;

namespace Tiger.InGame
{
    public class BattleProgressCount
    {
        private int[] passageCounts = new int[Enum.GetNames(typeof(BattleProgress)).Length];

        public int GetCount(BattleProgress progress)
        {
            return passageCounts[(int)progress];
        }

        public void Clear()
        {
            for (int i = 0; i < passageCounts.Length; ++i)
            {
                passageCounts[i] = 0;
            }
        }

        public void ClearRelatedDuringWave()
        {
            passageCounts[(int)BattleProgress.PreWaveEnd] = 0;
            passageCounts[(int)BattleProgress.PostWaveEnd] = 0;
            passageCounts[(int)BattleProgress.WaveEnd] = 0;
        }

        public int Add(BattleProgress currentProgress)
        {
            return ++passageCounts[(int)currentProgress];
        }
    }
}
