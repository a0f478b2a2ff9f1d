/*
 * Picks one of a record's actions at random, weighted by each entry's rate. Attach caches the
 * array and the rate total; Decide draws from Range(0, sumRate - 1) and walks the running totals.
 */
using System;

namespace Tiger.InGame.AI.Decision
{
    public struct SelectAction
    {
        DBaccessor.BATTLEAI_ACTIONS[] actions;
        int sumRate;
        uint recordUid;
        RandomValueGenerator rand;


        public void Attach(DBaccessor.BATTLEAI record, RandomValueGenerator rand)
        {
            recordUid = record.uid;
            actions = record.actions;
            sumRate = CalculateSumRate(actions);

            this.rand = rand;
        }


        /// <summary>
        /// With rates 30 and 70, a draw of 29 picks the first action and a draw of 30 the second.
        /// If no running total exceeds the draw, 0 is returned, which Plan handles as its no-skill
        /// case.
        /// </summary>
        public uint Decide()
        {
            int randResult = rand.Range(0, sumRate - 1);

            int accumulatedRate = 0;
            for (int i = 0; i < actions.Length; ++i)
            {
                DBaccessor.BATTLEAI_ACTIONS act = actions[i];
                accumulatedRate += act.rate;

                if (randResult < accumulatedRate)
                {
                    return act.actionUid;
                }
            }
            return 0;
        }

        int CalculateSumRate(DBaccessor.BATTLEAI_ACTIONS[] actions)
        {
            int sum = 0;
            for (int i = 0; i < actions.Length; ++i)
            {
                sum += actions[i].rate;
            }
            return sum;
        }
    }
}
