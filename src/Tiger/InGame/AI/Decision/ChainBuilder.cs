/*
 * Groups recorded AI entries into chains of plans, so that each later plan waits until the chain
 * reaches it. Sort reorders the collected entries. The entry whose reset-chain condition has a
 * positive arg1 moves to the end, and the predecessors named by each condition's arg0 are pulled
 * in front of it until an entry with no such link is reached. Create then sets up the waiting
 * conditions and the last entry's reset behaviour, registers the chain with the cluster and
 * removes the consumed entries. Repeated Create calls therefore take off one chain at a time until
 * null comes back.
 */
using System.Collections.Generic;

namespace Tiger.InGame.AI.Decision
{
    public class ChainBuilder
    {
        /// <summary>
        /// Pairs a table record with the Plan built from it, so reordering keeps the two together.
        /// </summary>
        struct Elem
        {
            public DBaccessor.BATTLEAI record;
            public Plan plan;
        }

        List<Elem> records = new List<Elem>();


        public ChainBuilder()
        {}


        public void Add(DBaccessor.BATTLEAI record, Plan plan)
        {
            Elem elem;
            elem.record = record;
            elem.plan = plan;
            records.Add(elem);
        }


        /// <summary>
        /// Works on the tail that Sort leaves. With records [X, A, B, C] and a start index of 1, A,
        /// B and C form the chain and X stays for a later call. A run of length one yields no
        /// Chain, but its record is still removed and null is returned, which the routine's build
        /// loop takes as the end.
        /// </summary>
        public Chain Create(ChainCluster cluster)
        {
            Chain currentChain = null;
            int chainBeginIndex = Sort();
            // -1 means no usable terminal entry was found, or fewer than two records remain, so
            // nothing is removed and the caller gets null.
            if (0 > chainBeginIndex) { return null; }

            int chainLength = records.Count - chainBeginIndex;
            if (1 < chainLength)
            {
                currentChain = new Chain();
                cluster.Add(currentChain);

                List<Plan> chainPlans = new List<Plan>(chainLength);

                for (int i = 0; i < chainLength; ++i)
                {
                    Elem elem = records[chainBeginIndex + i];

                    // i > 0
                    if (0 < i)
                    {
                        // Each plan after the head has the condition the factory set replaced, so
                        // it fires only when the chain's SeekToLatest returns it.
                        IUniqueCondition condition = new Condition.WaitChainAction(currentChain, elem.plan);
                        elem.plan.SetCondition(condition);
                    }

                    if (chainLength - 1 == i)
                    {
                        IPostDecisionProcess postProcess = null;

                        // The last entry's arg1 picks what happens once it runs out of uses: one
                        // fixed value gives no reset, another resets every chain in the cluster,
                        // and any other value is taken as the uid of the record to reset back to.
                        uint resetChainUid = elem.record.condition.arg1;
                        if(resetChainUid == 210000000)
                        {
                            postProcess = Plan.NilPostProcess;
                        }
                        else if(resetChainUid == 210000001)
                        {
                            postProcess = new PostProcess.AllResetChainProcess(cluster);
                        }
                        else
                        {
                            // The search covers every record still held, including records outside
                            // this chain, because removal happens only after the loop; an unknown
                            // uid falls back to the plan at index 0.
                            int index = records.FindIndex(x => { return x.record.uid == elem.record.condition.arg1; });
                            if(0 > index)
                            {
                                index = 0;
                            }

                            postProcess = new PostProcess.ResetChain(currentChain, records[index].plan);
                        }

                        elem.plan.SetPostActionProcess(postProcess);                        
                    }

                    chainPlans.Add(elem.plan);
                }

                currentChain.Initialize(chainPlans);
            }

            if(0 < chainLength)
            {
                records.RemoveRange(chainBeginIndex, chainLength);
            }

            return currentChain;
        }


        /// <summary>
        /// Returns the chain's start index, or -1. Trace: in [X, C, A, B], C is terminal with arg0
        /// 2, B has uid 2 and arg0 1, and A has uid 1 and no link. C moves to the end, giving [X,
        /// B, A, C]; B is found and placed at 2, then A at 1. A has no predecessor, so 1 is
        /// returned.
        /// </summary>
        int Sort()
        {
            uint prevUid = SwapTerminal();
            if(0 == prevUid) { return -1; }

            int beginIndex = records.Count - 2;
            while(0 < beginIndex)
            {
                bool hasPrev = false;
                // Searching downward from beginIndex only visits entries not yet placed, since
                // placed entries sit above it.
                for(int i = beginIndex; i >= 0; --i)
                {
                    if (FindPrev(records[i].record, ref prevUid))
                    {
                        hasPrev = true;
                        SwapElem(i, beginIndex);
                        break;
                    }
                }

                // The walk stops when the head is placed (prevUid cleared) or when no record has
                // the wanted uid; in both cases the current index is returned as it stands.
                if (!hasPrev || 0 == prevUid) { break; }

                --beginIndex;
            }

            return beginIndex;
        }


        /// <summary>
        /// On a uid match, moves prevUid to that record's own predecessor, or to 0 when it has
        /// none, which tells Sort the head was reached.
        /// </summary>
        bool FindPrev(DBaccessor.BATTLEAI record, ref uint prevUid)
        {
            if(!IsPrev(record, prevUid)) { return false; }

            if(!HasPrev(record.condition, ref prevUid))
            {
                prevUid = 0;
            }

            return true;
        }

        /// <summary>
        /// Only the first terminal entry in list order is moved to the end; its arg0, returned
        /// here, seeds the predecessor walk, and 0 means no chain.
        /// </summary>
        uint SwapTerminal()
        {
            uint terminalUid = 0;

            for(int i = 0; i < records.Count; ++i)
            {
                DBaccessor.BATTLEAI record = records[i].record;

                if (IsTerminal(record.condition))
                {
                    terminalUid = record.condition.arg0;
                    SwapElem(records.Count - 1, i);
                    break;
                }
            }

            return terminalUid;
        }

        bool IsTerminal(DBaccessor.BATTLEAI_CONDITION condition)
        {
                                            // resetChain
            return (10 == condition.type) && (0 < condition.arg1);
        }


        bool IsPrev(DBaccessor.BATTLEAI record, uint prevUid)
        {
            return prevUid == record.uid;
        }

        /// <summary>
        /// Only type 10 conditions carry a predecessor in arg0, and 0 there counts as none.
        /// </summary>
        bool HasPrev(DBaccessor.BATTLEAI_CONDITION condition, ref uint dstPrevUid)
        {
            if (10 == condition.type)
            {
                dstPrevUid = condition.arg0;
                return 0 != dstPrevUid;
            }

            return false;
        }
        void SwapElem(int indexA, int indexB)
        {
            if(indexA == indexB) { return; }
            Elem temp = records[indexA];
            records[indexA] = records[indexB];
            records[indexB] = temp;
        }
    }
}
